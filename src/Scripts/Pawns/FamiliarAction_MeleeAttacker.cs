/*
 * On each act, hits every damageable inside a circular sector, centred on the familiar's facing
 * transform or on this object. It then fires an event with that position and the aim rotation.
 * Initialize sets the knockback origin, readies the direction provider and tags the damage dealer
 * with the familiar. Radius, arc and cooldown arrive through public setters. Radius and arc are
 * read only inside this class, and the cooldown doubles as the reported action interval.
 */
using System.Collections.Generic;
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Pawns
{
    [RequireComponent(typeof(FamiliarStatsInjectorBinder))]
    [RequireComponent(typeof(GeneralDamageDealer))]
    [RequireComponent(typeof(GeneralKnockbackDealer))]
    public class FamiliarAction_MeleeAttacker : 
        FamiliarAction, IFamiliarActionOnFixedUpdate, IHaveCooldownDuration, IHaveRadius, IHaveArcDegrees
    {
        #region Local Dependencies

        [Header("Local Dependencies")]
        [SerializeField] 
        private GeneralDamageDealer _damageDealer;
        
        [SerializeField] 
        private GeneralKnockbackDealer _knockbackDealer;

        #endregion
        
        #region Settings

        [SerializeField] 
        private bool _usePlayerPositionAsSpawnPosition = true;
        
        [SerializeField]
        private bool _usePlayerAsKnockbackOrigin = true;

        [field: SerializeField]
        public WeaponType ArcDegreesType { get; private set; }

        [Header("Settings")] 
        [SerializeReference, SubclassSelector]
        private IDirectionProvider _directionProvider;

        #endregion

        #region Events

        [SerializeField]
        [Header("Events")]
        private UnityEvent<Vector3, Quaternion> _onAttack;
        
        #endregion

        public WeaponType RadiusType => WeaponType.Primary;
        /// <summary>
        /// Write-only from outside: the private getter keeps reads inside this class, where
        /// OnFixedUpdateAct uses the value as the sector radius.
        /// </summary>
        public float Radius { private get; set; }
        public float RadiusOriginal { private get; set; }
        public float ArcDegrees { private get; set; }
        
        public float CooldownDuration { get; set; }

        public float ActionFixedIntervalDuration => CooldownDuration;

        public override void Initialize(IReadOnlyDictionary<FamiliarStatUpgradeType, FamiliarStatUpgradeData> familiarStatUpgradesIdToData, Familiar familiar)
        {
            base.Initialize(familiarStatUpgradesIdToData, familiar);

            // Chooses the transform the knockback dealer uses as its origin: the familiar's facing
            // transform when the flag is set, otherwise this component's own.
            _knockbackDealer.KnockbackOriginTransform =
                _usePlayerAsKnockbackOrigin ? Familiar.FamiliarActionsController.ActionsFacingTransform : transform;
            
            _directionProvider.Initialize();

            _damageDealer.Familiar = Familiar;
        }

        public void OnFixedUpdateAct()
        {
            Transform playerFacingT = Familiar.FamiliarActionsController.ActionsFacingTransform;

            // Casting the Vector3 position to Vector2 drops z, because the sector test and the
            // event both work in 2D.
            Vector2 currentPosition = _usePlayerPositionAsSpawnPosition ? playerFacingT.position : transform.position;
            Vector2 direction = _directionProvider.GetDirection();

            // Angle of the aim in degrees about z. For example, direction (0, 1) gives Atan2(1, 0)
            // = 90, so the event rotation faces straight up.
            float rotationAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            Quaternion rotation = Quaternion.Euler(0f, 0f, rotationAngle);
            
            var detectedDamageables = DamageableHelper.FindAllDamageablesInCircle(currentPosition, Radius, ArcDegrees, direction);
            foreach (IDamageable damageable in detectedDamageables)
                _damageDealer.HitDamageable(damageable);
            
            _onAttack?.Invoke(currentPosition, rotation);
        }

        protected override void OnValidate()
        {
            base.OnValidate();
            if (_damageDealer == null) _damageDealer = GetComponent<GeneralDamageDealer>();
            if (_knockbackDealer == null) _knockbackDealer = GetComponent<GeneralKnockbackDealer>();
            
            // Null-conditional because a SerializeReference field can still be unset in the
            // inspector before a provider type is chosen.
            _directionProvider?.OnValidate(this);
        }
    }
}
