/*
 * Starts the parent enemy's contact damage when a player damageable enters the trigger, and stops
 * it when that same collider leaves. It can also push the player with knockback and fire a contact
 * event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Managers
{
    [DisallowMultipleComponent]
    public class EnemyContactDamageTrigger : MonoBehaviour
    {
        [Header("Local Dependencies")]
        [SerializeField] protected Enemy _enemy;

        [Header("Knockback Settings")]
        [SerializeField] 
        protected float _knockback;
        


        [Header("Events")]
        [SerializeField] private UnityEvent _onPlayerContact;
        protected Collider2D DamageableCollider;

        public float Knockback
        {
            get => _knockback;
            set => _knockback = value;
        }

        protected virtual void OnTriggerEnter2D(Collider2D other)
        {
            //We only want to deal damage to those implementing this interface
            if (!other.TryGetComponent(out IPlayerDamageable playerDamageable)) return;

            // Enemies deal 1x damage against the player
            DamageableCollider = other;
            _enemy.StartDealingContactDamage(playerDamageable, 1);
            // Knockback points from the parent's position to the receiver's origin and is scaled
            // by _knockback, so a negative value pulls the player in. A magnitude under 0.1 or a
            // missing parent skips it. Example: an offset of (3,4) with knockback 2 gives a force
            // of (1.2,1.6).
            if (other.TryGetComponent(out IPlayerKnockbackReceiver knockbackReceiver))
            {
                var parent = transform.parent;
                if (Mathf.Abs(_knockback) >= 0.1f && parent != null)
                {
                    Vector2 direction = knockbackReceiver.KnockbackOriginPosition - (Vector2)parent.position;
                    Vector2 forceToApply = direction.normalized * _knockback;
                    knockbackReceiver.ReceiveKnockback(forceToApply);
                }
            }
            _onPlayerContact?.Invoke();
        }

        /// <summary>
        /// Only the collider that started the damage stops it; other colliders leaving are ignored.
        /// </summary>
        protected virtual void OnTriggerExit2D(Collider2D other)
        {
            if (other == DamageableCollider)
            {
                DamageableCollider = null;
                _enemy.StopDealingContactDamage();
            }
        }

        /// <summary>
        /// In the editor, fills a missing _enemy from the parent hierarchy.
        /// </summary>
        protected void OnValidate()
        {
            if (_enemy == null)
            {
                _enemy = GetComponentInParent<Enemy>();
            }
        }
    }
}
