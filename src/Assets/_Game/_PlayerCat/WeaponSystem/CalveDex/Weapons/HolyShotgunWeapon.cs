/*
 * Runs an automatic shotgun that, each time its cooldown runs out during play, fires
 * ProjectileCount projectiles fanned around its own z rotation without looking for a target. Each
 * projectile is spawned slightly out from the centre along its direction, given its velocity, and
 * reported through _onProjectileShot. _onAttack fires once after the whole volley.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class HolyShotgunWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField] private HolyShotgunProjectile _projectilePrefab;

        [Header("Settings")]
        [Min(0f)][SerializeField] private float _projectileSpawnFromCenterRadius = 0.1f;

        [Header("Events")]
        [Tooltip("Only called once.")]
        [SerializeField] private UnityEvent _onAttack;
        [Tooltip("Called for each projectile.")]
        [SerializeField] private UnityEvent<Vector3, Quaternion> _onProjectileShot;

        private bool _isDoubleCast;
        private bool _doubleCastActive;

        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            // Update timer
            CooldownCountdown += Time.deltaTime;

            // If not ready to shoot, just skip
            if (CooldownCountdown < CooldownCountdownMax)
            {
                return;
            }

            // Subtracting keeps the leftover time, so the firing rhythm does not drift with frame
            // length.
            CooldownCountdown -= CooldownCountdownMax;
            if (_isDoubleCast)
            {
                CooldownCountdownMax = HitTimer;
                _doubleCastActive = true;
                _isDoubleCast = false;
            }
            else
            {
                CooldownCountdownMax = RechargeTime;
                _doubleCastActive = false;
            }

            Attack();
        }

        [ContextMenu("Force Attack")]
        private void Attack()
        {
            int projectileCount = ProjectileCount;
            float spreadDegrees = ArcDegrees;

            // A landed-projectile bonus outside an active double cast sets the flag, which the
            // next Update turns into a HitTimer wait instead of RechargeTime.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }

            // Calculate angle offsets for each projectile
            Vector3 gunPos = transform.position;
            float startingAngle = transform.eulerAngles.z;

            for (int i = 0; i < projectileCount; i++)
            {
                // With three projectiles t is 0, 0.5 and 1; a single projectile gets 0.5, so it
                // flies straight along the gun's rotation.
                float t = projectileCount > 1 ? (float) i / (projectileCount - 1) : 0.5f; // normalized from 0 to 1
                // The offsets run from -ArcDegrees to +ArcDegrees, so the full fan spans twice
                // ArcDegrees; ArcDegrees 15 with three projectiles gives -15, 0 and +15.
                float angleOffset = Mathf.Lerp(-spreadDegrees, spreadDegrees, t);
                float projectileAngle = startingAngle + angleOffset;
                float projectileAngleRad = projectileAngle * Mathf.Deg2Rad;

                // Calculate shoot direction
                Quaternion projectileRotation = Quaternion.Euler(0f, 0f, projectileAngle);
                // The same angle gives both the rotation and a unit direction, and that direction
                // also places the spawn point _projectileSpawnFromCenterRadius out from the gun.
                Vector2 shootDir = new Vector2(Mathf.Cos(projectileAngleRad), Mathf.Sin(projectileAngleRad));

                // Calculate spawn position
                Vector3 projectileSpawnPosition = gunPos + (Vector3) (shootDir * _projectileSpawnFromCenterRadius);

                // Spawn projectile
                HolyShotgunProjectile newProjectile = Instantiate(_projectilePrefab, projectileSpawnPosition, projectileRotation);
                newProjectile.Initialize(shootDir);
                newProjectile.Owner = this;

                // Invoke callback
                _onProjectileShot.Invoke(projectileSpawnPosition, projectileRotation);
            }

            // Visuals-related callback
            _onAttack?.Invoke();
        }
    }
}
