/*
 * Drops refectory table projectiles at random spots around the weapon on a repeating cooldown
 * while gameplay is Playing. Update uses the same timing and double-cast logic as the other
 * weapons here: a landed-projectile bonus arms a follow-up volley whose gap is HitTimer. Attack
 * builds a rectangle centred on the weapon from the active Cinemachine camera's size. It picks a
 * uniform random point in that rectangle for each projectile and instantiates the projectile
 * there. It raises _onProjectileShot once per projectile and _onAttack once at the end.
 */
using CalveDex.Managers;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class RefectoryTableWeapon : Weapon
    {
        [SerializeField]
        [Header("Asset Dependencies")]
        private RefectoryTableProjectile _refectoryTableProjectilePrefab;

        [SerializeField]
        [Header("Events")]
        [Tooltip("Called only once.")]
        private UnityEvent _onAttack;

        [SerializeField]
        [Tooltip("Called for each projectile.")]
        private UnityEvent _onProjectileShot;
        /// <summary>
        /// _isDoubleCast means the next gap is HitTimer; _doubleCastActive marks the current volley
        /// as that follow-up, so it cannot arm another.
        /// </summary>
        private bool _isDoubleCast;
        private bool _doubleCastActive;

        #region Unity

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Carries the overshoot into the next cycle instead of dropping it: a countdown of
                // 3.1 against a maximum of 3 leaves 0.1.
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
        }
        #endregion

        #region Private

        [ContextMenu("Force Attack")]
        // Add button in inspector
        private void Attack()
        {
            if (SuccessfullyLandedProjectileBonus() && _doubleCastActive == false)
            {
                _isDoubleCast = !_isDoubleCast;
            }

            int projectileCount = ProjectileCount;
            Vector3 referencePosition = transform.position;

            // Reads the output camera of brain 0; the extents below come from orthographicSize, so
            // they reflect an orthographic view.
            Camera cam = CinemachineCore.Instance.GetActiveBrain(0).OutputCamera;
            float aspectRatio = cam.aspect;
            float camSize = cam.orthographicSize;
            // Half extents of the spawn rectangle: with aspect 16/9 and size 5, x spans 8.89
            // either side of the weapon and y spans 2.81 either side.
            float sizeByAspect = aspectRatio * camSize;
            float sizeInvByAspect = (1.0f / aspectRatio) * camSize;

            Vector2 minRect = new Vector2(referencePosition.x - sizeByAspect, referencePosition.y - sizeInvByAspect);
            Vector2 maxRect = new Vector2(referencePosition.x + sizeByAspect, referencePosition.y + sizeInvByAspect);

            for (int i = 0; i < projectileCount; i++)
            {
                float x = Random.Range(minRect.x, maxRect.x);
                float y = Random.Range(minRect.y, maxRect.y);
                // The weapon's z is kept so every projectile shares its depth.
                Vector3 position = new Vector3(x, y, referencePosition.z);
                RefectoryTableProjectile redBatObject = Instantiate(_refectoryTableProjectilePrefab, position, Quaternion.identity);
                redBatObject.Owner = this;
                _onProjectileShot?.Invoke();
            }
            _onAttack?.Invoke();
        }
        #endregion
    }
}
