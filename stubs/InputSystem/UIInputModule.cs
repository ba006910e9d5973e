// Stand-in for UnityEngine.InputSystem.UI.InputSystemUIInputModule: what its move, submit and cancel actions perform is sent, in the
// EventSystem's Update (Process), to the selected object as move (AxisEventData), submit and cancel events.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        [SerializeField] InputActionAsset m_ActionsAsset;
        [SerializeField] InputActionReference m_PointAction;
        [SerializeField] InputActionReference m_MoveAction;
        [SerializeField] InputActionReference m_SubmitAction;
        [SerializeField] InputActionReference m_CancelAction;
        [SerializeField] InputActionReference m_LeftClickAction;
        [SerializeField] InputActionReference m_MiddleClickAction;
        [SerializeField] InputActionReference m_RightClickAction;
        [SerializeField] InputActionReference m_ScrollWheelAction;
        /// <summary>
        /// The two repeat settings are only stored here. Each performed move callback queues one
        /// move, and a held direction is never repeated. The Input System's module instead repeats
        /// moves after moveRepeatDelay at moveRepeatRate.
        /// </summary>
        [SerializeField] float m_MoveRepeatDelay = 0.5f;
        [SerializeField] float m_MoveRepeatRate = 0.1f;
        /// <summary>
        /// This setting is only stored. No clicks are processed, so clicking empty space never
        /// deselects anything, unlike the Input System's module.
        /// </summary>
        [SerializeField] bool m_DeselectOnBackgroundClick = true;

        enum Kind { Move, Submit, Cancel }

        readonly List<(Kind kind, Vector2 move, int frame)> m_Pending = new List<(Kind, Vector2, int)>();
        readonly List<InputAction> m_EnabledByModule = new List<InputAction>();
        readonly List<(InputAction action, Action<InputAction.CallbackContext> handler)> m_Hooks = new List<(InputAction, Action<InputAction.CallbackContext>)>();
        bool m_Live;

        public InputActionAsset actionsAsset
        {
            get => m_ActionsAsset;
            set
            {
                if (m_ActionsAsset == value) return;
                Unhook();
                m_ActionsAsset = value;
                m_PointAction = Rebase(m_PointAction);
                m_MoveAction = Rebase(m_MoveAction);
                m_SubmitAction = Rebase(m_SubmitAction);
                m_CancelAction = Rebase(m_CancelAction);
                m_LeftClickAction = Rebase(m_LeftClickAction);
                m_MiddleClickAction = Rebase(m_MiddleClickAction);
                m_RightClickAction = Rebase(m_RightClickAction);
                m_ScrollWheelAction = Rebase(m_ScrollWheelAction);
                Hook();
            }
        }

        public InputActionReference point { get => m_PointAction; set => Swap(ref m_PointAction, value); }
        public InputActionReference move { get => m_MoveAction; set => Swap(ref m_MoveAction, value); }
        public InputActionReference submit { get => m_SubmitAction; set => Swap(ref m_SubmitAction, value); }
        public InputActionReference cancel { get => m_CancelAction; set => Swap(ref m_CancelAction, value); }
        public InputActionReference leftClick { get => m_LeftClickAction; set => Swap(ref m_LeftClickAction, value); }
        public InputActionReference middleClick { get => m_MiddleClickAction; set => Swap(ref m_MiddleClickAction, value); }
        public InputActionReference rightClick { get => m_RightClickAction; set => Swap(ref m_RightClickAction, value); }
        public InputActionReference scrollWheel { get => m_ScrollWheelAction; set => Swap(ref m_ScrollWheelAction, value); }
        public float moveRepeatDelay { get => m_MoveRepeatDelay; set => m_MoveRepeatDelay = value; }
        public float moveRepeatRate { get => m_MoveRepeatRate; set => m_MoveRepeatRate = value; }
        public bool deselectOnBackgroundClick { get => m_DeselectOnBackgroundClick; set => m_DeselectOnBackgroundClick = value; }

        const string DefaultActionsJson = @"{ ""name"": ""DefaultInputActions"", ""maps"": [ { ""name"": ""UI"", ""actions"": [
            { ""name"": ""Navigate"", ""type"": ""PassThrough"", ""expectedControlType"": ""Vector2"" },
            { ""name"": ""Submit"", ""type"": ""Button"" },
            { ""name"": ""Cancel"", ""type"": ""Button"" },
            { ""name"": ""Point"", ""type"": ""PassThrough"", ""expectedControlType"": ""Vector2"" },
            { ""name"": ""Click"", ""type"": ""PassThrough"", ""expectedControlType"": ""Button"" },
            { ""name"": ""ScrollWheel"", ""type"": ""PassThrough"", ""expectedControlType"": ""Vector2"" },
            { ""name"": ""MiddleClick"", ""type"": ""PassThrough"", ""expectedControlType"": ""Button"" },
            { ""name"": ""RightClick"", ""type"": ""PassThrough"", ""expectedControlType"": ""Button"" } ],
          ""bindings"": [
            { ""path"": ""<Gamepad>/leftStick"", ""action"": ""Navigate"", ""groups"": ""Gamepad"" },
            { ""path"": ""<Gamepad>/dpad"", ""action"": ""Navigate"", ""groups"": ""Gamepad"" },
            { ""name"": ""WASD"", ""path"": ""2DVector"", ""action"": ""Navigate"", ""isComposite"": true },
            { ""name"": ""up"", ""path"": ""<Keyboard>/w"", ""action"": ""Navigate"", ""groups"": ""Keyboard&Mouse"", ""isPartOfComposite"": true },
            { ""name"": ""down"", ""path"": ""<Keyboard>/s"", ""action"": ""Navigate"", ""groups"": ""Keyboard&Mouse"", ""isPartOfComposite"": true },
            { ""name"": ""left"", ""path"": ""<Keyboard>/a"", ""action"": ""Navigate"", ""groups"": ""Keyboard&Mouse"", ""isPartOfComposite"": true },
            { ""name"": ""right"", ""path"": ""<Keyboard>/d"", ""action"": ""Navigate"", ""groups"": ""Keyboard&Mouse"", ""isPartOfComposite"": true },
            { ""name"": ""Arrows"", ""path"": ""2DVector"", ""action"": ""Navigate"", ""isComposite"": true },
            { ""name"": ""up"", ""path"": ""<Keyboard>/upArrow"", ""action"": ""Navigate"", ""groups"": ""Keyboard&Mouse"", ""isPartOfComposite"": true },
            { ""name"": ""down"", ""path"": ""<Keyboard>/downArrow"", ""action"": ""Navigate"", ""groups"": ""Keyboard&Mouse"", ""isPartOfComposite"": true },
            { ""name"": ""left"", ""path"": ""<Keyboard>/leftArrow"", ""action"": ""Navigate"", ""groups"": ""Keyboard&Mouse"", ""isPartOfComposite"": true },
            { ""name"": ""right"", ""path"": ""<Keyboard>/rightArrow"", ""action"": ""Navigate"", ""groups"": ""Keyboard&Mouse"", ""isPartOfComposite"": true },
            { ""path"": ""*/{Submit}"", ""action"": ""Submit"" },
            { ""path"": ""*/{Cancel}"", ""action"": ""Cancel"" },
            { ""path"": ""<Mouse>/position"", ""action"": ""Point"", ""groups"": ""Keyboard&Mouse"" },
            { ""path"": ""<Mouse>/leftButton"", ""action"": ""Click"", ""groups"": ""Keyboard&Mouse"" },
            { ""path"": ""<Mouse>/scroll"", ""action"": ""ScrollWheel"", ""groups"": ""Keyboard&Mouse"" },
            { ""path"": ""<Mouse>/middleButton"", ""action"": ""MiddleClick"", ""groups"": ""Keyboard&Mouse"" },
            { ""path"": ""<Mouse>/rightButton"", ""action"": ""RightClick"", ""groups"": ""Keyboard&Mouse"" } ] } ],
          ""controlSchemes"": [
            { ""name"": ""Keyboard&Mouse"", ""bindingGroup"": ""Keyboard&Mouse"", ""devices"": [ { ""devicePath"": ""<Keyboard>"" }, { ""devicePath"": ""<Mouse>"" } ] },
            { ""name"": ""Gamepad"", ""bindingGroup"": ""Gamepad"", ""devices"": [ { ""devicePath"": ""<Gamepad>"" } ] } ] }";

        /// <summary>Uses the Input System's default UI actions (UI/Navigate, Submit, Cancel, Point, Click, ScrollWheel…).</summary>
        public void AssignDefaultActions()
        {
            var asset = InputActionAsset.FromJson(DefaultActionsJson);
            Unhook();
            m_ActionsAsset = asset;
            m_MoveAction = InputActionReference.Create(asset.FindAction("UI/Navigate"));
            m_SubmitAction = InputActionReference.Create(asset.FindAction("UI/Submit"));
            m_CancelAction = InputActionReference.Create(asset.FindAction("UI/Cancel"));
            m_PointAction = InputActionReference.Create(asset.FindAction("UI/Point"));
            m_LeftClickAction = InputActionReference.Create(asset.FindAction("UI/Click"));
            m_ScrollWheelAction = InputActionReference.Create(asset.FindAction("UI/ScrollWheel"));
            m_MiddleClickAction = InputActionReference.Create(asset.FindAction("UI/MiddleClick"));
            m_RightClickAction = InputActionReference.Create(asset.FindAction("UI/RightClick"));
            Hook();
        }

        public void UnassignActions()
        {
            Unhook();
            m_ActionsAsset = null;
            m_PointAction = m_MoveAction = m_SubmitAction = m_CancelAction = null;
            m_LeftClickAction = m_MiddleClickAction = m_RightClickAction = m_ScrollWheelAction = null;
        }

        InputActionReference Rebase(InputActionReference reference)
        {
            var action = reference != null ? reference.action : null;
            if (action == null || m_ActionsAsset == null) return reference;
            string path = action.actionMap != null ? $"{action.actionMap.name}/{action.name}" : action.name;
            var found = m_ActionsAsset.FindAction(path);
            return found != null ? InputActionReference.Create(found) : null;
        }

        void Swap(ref InputActionReference field, InputActionReference value)
        {
            if (field == value) return;
            Unhook();
            field = value;
            Hook();
        }

        void Hook()
        {
            if (!m_Live) return;
            Listen(m_MoveAction, ctx =>
            {
                if (ctx.performed) m_Pending.Add((Kind.Move, ctx.ReadValue<Vector2>(), Time.frameCount));
            });
            Listen(m_SubmitAction, ctx =>
            {
                if (ctx.performed && ctx.ReadValueAsButton()) m_Pending.Add((Kind.Submit, default, Time.frameCount));
            });
            Listen(m_CancelAction, ctx =>
            {
                if (ctx.performed && ctx.ReadValueAsButton()) m_Pending.Add((Kind.Cancel, default, Time.frameCount));
            });
            // Pointer, click and scroll actions are only enabled here. Unlike the Input System's
            // module, this stub sends no pointer enter, exit, click, drag or scroll events from
            // them.
            foreach (var r in new[] { m_PointAction, m_LeftClickAction, m_MiddleClickAction, m_RightClickAction, m_ScrollWheelAction })
                EnableAction(r);
        }

        void Listen(InputActionReference reference, Action<InputAction.CallbackContext> handler)
        {
            var action = reference != null ? reference.action : null;
            if (action == null) return;
            action.performed += handler;
            m_Hooks.Add((action, handler));
            EnableAction(reference);
        }

        void EnableAction(InputActionReference reference)
        {
            var action = reference != null ? reference.action : null;
            if (action == null || action.enabled) return;
            action.Enable();
            m_EnabledByModule.Add(action);
        }

        void Unhook()
        {
            foreach (var (action, handler) in m_Hooks) action.performed -= handler;
            m_Hooks.Clear();
            foreach (var action in m_EnabledByModule) action.Disable();
            m_EnabledByModule.Clear();
            m_Pending.Clear();
        }

        internal override void StandInEnable()
        {
            m_Live = true;
            Hook();
        }

        internal override void StandInDisable()
        {
            Unhook();
            m_Live = false;
        }

        public override void Process()
        {
            var pending = m_Pending.ToArray();
            m_Pending.Clear();
            var es = eventSystem;
            if (es == null || !es.sendNavigationEvents) return;
            foreach (var (kind, vector, frame) in pending)
            {
                if (frame != Time.frameCount) continue;
                var selected = es.currentSelectedGameObject;
                if (selected == null) continue;
                switch (kind)
                {
                    case Kind.Move:
                        var dir = DetermineMoveDirection(vector.x, vector.y);
                        if (dir == MoveDirection.None) break;
                        ExecuteEvents.Execute(selected, new AxisEventData(es) { moveVector = vector, moveDir = dir }, ExecuteEvents.moveHandler);
                        break;
                    case Kind.Submit:
                        ExecuteEvents.Execute(selected, new BaseEventData(es), ExecuteEvents.submitHandler);
                        break;
                    case Kind.Cancel:
                        ExecuteEvents.Execute(selected, new BaseEventData(es), ExecuteEvents.cancelHandler);
                        break;
                }
            }
        }
    }
}
