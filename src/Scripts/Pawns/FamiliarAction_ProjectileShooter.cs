/*
 * Fires a fan of projectiles on each act, using up to three prefab kinds that work independently.
 * The plain projectile is given a velocity, sweep projectiles are given a rotation angle, and the
 * tween projectile is given an end point. Each kind whose prefab is assigned spawns
 * Data.ProjectileCount copies through the managed-object manager, the same manager whose
 * added-object event the base class listens to. Every copy receives the knockback origin, the
 * manager and the familiar. The spawn transform and the aim are asked of their providers once per
 * projectile. _onAttack marks the whole volley, while _onProjectileShot marks each single shot.
 */
using System.Collections.Generic;
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Pawns
{
    [RequireComponent(typeof(FamiliarStatsInjectorBinder))]
    public class FamiliarAction_ProjectileShooter : 
        FamiliarAction, IFamiliarActionOnFixedUpdate, IHaveCooldownDuration, IHaveArcDegrees, IHaveRadius
    {
        #region Asset Dependencies

        [SerializeField]
        [Header("Asset Dependencies")]
        private GeneralProjectile _projectilePrefab;
        
        [SerializeField]
        private GeneralSweepProjectile[] _sweepProjectilePrefabs;
        
        [SerializeField]
        private GeneralTweenProjectile _tweenProjectilePrefab;

        #endregion

        #region Local Dependencies

        [SerializeField]
        private bool _usePlayerAsKnockbackOrigin = true;
        
        [SerializeReference, SubclassSelector]
        [Header("Local Dependencies")]
        private ITransformProvider _projectileSpawnTransformProvider;
        
        #endregion

        #region Settings

        [SerializeField] 
        private bool _parentProjectileUnderSpawnTransform;

        [SerializeField] 
        private Optional<Vector2> _randomVelocityMultiplierRange = new Optional<Vector2>(new Vector2(0f, 1f));
        
        [SerializeReference, SubclassSelector]
        [Header("Settings")]
        private IDirectionProvider _directionProvider;
        
        [SerializeField]
        private bool _orientProjectileTowardsDirection = true;
        
        [field: SerializeField]
        public WeaponType ArcDegreesType { get; private set; }
        
        [field: SerializeField]
        public WeaponType RadiusType { get; private set; }

        #endregion

        #region Events

        [SerializeField, Tooltip("Only called once.")]
        [Header("Events")]
        private UnityEvent _onAttack;
        
        [SerializeField, Tooltip("Called for each projectile.")]
        private UnityEvent<Vector3, Quaternion> _onProjectileShot;

        #endregion

        public float CooldownDuration { get; set; }
        
        public float ArcDegrees { private get; set; }
        
        /// <summary>
        /// Used here only as the base tween travel distance in GetTweenDistance.
        /// </summary>
        public float Radius { get; set; }
        public float RadiusOriginal { get; set; }

        /// <summary>
        /// The reported action interval is the injected cooldown itself.
        /// </summary>
        public float ActionFixedIntervalDuration => CooldownDuration;

        public override void Initialize(IReadOnlyDictionary<FamiliarStatUpgradeType, FamiliarStatUpgradeData>
                familiarStatUpgradesIdToData,
            Familiar familiar)
        {
            base.Initialize(familiarStatUpgradesIdToData, familiar);

            _projectileSpawnTransformProvider.Initialize();
            _directionProvider.Initialize();
        }

        public void OnFixedUpdateAct()
        {
            // Each call returns early when its prefab is missing, so a shooter can fire any mix of
            // the three kinds. _onAttack still fires once even if no prefab is assigned.
            ShootProjectile();
            ShootSweepProjectile();
            ShootTweenProjectile();

            _onAttack.Invoke();
        }

        private void ShootProjectile()
        {
            if (_projectilePrefab == null)
                return;
            
            int projectileCount = Data.ProjectileCount;

            for (int i = 0; i < projectileCount; i++)
            {
                // Spreads the fan over [0, ArcDegrees). With 4 projectiles and 90 degrees, t is 0,
                // 0.25, 0.5 and 0.75, giving offsets of 0, 22.5, 45 and 67.5, so the last shot
                // stops short of the full arc. A count of 0 skips the loop, so the division never
                // divides by zero.
                float t = (float) i / projectileCount;
                float r = Mathf.Lerp(0f, ArcDegrees, t);

                var projectileSpawnT = _projectileSpawnTransformProvider.GetTransform();
                Transform familiarFacingT = Familiar.FamiliarActionsController.ActionsFacingTransform;
                
                Vector3 position = projectileSpawnT.position;

                Vector2 direction = _directionProvider.GetDirection();
                // Rotating about z turns the aim counterclockwise by r degrees and keeps its
                // length. The speed is therefore the direction's length times ProjectileSpeed.
                Vector2 offsetDirection = Quaternion.Euler(0f, 0f, r) * direction;
                // With orientation off, every projectile spawns unrotated, though it still travels
                // along offsetDirection.
                float rotationAngle = _orientProjectileTowardsDirection ? Mathf.Atan2(offsetDirection.y, offsetDirection.x) * Mathf.Rad2Deg : 0;
                Quaternion rotation = Quaternion.Euler(0f, 0f, rotationAngle);
                
                float projectileSpeed = Data.ProjectileSpeed;
                Vector2 velocity = offsetDirection * projectileSpeed;
                
                Transform knockbackOriginT = _usePlayerAsKnockbackOrigin ? familiarFacingT : transform;
                // A null parent leaves the projectile at the scene root, so it does not follow the
                // spawn transform after firing.
                Transform projectileParent = _parentProjectileUnderSpawnTransform ? projectileSpawnT : null;
                
                GeneralProjectile projectile = ManagedObjectManager.InstantiateManagedObject<GeneralProjectile>(
                    _projectilePrefab, 
                    position, 
                    rotation,
                    projectileParent);
                
                projectile.Initialize(knockbackOriginT, velocity, ManagedObjectManager);
                
                projectile.SetFamiliar(Familiar);
                
                _onProjectileShot.Invoke(position, rotation);
            }
        }
        
        private void ShootSweepProjectile()
        {
            if (_sweepProjectilePrefabs == null || _sweepProjectilePrefabs.Length == 0)
                return;

            int projectileCount = Data.ProjectileCount;

            for (int i = 0; i < projectileCount; i++)
            {
                float t = (float) i / projectileCount;
                float r = Mathf.Lerp(0f, ArcDegrees, t);

                var projectileSpawnT = _projectileSpawnTransformProvider.GetTransform();
                Transform familiarFacingT = Familiar.FamiliarActionsController.ActionsFacingTransform;
                
                Vector3 position = projectileSpawnT.position;

                Vector2 direction = _directionProvider.GetDirection();
                Vector2 offsetDirection = Quaternion.Euler(0f, 0f, r) * direction;
                float rotationAngle = _orientProjectileTowardsDirection ?  Mathf.Atan2(offsetDirection.y, offsetDirection.x) * Mathf.Rad2Deg : 0;
                Quaternion rotation = Quaternion.Euler(0f, 0f, rotationAngle);
                
                Transform knockbackOriginT = _usePlayerAsKnockbackOrigin ? familiarFacingT : transform;
                Transform projectileParent = _parentProjectileUnderSpawnTransform ? projectileSpawnT : null;
                
                // Prefabs repeat in order across the fan: with 3 projectiles and 2 prefabs, the
                // indices are 0, 1, 0.
                GeneralSweepProjectile sweepProjectilePrefabToUse = _sweepProjectilePrefabs[i % _sweepProjectilePrefabs.Length];
                GeneralSweepProjectile sweepProjectile = ManagedObjectManager.InstantiateManagedObject<GeneralSweepProjectile>(
                    sweepProjectilePrefabToUse, 
                    position, 
                    rotation,
                    projectileParent);
                
                // Sweep projectiles get the angle instead of a velocity. With orientation off,
                // that angle is 0 whatever the aim.
                sweepProjectile.Initialize(knockbackOriginT, rotationAngle, ManagedObjectManager);
                
                sweepProjectile.SetFamiliar(Familiar);
                
                _onProjectileShot.Invoke(position, rotation);
            }
        }
        
        private void ShootTweenProjectile()
        {
            if (_tweenProjectilePrefab == null)
                return;
            
            int projectileCount = Data.ProjectileCount;

            for (int i = 0; i < projectileCount; i++)
            {
                float t = (float) i / projectileCount;
                float r = Mathf.Lerp(0f, ArcDegrees, t);

                var projectileSpawnT = _projectileSpawnTransformProvider.GetTransform();
                Transform familiarFacingT = Familiar.FamiliarActionsController.ActionsFacingTransform;
                
                Vector3 position = projectileSpawnT.position;

                Vector2 direction = _directionProvider.GetDirection();
                Vector2 offsetDirection = Quaternion.Euler(0f, 0f, r) * direction;
                float rotationAngle = _orientProjectileTowardsDirection ? Mathf.Atan2(offsetDirection.y, offsetDirection.x) * Mathf.Rad2Deg : 0;
                Quaternion rotation = Quaternion.Euler(0f, 0f, rotationAngle);
                
                Transform knockbackOriginT = _usePlayerAsKnockbackOrigin ? familiarFacingT : transform;
                Transform projectileParent = _parentProjectileUnderSpawnTransform ? projectileSpawnT : null;
                
                // The end point lies along the rotated aim, at GetTweenDistance from the spawn.
                // For example, aim (1, 0) with Radius 5 and the range disabled gives spawn + (5,
                // 0). A direction that is not unit length scales this distance by its length.
                Vector2 endPosition = new Vector2(position.x, position.y) + offsetDirection * GetTweenDistance();
                
                GeneralTweenProjectile tweenProjectile = ManagedObjectManager.InstantiateManagedObject<GeneralTweenProjectile>(
                    _tweenProjectilePrefab, 
                    position, 
                    rotation,
                    projectileParent);
                
                tweenProjectile.Initialize(knockbackOriginT, endPosition, ManagedObjectManager);
                
                tweenProjectile.SetFamiliar(Familiar);
                
                _onProjectileShot.Invoke(position, rotation);
            }
        }

        private float GetTweenDistance()
        {
            // Random.Range on floats may return either bound. The factor is drawn anew on every
            // call, so projectiles in one volley can travel different distances.
            if (!_randomVelocityMultiplierRange.Enabled)
                return Radius;
            
            return Radius * UnityEngine.Random.Range(_randomVelocityMultiplierRange.Value.x,
                _randomVelocityMultiplierRange.Value.y);
        }

        protected override void OnValidate()
        {
            base.OnValidate();
            // Lets the providers check themselves against this component. The null-conditional
            // covers a provider not yet chosen in the inspector.
            _projectileSpawnTransformProvider?.OnValidate(this);
            _directionProvider?.OnValidate(this);
        }
    }
}
