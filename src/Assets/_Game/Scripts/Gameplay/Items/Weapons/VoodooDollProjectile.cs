/*
 * Flies a doll toward a chosen enemy or a fixed distance along a direction. If the enemy still
 * lives on arrival, it spawns a curse on that enemy and registers the curse with the owning
 * weapon. Initialize must run before Start; calling it right after Instantiate meets this, since
 * Unity calls Start later, before the object's first Update. The doll destroys itself once
 * movement ends, and OnDestroy tells the weapon to drop it from its active set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class VoodooDollProjectile : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private VoodooDollCurse _voodooDollCursePrefab;
        
        [Header("Events")]
        [SerializeField]
        private UnityEvent _onStart;
        
        private VoodooDollWeapon _voodooDollWeapon;
        private Enemy _targetEnemy;
        
        private Vector2 _moveDirection;

        public void Initialize(VoodooDollWeapon voodooDollWeapon, Enemy targetEnemy)
        {
            _voodooDollWeapon = voodooDollWeapon;
            _targetEnemy = targetEnemy;
            _moveDirection = Vector2.zero;
        }
        
        /// <summary>
        /// A null target makes Start take the directional path.
        /// </summary>
        public void Initialize(VoodooDollWeapon voodooDollWeapon, in Vector2 moveDirection)
        {
            _voodooDollWeapon = voodooDollWeapon;
            _targetEnemy = null;
            _moveDirection = moveDirection;
        }

        private IEnumerator Start()
        {
            _onStart?.Invoke();
            // Yielding the nested enumerator waits until that movement finishes.
            yield return _targetEnemy != null ? MoveToTargetEnemy(_targetEnemy) : MoveToDirection(_moveDirection);
            
            // Unity's == also treats a destroyed enemy as null, so no curse spawns on an enemy
            // removed mid-flight.
            if (_targetEnemy != null && !_targetEnemy._isDead)
            {
                var voodooDollCurseGo = Instantiate(_voodooDollCursePrefab);
                var voodooDollCurse = voodooDollCurseGo;
                voodooDollCurse.Initialize(_voodooDollWeapon, _targetEnemy);
                voodooDollCurse.Owner = Owner;
                _voodooDollWeapon.AddCurse(voodooDollCurse);
            }
            Destroy(gameObject);
        }
        
        private IEnumerator MoveToTargetEnemy(Enemy targetEnemy)
        {
            var startPos = (Vector2) transform.position;
            var distance = ((Vector2) targetEnemy.CenterPosition - startPos).magnitude;
            // Duration is fixed from the first distance, but the end point is re-read every frame,
            // so the doll follows a moving enemy at a varying speed. The loop ends before t
            // reaches 1.
            var duration = distance / ProjectileSpeed;
            for (var timer = 0f; timer < duration; timer += Time.deltaTime)
            {
                var t = timer / duration;
                transform.position = Vector3.Lerp(startPos, targetEnemy.CenterPosition, t);
                yield return null;

                // Checked after the yield, before the next frame reads the enemy's position.
                if (_targetEnemy == null)
                {
                    yield break;
                }
            }
        }
        
        private IEnumerator MoveToDirection(Vector2 moveDirection)
        {
            var startPos = transform.position;
            // Example: a unit direction with Radius 5 and ProjectileSpeed 10 gives a 0.5 s flight.
            var endPos = startPos + (Vector3)moveDirection * Radius;
            var distance = ((Vector2) (endPos - startPos)).magnitude;
            var duration = distance / ProjectileSpeed;
            for (var timer = 0f; timer < duration; timer += Time.deltaTime)
            {
                var t = timer / duration;
                transform.position = Vector3.Lerp(startPos, endPos, t);
                yield return null;
            }
        }
        
        private void OnDestroy()
        {
            _voodooDollWeapon.OnProjectileDestroyed(this);
        }
    }
}
