/*
 * Creates and runs the passives for one familiar. Initialize instantiates each passive prefab
 * under a parent transform and applies them all, and death or destruction unapplies them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalveDex.Pawns
{
    [DisallowMultipleComponent]
    public class FamiliarPassivesController : MonoBehaviour
    {
        [Header("Local Dependencies")]
        [SerializeField]
        private Transform _passiveParentTransform;

        private readonly List<FamiliarPassive> _allFamiliarPassives = new List<FamiliarPassive>();
        private bool _isPassivesActive;

        public void Initialize(IEnumerable<FamiliarPassiveData> allFamiliarPassivesData)
        {
            foreach (var passivesData in allFamiliarPassivesData)
            {
                var passiveObject = Instantiate(passivesData.PassivePrefab, _passiveParentTransform);

                _allFamiliarPassives.Add(passiveObject);
            }

            // Every passive is instantiated before any is applied, so the apply hooks run with the
            // full set present.
            foreach (var familiarPassive in _allFamiliarPassives)
            {
                familiarPassive.Apply();
            }

            _isPassivesActive = true;
        }

        public void OnDeath()
        {
            UnapplyAllPassives();
        }

        private void OnDestroy()
        {
            UnapplyAllPassives();
        }

        /// <summary>
        /// The active flag makes this run at most once per Initialize, so a familiar that dies and
        /// is later destroyed unapplies each passive only once. If Initialize never ran, nothing is
        /// unapplied.
        /// </summary>
        private void UnapplyAllPassives()
        {
            if (!_isPassivesActive)
            {
                return;
            }

            _isPassivesActive = false;

            foreach (var familiarPassive in _allFamiliarPassives)
            {
                familiarPassive.Unapply();
            }
        }
    }
}
