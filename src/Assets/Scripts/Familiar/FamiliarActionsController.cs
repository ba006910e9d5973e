/*
 * Runs a familiar's FamiliarAction components on their own repeating timers. Initialize passes
 * each action the upgrade table and the owning familiar. It then records a countdown for every
 * action that implements the per-frame or per-physics-step interface; an action implementing both
 * gets two independent timers. OnUpdate and OnFixedUpdate, called by Familiar, count these down
 * and fire each action when its timer reaches zero.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalveDex.Pawns
{
    [DisallowMultipleComponent]
    public class FamiliarActionsController : MonoBehaviour
    {
        [field: SerializeField]
        [field: Header("Local Dependencies")]
        public Familiar Familiar { get; private set; }
        public Transform ActionsFacingTransform { get; private set; }

        [SerializeField]
        private FamiliarAction[] _allFamiliarActions;

        /// <summary>
        /// Time left until each action's next OnUpdateAct. It starts at the action's full interval,
        /// so the first act waits one interval.
        /// </summary>
        private readonly Dictionary<IFamiliarActionOnUpdate, float>
            _familiarsWithActionIntervals = new Dictionary<IFamiliarActionOnUpdate, float>();

        private readonly Dictionary<IFamiliarActionOnFixedUpdate, float>
            _familiarsWithFixedActionIntervals = new Dictionary<IFamiliarActionOnFixedUpdate, float>();

        public void Initialize(IReadOnlyDictionary<FamiliarStatUpgradeType, FamiliarStatUpgradeData> familiarStatUpgradesIdToData, Transform actionsFacingTransform)
        {
            ActionsFacingTransform = actionsFacingTransform;

            // Entries are added with Add, so Initialize must run only once; a second call would
            // throw on the duplicate keys.
            foreach (var familiarAction in _allFamiliarActions)
            {
                familiarAction.Initialize(familiarStatUpgradesIdToData, Familiar);

                if (familiarAction is IFamiliarActionOnUpdate familiarActionOnUpdate)
                {
                    _familiarsWithActionIntervals.Add(familiarActionOnUpdate, familiarActionOnUpdate.ActionIntervalDuration);
                }

                if (familiarAction is IFamiliarActionOnFixedUpdate familiarActionOnFixedUpdate)
                {
                    _familiarsWithFixedActionIntervals.Add(familiarActionOnFixedUpdate, familiarActionOnFixedUpdate.ActionFixedIntervalDuration);
                }
            }
        }

        public void OnUpdate()
        {
            if (!Familiar.IsAlive)
            {
                return;
            }

            var deltaTime = Time.deltaTime;

            // Iterates a ToList snapshot because each entry is written back inside the loop, which
            // must not disturb enumeration of the live dictionary. Trace with interval 1 and 0.25
            // s frames: the timer goes 1, 0.75, 0.5, 0.25, 0. The next frame sees 0, acts, and
            // stores 0 − 0.25 + 1 = 0.75. Adding the interval keeps the overshoot, and the
            // interval is reread on every cycle.
            foreach (var (familiarAction, currentIntervalDuration) in _familiarsWithActionIntervals.ToList())
            {
                var newIntervalDuration = currentIntervalDuration - deltaTime;
                var actionInterval = familiarAction.ActionIntervalDuration;
                if (currentIntervalDuration <= 0)
                {
                    newIntervalDuration += actionInterval;
                    familiarAction.OnUpdateAct();
                }

                _familiarsWithActionIntervals[familiarAction] = newIntervalDuration;
            }
        }

        /// <summary>
        /// Same countdown as OnUpdate, for physics-step actions. Time.deltaTime yields the fixed
        /// timestep when read during a FixedUpdate call.
        /// </summary>
        public void OnFixedUpdate()
        {
            var deltaTime = Time.deltaTime;

            foreach (var (familiarAction, currentIntervalDuration) in _familiarsWithFixedActionIntervals.ToList())
            {
                var newIntervalDuration = currentIntervalDuration - deltaTime;
                var actionFixedInterval = familiarAction.ActionFixedIntervalDuration;
                if (currentIntervalDuration <= 0)
                {
                    newIntervalDuration += actionFixedInterval;
                    familiarAction.OnFixedUpdateAct();
                }

                _familiarsWithFixedActionIntervals[familiarAction] = newIntervalDuration;
            }
        }

        private void OnValidate()
        {
            if (Familiar == null)
            {
                Familiar = GetComponent<Familiar>();
            }

            // Always re-collects the actions from this object and all its children, so the array
            // follows the hierarchy and any manual edits in the inspector are replaced.
            _allFamiliarActions = GetComponentsInChildren<FamiliarAction>();
        }
    }
}
