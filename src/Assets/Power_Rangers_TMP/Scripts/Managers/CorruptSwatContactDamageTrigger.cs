/*
 * Contact-damage trigger for CorruptSwat enemies that multiplies damage by the enemy's rifle-butt
 * multiplier while a rifle butt is in progress, and otherwise deals 1x.
 */
using UnityEngine;

// Subclass of EnemyContactDamageTrigger specific to CorruptSwats
namespace CalveDex.Managers
{
    public class CorruptSwatContactDamageTrigger : EnemyContactDamageTrigger
    {
        private CorruptSwatEnemy _corruptSwatEnemy;

        private void OnEnable()
        {
            _corruptSwatEnemy = _enemy as CorruptSwatEnemy;
        }

        /// <summary>
        /// Unlike the base method, this override applies no knockback and does not invoke the
        /// contact event.
        /// </summary>
        protected override void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.TryGetComponent(out IPlayerDamageable playerDamageable)) return;

            bool canRifleButt = _corruptSwatEnemy != null
                && _corruptSwatEnemy.IsRifleButting;

            DamageableCollider = other;
            _enemy.StartDealingContactDamage(playerDamageable, canRifleButt ? _corruptSwatEnemy.RifleButtDamageMultiplier : 1f);
        }
    }
}
