// Stand-in for UnityEngine.InputSystem.InputActionRebindingExtensions: binding overrides (apply, remove, JSON save/load), lookups,
// display strings, and interactive rebinding, which waits for the control the host names (StandIn.InputDriver.Bind).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Utilities;
using DisplayStringOptions = UnityEngine.InputSystem.InputBinding.DisplayStringOptions;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        // ---------------- lookups ----------------

        public static int GetBindingIndex(this InputAction action, InputBinding bindingMask)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            return action.bindings.IndexOf(b => bindingMask.Matches(b));
        }

        public static int GetBindingIndex(this InputAction action, string group = null, string path = null)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            return action.GetBindingIndex(new InputBinding { groups = group, path = path });
        }

        public static int GetBindingIndexForControl(this InputAction action, InputControl control)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            if (control == null) throw new ArgumentNullException(nameof(control));
            return action.bindings.IndexOf(b => !b.isComposite && InputControlPath.Matches(b.effectivePath, control));
        }

        // ---------------- display strings ----------------

        public static string GetBindingDisplayString(this InputAction action, DisplayStringOptions options = default, string group = null) =>
            action.GetBindingDisplayString(group != null ? InputBinding.MaskByGroup(group) : new InputBinding(), options);

        public static string GetBindingDisplayString(this InputAction action, InputBinding bindingMask, DisplayStringOptions options = default)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var parts = new List<string>();
            var bindings = action.bindings;
            for (int i = 0; i < bindings.Count; i++)
            {
                if (bindings[i].isPartOfComposite || !bindingMask.Matches(bindings[i])) continue;
                string s = action.GetBindingDisplayString(i, options);
                if (!string.IsNullOrEmpty(s)) parts.Add(s);
            }
            return string.Join(" | ", parts);
        }

        public static string GetBindingDisplayString(this InputAction action, int bindingIndex, DisplayStringOptions options = default) =>
            action.GetBindingDisplayString(bindingIndex, out _, out _, options);

        public static string GetBindingDisplayString(this InputAction action, int bindingIndex, out string deviceLayoutName, out string controlPath,
            DisplayStringOptions options = default)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var bindings = action.bindings;
            if (bindingIndex < 0 || bindingIndex >= bindings.Count) throw new ArgumentOutOfRangeException(nameof(bindingIndex));
            var binding = bindings[bindingIndex];
            if (!binding.isComposite) return binding.ToDisplayString(out deviceLayoutName, out controlPath, options);
            deviceLayoutName = controlPath = null;
            var parts = new List<string>();
            for (int i = bindingIndex + 1; i < bindings.Count && bindings[i].isPartOfComposite; i++)
                parts.Add(bindings[i].ToDisplayString(options));
            return string.Join("/", parts.Where(p => !string.IsNullOrEmpty(p)));
        }

        // ---------------- overrides ----------------

        static void SetOverride(ref InputBinding target, InputBinding bindingOverride)
        {
            target.overridePath = bindingOverride.overridePath;
            target.overrideInteractions = bindingOverride.overrideInteractions;
            target.overrideProcessors = bindingOverride.overrideProcessors;
        }

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path) =>
            action.ApplyBindingOverride(bindingIndex, new InputBinding { overridePath = path });

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, InputBinding bindingOverride)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            SetOverride(ref action.Binding(bindingIndex), bindingOverride);
            InputRuntime.BindingsChanged();
        }

        public static void ApplyBindingOverride(this InputAction action, string newPath, string group = null, string path = null) =>
            action.ApplyBindingOverride(new InputBinding { overridePath = newPath, groups = group, path = path });

        public static void ApplyBindingOverride(this InputAction action, InputBinding bindingOverride)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var mask = bindingOverride;
            mask.overridePath = mask.overrideInteractions = mask.overrideProcessors = null;
            foreach (int i in action.BindingIndices())
                if (mask.Matches(action.BindingAt(i))) SetOverride(ref action.BindingAt(i), bindingOverride);
            InputRuntime.BindingsChanged();
        }

        public static int ApplyBindingOverride(this InputActionMap actionMap, InputBinding bindingOverride)
        {
            if (actionMap == null) throw new ArgumentNullException(nameof(actionMap));
            var mask = bindingOverride;
            mask.overridePath = mask.overrideInteractions = mask.overrideProcessors = null;
            int count = 0;
            for (int i = 0; i < actionMap.m_Bindings.Length; i++)
                if (mask.Matches(actionMap.m_Bindings[i]))
                {
                    SetOverride(ref actionMap.m_Bindings[i], bindingOverride);
                    count++;
                }
            InputRuntime.BindingsChanged();
            return count;
        }

        public static void ApplyBindingOverride(this InputActionMap actionMap, int bindingIndex, InputBinding bindingOverride)
        {
            if (actionMap == null) throw new ArgumentNullException(nameof(actionMap));
            SetOverride(ref actionMap.m_Bindings[bindingIndex], bindingOverride);
            InputRuntime.BindingsChanged();
        }

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex) =>
            action.ApplyBindingOverride(bindingIndex, new InputBinding());

        public static void RemoveBindingOverride(this InputAction action, InputBinding bindingMask)
        {
            bindingMask.overridePath = bindingMask.overrideInteractions = bindingMask.overrideProcessors = null;
            action.ApplyBindingOverride(bindingMask);
        }

        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            foreach (int i in action.BindingIndices()) SetOverride(ref action.BindingAt(i), new InputBinding());
            InputRuntime.BindingsChanged();
        }

        public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions)
        {
            if (actions == null) throw new ArgumentNullException(nameof(actions));
            foreach (var action in actions) action.RemoveAllBindingOverrides();
        }

        // ---------------- saving and loading overrides ----------------

        static IEnumerable<JObject> OverridesOf(InputAction action)
        {
            string actionName = action.actionMap != null ? $"{action.actionMap.name}/{action.name}" : action.name;
            foreach (var b in action.bindings)
            {
                if (!b.hasOverrides) continue;
                var entry = new JObject { ["action"] = actionName, ["id"] = b.id.ToString() };
                if (b.overridePath != null) entry["path"] = b.overridePath;
                entry["interactions"] = b.overrideInteractions ?? "";
                entry["processors"] = b.overrideProcessors ?? "";
                yield return entry;
            }
        }

        static string Save(IEnumerable<InputAction> actions) =>
            new JObject { ["bindings"] = new JArray(actions.SelectMany(OverridesOf)) }.ToString(Formatting.None);

        /// <summary>The overrides of the action's bindings as JSON: {"bindings":[{"action","id","path","interactions","processors"}]}.</summary>
        public static string SaveBindingOverridesAsJson(this InputAction action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            return Save(new[] { action });
        }

        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions)
        {
            if (actions == null) throw new ArgumentNullException(nameof(actions));
            return Save(actions);
        }

        static void Load(IEnumerable<InputAction> actions, string json, bool removeExisting)
        {
            var list = actions.ToList();
            if (removeExisting)
                foreach (var a in list) a.RemoveAllBindingOverrides();
            if (string.IsNullOrEmpty(json)) return;
            var entries = JObject.Parse(json)["bindings"] as JArray ?? new JArray();
            foreach (JObject entry in entries)
            {
                if (!Guid.TryParse((string)entry["id"], out var id)) continue;
                var bindingOverride = new InputBinding
                {
                    overridePath = (string)entry["path"],
                    overrideInteractions = string.IsNullOrEmpty((string)entry["interactions"]) ? null : (string)entry["interactions"],
                    overrideProcessors = string.IsNullOrEmpty((string)entry["processors"]) ? null : (string)entry["processors"],
                };
                foreach (var a in list)
                {
                    int index = a.bindings.IndexOf(b => b.id == id);
                    if (index >= 0) SetOverride(ref a.Binding(index), bindingOverride);
                }
            }
            InputRuntime.BindingsChanged();
        }

        public static void LoadBindingOverridesFromJson(this InputAction action, string json, bool removeExisting = true)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            Load(new[] { action }, json, removeExisting);
        }

        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json, bool removeExisting = true)
        {
            if (actions == null) throw new ArgumentNullException(nameof(actions));
            Load(actions, json, removeExisting);
        }

        // ---------------- interactive rebinding ----------------

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var op = new RebindingOperation()
                .WithAction(action)
                .OnMatchWaitForAnother(0.05f)
                .WithControlsExcluding("<Pointer>/delta")
                .WithControlsExcluding("<Pointer>/position")
                .WithControlsExcluding("<Mouse>/scroll")
                .WithControlsExcluding("<Keyboard>/anyKey");
            if (bindingIndex >= 0)
            {
                var bindings = action.bindings;
                if (bindingIndex >= bindings.Count) throw new ArgumentOutOfRangeException(nameof(bindingIndex));
                if (bindings[bindingIndex].isComposite) throw new InvalidOperationException($"Cannot perform rebinding on composite binding '{bindings[bindingIndex]}' of '{action}'");
                op.WithTargetBinding(bindingIndex);
            }
            return op;
        }

        /// <summary>Waits, once started, for the host to name a control (StandIn.InputDriver.Bind); a canceling control cancels,
        /// an excluded one is ignored, any other becomes the candidate: OnPotentialMatch sees it, then (unless it canceled) the
        /// override is applied to the target binding and OnComplete is called.</summary>
        public sealed class RebindingOperation : IDisposable
        {
            InputAction m_Action;
            int m_TargetBindingIndex = -1;
            string m_ExpectedLayout;
            InputBinding? m_BindingMask;
            readonly List<string> m_ExcludePaths = new List<string>();
            readonly List<string> m_IncludePaths = new List<string>();
            readonly List<string> m_CancelPaths = new List<string>();
            readonly List<InputControl> m_Candidates = new List<InputControl>();
            Action<RebindingOperation> m_OnComplete, m_OnCancel, m_OnPotentialMatch;
            Action<RebindingOperation, string> m_OnApplyBinding;
            Func<InputControl, string> m_OnGeneratePath;
            float m_WaitSecondsAfterMatch;
            float m_Timeout;
            double m_StartTime;
            bool m_Started, m_Completed, m_Canceled;

            public InputAction action => m_Action;
            public InputBinding? bindingMask => m_BindingMask;
            public string expectedControlType => m_ExpectedLayout;
            /// <summary>
            /// Holds at most one control, the last one the host named, whereas Unity can gather
            /// several candidates ranked by score.
            /// </summary>
            public ReadOnlyArray<InputControl> candidates => m_Candidates.ToArray();
            /// <summary>
            /// Every candidate gets a fixed score of 1, unlike Unity, which computes a score for
            /// each candidate.
            /// </summary>
            public ReadOnlyArray<float> scores => m_Candidates.Select(_ => 1f).ToArray();
            public InputControl selectedControl => m_Candidates.FirstOrDefault();
            public bool started => m_Started;
            public bool completed => m_Completed;
            public bool canceled => m_Canceled;
            public double startTime => m_StartTime;
            public float timeout => m_Timeout;

            public RebindingOperation WithAction(InputAction action)
            {
                m_Action = action;
                return this;
            }

            public RebindingOperation WithExpectedControlType(string layoutName)
            {
                m_ExpectedLayout = layoutName;
                return this;
            }

            public RebindingOperation WithTargetBinding(int bindingIndex)
            {
                m_TargetBindingIndex = bindingIndex;
                return this;
            }

            public RebindingOperation WithBindingMask(InputBinding? bindingMask)
            {
                m_BindingMask = bindingMask;
                return this;
            }

            public RebindingOperation WithBindingGroup(string group) => WithBindingMask(InputBinding.MaskByGroup(group));

            public RebindingOperation WithControlsHavingToMatchPath(string path)
            {
                m_IncludePaths.Add(path);
                return this;
            }

            public RebindingOperation WithControlsExcluding(string path)
            {
                m_ExcludePaths.Add(path);
                return this;
            }

            public RebindingOperation WithCancelingThrough(string binding)
            {
                m_CancelPaths.Add(binding);
                return this;
            }

            public RebindingOperation WithCancelingThrough(InputControl control) => WithCancelingThrough(control?.path);

            /// <summary>
            /// The argument is ignored and events are never suppressed; in Unity, suppression stops
            /// the events used for matching from being processed further.
            /// </summary>
            public RebindingOperation WithMatchingEventsBeingSuppressed(bool value = true) => this;

            public RebindingOperation WithTimeout(float timeInSeconds)
            {
                m_Timeout = timeInSeconds;
                return this;
            }

            public RebindingOperation OnMatchWaitForAnother(float seconds)
            {
                m_WaitSecondsAfterMatch = seconds;
                return this;
            }

            public RebindingOperation OnPotentialMatch(Action<RebindingOperation> callback)
            {
                m_OnPotentialMatch = callback;
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                m_OnComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                m_OnCancel = callback;
                return this;
            }

            public RebindingOperation OnApplyBinding(Action<RebindingOperation, string> callback)
            {
                m_OnApplyBinding = callback;
                return this;
            }

            public RebindingOperation OnGeneratePath(Func<InputControl, string> callback)
            {
                m_OnGeneratePath = callback;
                return this;
            }

            public RebindingOperation Start()
            {
                if (m_Started) return this;
                if (m_Action == null) throw new InvalidOperationException("Must set action to rebind (WithAction)");
                if (m_Action.enabled) throw new InvalidOperationException($"Cannot rebind action '{m_Action}' while it is enabled");
                if (m_TargetBindingIndex >= m_Action.bindings.Count) throw new InvalidOperationException($"Target binding index {m_TargetBindingIndex} is out of range for '{m_Action}'");
                m_Started = true;
                m_Completed = m_Canceled = false;
                m_Candidates.Clear();
                m_StartTime = Time.realtimeSinceStartupAsDouble;
                InputRuntime.StartRebinding(this);
                return this;
            }

            public void Cancel()
            {
                if (!m_Started) return;
                m_Started = false;
                m_Canceled = true;
                InputRuntime.EndRebinding(this);
                Call(m_OnCancel);
            }

            public void Complete()
            {
                if (!m_Started) return;
                var control = selectedControl;
                if (control == null)
                {
                    Cancel();
                    return;
                }
                string path = m_OnGeneratePath?.Invoke(control) ?? GeneratePath(control);
                if (m_OnApplyBinding != null)
                {
                    try { m_OnApplyBinding(this, path); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                else
                {
                    int index = TargetBindingIndex();
                    if (index >= 0) m_Action.ApplyBindingOverride(index, path);
                }
                m_Started = false;
                m_Completed = true;
                InputRuntime.EndRebinding(this);
                Call(m_OnComplete);
            }

            public RebindingOperation Reset()
            {
                Cancel();
                m_Action = null;
                m_TargetBindingIndex = -1;
                m_ExpectedLayout = null;
                m_BindingMask = null;
                m_ExcludePaths.Clear();
                m_IncludePaths.Clear();
                m_CancelPaths.Clear();
                m_Candidates.Clear();
                m_OnComplete = m_OnCancel = m_OnPotentialMatch = null;
                m_OnApplyBinding = null;
                m_OnGeneratePath = null;
                m_Completed = m_Canceled = false;
                return this;
            }

            public void Dispose()
            {
                m_Started = false;
                InputRuntime.EndRebinding(this);
            }

            void Call(Action<RebindingOperation> callback)
            {
                if (callback == null) return;
                try { callback(this); }
                catch (Exception e) { Debug.LogException(e); }
            }

            int TargetBindingIndex()
            {
                if (m_TargetBindingIndex >= 0) return m_TargetBindingIndex;
                var mask = m_BindingMask;
                return m_Action.bindings.IndexOf(b => !b.isComposite && (!mask.HasValue || mask.Value.Matches(b)));
            }

            string ExpectedLayout()
            {
                if (!string.IsNullOrEmpty(m_ExpectedLayout)) return m_ExpectedLayout;
                int index = TargetBindingIndex();
                if (index >= 0 && m_Action.bindings[index].isPartOfComposite) return "Button";
                return m_Action.expectedControlType;
            }

            static string GeneratePath(InputControl control)
            {
                string full = control.path;
                string devicePath = control.device.path;
                return "<" + control.device.layout + ">" + full.Substring(devicePath.Length);
            }

            internal bool TimedOut => m_Started && m_Timeout > 0 && Time.realtimeSinceStartupAsDouble - m_StartTime >= m_Timeout;

            /// <summary>The host actuated a control while this operation waits.</summary>
            internal void OnControl(InputControl control)
            {
                if (!m_Started || control == null) return;
                if (m_CancelPaths.Any(p => InputControlPath.Matches(p, control)))
                {
                    Cancel();
                    return;
                }
                if (m_ExcludePaths.Any(p => InputControlPath.MatchesPrefix(p, control))) return;
                if (m_IncludePaths.Count > 0 && !m_IncludePaths.Any(p => InputControlPath.MatchesPrefix(p, control))) return;
                string layout = ExpectedLayout();
                if (!string.IsNullOrEmpty(layout) && !control.Layouts().Any(l => string.Equals(l, layout, StringComparison.OrdinalIgnoreCase))) return;
                m_Candidates.Clear();
                m_Candidates.Add(control);
                Call(m_OnPotentialMatch);
                // The host names one control, so waiting for a better one (OnMatchWaitForAnother) would change nothing: complete now.
                if (m_Started) Complete();
            }
        }
    }
}
