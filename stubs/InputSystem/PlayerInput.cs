// Stand-in for UnityEngine.InputSystem.PlayerInput: a player's actions asset, its current action map (enabled while the component
// is) and its current control scheme (the default one, else the first the connected devices satisfy), which masks the bindings.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum PlayerNotifications { SendMessages, BroadcastMessages, InvokeUnityEvents, InvokeCSharpEvents }

    public class PlayerInput : MonoBehaviour
    {
        static readonly List<PlayerInput> s_All = new List<PlayerInput>();

        [SerializeField] InputActionAsset m_Actions;
        [SerializeField] PlayerNotifications m_NotificationBehavior;
        [SerializeField] string m_DefaultControlScheme;
        [SerializeField] string m_DefaultActionMap;
        [SerializeField] bool m_NeverAutoSwitchControlSchemes;

        string m_CurrentControlScheme;
        InputActionMap m_CurrentActionMap;
        bool m_InputActive;

        public event Action<PlayerInput> onControlsChanged;

        public static ReadOnlyArray<PlayerInput> all => s_All.ToArray();

        public InputActionAsset actions
        {
            get => m_Actions;
            set
            {
                if (m_Actions == value) return;
                if (m_InputActive) m_CurrentActionMap?.Disable();
                m_Actions = value;
                m_CurrentActionMap = null;
                if (m_InputActive) ActivateInput();
            }
        }

        public PlayerNotifications notificationBehavior { get => m_NotificationBehavior; set => m_NotificationBehavior = value; }
        public string defaultControlScheme { get => m_DefaultControlScheme; set => m_DefaultControlScheme = value; }
        public string defaultActionMap { get => m_DefaultActionMap; set => m_DefaultActionMap = value; }
        public bool neverAutoSwitchControlSchemes { get => m_NeverAutoSwitchControlSchemes; set => m_NeverAutoSwitchControlSchemes = value; }
        public string currentControlScheme => m_CurrentControlScheme;
        public bool inputIsActive => m_InputActive && (m_CurrentActionMap?.enabled ?? false);
        /// <summary>
        /// The index is the player's position among the enabled PlayerInput components, so
        /// disabling an earlier player shifts the indices of later ones, whereas in Unity an
        /// enabled player's index stays the same when other players leave.
        /// </summary>
        public int playerIndex => s_All.IndexOf(this);

        /// <summary>
        /// Lists every connected device that the current control scheme supports, or all connected
        /// devices when there is no scheme, whereas Unity lists only the devices paired to the
        /// player.
        /// </summary>
        public ReadOnlyArray<InputDevice> devices
        {
            get
            {
                var scheme = m_Actions?.FindControlScheme(m_CurrentControlScheme ?? "");
                return scheme.HasValue ? InputSystem.devices.Where(d => scheme.Value.SupportsDevice(d)).ToArray() : InputSystem.devices.ToArray();
            }
        }

        public InputActionMap currentActionMap
        {
            get => m_CurrentActionMap;
            set
            {
                if (m_CurrentActionMap == value) return;
                m_CurrentActionMap?.Disable();
                m_CurrentActionMap = value;
                if (m_InputActive) m_CurrentActionMap?.Enable();
            }
        }

        public void SwitchCurrentActionMap(string mapNameOrId)
        {
            if (m_Actions == null) throw new InvalidOperationException($"Cannot switch to action map '{mapNameOrId}' as the player has no actions");
            currentActionMap = m_Actions.FindActionMap(mapNameOrId, true);
        }

        public void ActivateInput()
        {
            m_InputActive = true;
            if (m_CurrentActionMap == null && m_Actions != null && !string.IsNullOrEmpty(m_DefaultActionMap)) SwitchCurrentActionMap(m_DefaultActionMap);
            else m_CurrentActionMap?.Enable();
        }

        public void DeactivateInput()
        {
            m_CurrentActionMap?.Disable();
            m_InputActive = false;
        }

        /// <summary>
        /// The scheme is chosen from the given devices, but the devices are not paired to the
        /// player, unlike Unity, which also pairs them.
        /// </summary>
        public bool SwitchCurrentControlScheme(params InputDevice[] devices)
        {
            if (m_Actions == null || devices == null || devices.Length == 0) return false;
            var scheme = m_Actions.controlSchemes.FirstOrDefault(s => devices.All(s.SupportsDevice));
            if (scheme.name == null) return false;
            SetScheme(scheme.name);
            return true;
        }

        /// <summary>
        /// The devices argument is ignored in this stub; Unity also pairs the given devices to the
        /// player when it switches the scheme.
        /// </summary>
        public void SwitchCurrentControlScheme(string controlScheme, params InputDevice[] devices)
        {
            if (string.IsNullOrEmpty(controlScheme)) throw new ArgumentNullException(nameof(controlScheme));
            if (m_Actions != null && !m_Actions.FindControlScheme(controlScheme).HasValue)
                throw new ArgumentException($"Cannot find control scheme '{controlScheme}' in actions '{m_Actions}'", nameof(controlScheme));
            SetScheme(controlScheme);
        }

        void SetScheme(string name)
        {
            var scheme = m_Actions?.FindControlScheme(name);
            if (m_Actions != null && scheme.HasValue) m_Actions.bindingMask = InputBinding.MaskByGroup(scheme.Value.bindingGroup);
            if (m_CurrentControlScheme == name) return;
            m_CurrentControlScheme = name;
            InputRuntime.BindingsChanged();
            var handlers = onControlsChanged;
            if (handlers != null)
            {
                try { handlers(this); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal override void StandInEnable()
        {
            if (!s_All.Contains(this)) s_All.Add(this);
            if (m_CurrentControlScheme == null && m_Actions != null)
            {
                string scheme = !string.IsNullOrEmpty(m_DefaultControlScheme) ? m_DefaultControlScheme
                    : m_Actions.controlSchemes.FirstOrDefault(s => s.IsSatisfied(InputSystem.devices)).name;
                if (!string.IsNullOrEmpty(scheme)) SetScheme(scheme);
            }
            ActivateInput();
        }

        internal override void StandInDisable()
        {
            s_All.Remove(this);
            DeactivateInput();
        }
    }
}
