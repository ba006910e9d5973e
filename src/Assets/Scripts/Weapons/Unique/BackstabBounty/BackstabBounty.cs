/*
 * Counts attacks and, on every Nth one, boosts drop rates for a single enemy hit. The counter
 * wraps at _bonusEffectAtSlashCount. When it lands on zero, ApplyEffect is hooked to the player
 * weapon's pre-damage event, and each applied boost hooks RemoveEffect to the post-damage event to
 * undo it. The next attack unhooks ApplyEffect.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class BackstabBounty : WolfBiteWeapon
    {
        [Header("Events")]
        [SerializeField]
        protected UnityEvent _bonusEffectEvent;
        [SerializeField]
        [Header("Special Effects")]
        protected int _bonusEffectAtSlashCount = 6;
        [Header("Special Effects")]
        [SerializeField]
        protected float _dropRateBonus = 15;

        private int _currentSlashCount;
        private bool _isListening;

        protected override void Attack()
        {
            // Counting before base.Attack puts the listener in place before that attack runs.
            SlashCounter();
            base.Attack();
        }
        private void SlashCounter()
        {
            // With a threshold of 6, counts go 1 to 5 and the sixth attack wraps to 0 and
            // triggers, so the effect fires on every sixth attack.
            CurrentSlashCount++;

            if (CurrentSlashCount == 0)
            {
                _bonusEffectEvent?.Invoke();

                _playerWeapon.BeforeEnemyDamaged += ApplyEffect;
                // _isListening records the subscription so the following attack unsubscribes
                // exactly once.
                _isListening = true;
            }
            else
            { 
                if (_isListening)
                {
                    _playerWeapon.BeforeEnemyDamaged -= ApplyEffect;
                    _isListening = false;
                }
            }
        }
        protected virtual void ApplyEffect(Enemy enemy)
        {
            _playerWeapon.AfterEnemyDamaged += RemoveEffect;

            if (enemy.TryGetComponent(out BossConfiguration boss))
            {
                // The boss roll gets a fraction (15 becomes 0.15), while the collectible settings
                // get the raw value.
                boss.BonusRoll += _dropRateBonus / 100f;
            }

            CollectiblesManager.Services.PowerUpDropRateAddition += _dropRateBonus;
            CollectiblesManager.Services.MoneyBagWeightModifier += _dropRateBonus;
        }

        protected virtual void RemoveEffect(Enemy enemy)
        {
            // Subtracts exactly what ApplyEffect added and unhooks itself, so each boost lasts
            // from one pre-damage callback to the next post-damage callback.
            _playerWeapon.AfterEnemyDamaged -= RemoveEffect;

            if (enemy.TryGetComponent(out BossConfiguration boss))
            {
                boss.BonusRoll -= _dropRateBonus / 100f;
            }

            CollectiblesManager.Services.PowerUpDropRateAddition -= _dropRateBonus;
            CollectiblesManager.Services.MoneyBagWeightModifier -= _dropRateBonus;
        }

        public int CurrentSlashCount
        {
            get => _currentSlashCount;

            // Mathf.Repeat wraps the value into [0, N): with N 6, 6 becomes 0 and 7 becomes 1.
            private set => _currentSlashCount = (int) Mathf.Repeat(value, _bonusEffectAtSlashCount);
        }
    }
}
