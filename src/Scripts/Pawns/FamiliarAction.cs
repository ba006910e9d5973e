/*
 * Keeps stat injection in step between a familiar's recurring action and the objects that action
 * spawns. Initialize stores the familiar and the upgrade table, then pushes stats into this
 * object's own binder. While the component is enabled, each object added to the managed-object
 * manager gets the same injection. RefreshStatsAll re-runs the injection for this binder and for
 * every active managed object. The shown subclasses extend Initialize and OnValidate and call the
 * base versions first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalveDex.Pawns
{
    /// <summary>
    /// Any recurring action a familiar can perform, such as attacking or healing.
    /// </summary>
    [RequireComponent(typeof(GeneralManagedObjectManager))]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(FamiliarStatsInjectorBinder))]
    public abstract class FamiliarAction : MonoBehaviour
    {
        #region Local Dependencies

        [SerializeField]
        [Header("Local Dependencies - Familiar Action")]
        protected GeneralManagedObjectManager ManagedObjectManager;

        [SerializeField]
        private FamiliarStatsInjectorBinder _statsInjectorBinder;

        #endregion

        #region Asset Dependencies

        [field: SerializeField]
        [field: Header("Asset Dependencies - Familiar Action")]
        public WeaponData Data { get; private set; }

        #endregion

        public Familiar Familiar { get; private set; }


        /// <summary>
        /// Upgrade table handed in by Initialize and passed unchanged to every binder; it is null
        /// until Initialize runs.
        /// </summary>
        private IReadOnlyDictionary<FamiliarStatUpgradeType, FamiliarStatUpgradeData>
            _familiarStatUpgradesIdToData;


        protected virtual void OnEnable()
        {
            // Subscribed here and removed in OnDisable, so objects spawned while the component is
            // disabled get no stats injected.
            ManagedObjectManager.ManagedObjectAdded += OnManagedObjectAdded;
        }

        public virtual void Initialize(IReadOnlyDictionary<FamiliarStatUpgradeType, FamiliarStatUpgradeData>
                familiarStatUpgradesIdToData,
            Familiar familiar)
        {
            Familiar = familiar;
            _familiarStatUpgradesIdToData = familiarStatUpgradesIdToData;

            InjectStats(_statsInjectorBinder);
        }

        /// <summary>
        /// Call this after upgrades change, so the action and each object still active under the
        /// manager pick up the new values.
        /// </summary>
        public void RefreshStatsAll()
        {
            InjectStats(_statsInjectorBinder);

            foreach (GeneralManagedObject managedObject in ManagedObjectManager.ActiveManagedObjects)
                InjectStats(managedObject.GetComponent<FamiliarStatsInjectorBinder>());
        }

        private void OnManagedObjectAdded(GeneralManagedObject managedObject)
        {
            InjectStats(managedObject.GetComponent<FamiliarStatsInjectorBinder>());
        }

        /// <summary>
        /// The binder is initialized with the current familiar, weapon data and table before
        /// InjectStats. Called before Initialize, it would receive a null Familiar and a null
        /// table.
        /// </summary>
        private void InjectStats(FamiliarStatsInjectorBinder familiarStatsInjectorBinder)
        {
            familiarStatsInjectorBinder.Initialize(Familiar, Data, _familiarStatUpgradesIdToData);
            familiarStatsInjectorBinder.InjectStats();
        }

        protected virtual void OnDisable()
        {
            ManagedObjectManager.ManagedObjectAdded -= OnManagedObjectAdded;
        }

        protected virtual void OnValidate()
        {
            // Editor-time wiring fills empty references from the same GameObject, where
            // RequireComponent guarantees both components exist.
            if (ManagedObjectManager == null) ManagedObjectManager = GetComponent<GeneralManagedObjectManager>();
            if (_statsInjectorBinder == null) _statsInjectorBinder = GetComponent<FamiliarStatsInjectorBinder>();
        }
    }
}
