/*
 * Grants lifesteal for a power-up duration: while it is active, each player damage event heals the
 * player by a percentage of that damage, clamped between 1 and a cap. The coroutine subscribes
 * OnDamageDealt to OnPlayerDealtDamage on first activation and counts down an icon's radial fill.
 * When the fill is gone it unsubscribes and clears its state. With StatusPowerUpData the PowerUps
 * Effect is the percent and BonusEffect the cap; otherwise the 15 percent and 30 HP defaults
 * apply.
 */
using UnityEngine;
using System.Collections;
using CalveDex.Managers;

namespace CalveDex.FlowChart
{
    public class BloodsuckerStatus : Status
    {
        #region Stats

        private Coroutine _statusRoutine;
        private float _percent;
        private float _percentageIncrement;
        private StatusEffectIcon _icon;
        private PowerUps _powerUpData;
        /// <summary>
        /// Lifesteal percent used when no power-up data is attached.
        /// </summary>
        private float _lifestealModifier = 15f;
        /// <summary>
        /// Largest heal per hit, in HP, used when no power-up data is attached.
        /// </summary>
        private float _lifestealCap = 30f;

        #endregion

        #region Constructors

        public BloodsuckerStatus(StatusData data, MonoBehaviour owner)
        {
            _data = data;
            _owner = owner;

            StatusPowerUpData statusPowerUpData = data as StatusPowerUpData;
            if (statusPowerUpData != null)
            {
                _powerUpData = statusPowerUpData.PowerUpData;
            }
        }

        #endregion

        #region Status Methods

        public override void Start()
        {
            if (_statusRoutine != null)
            {
                _owner.StopCoroutine(_statusRoutine);
                if (_icon != null)
                {
                    Object.Destroy(_icon.gameObject);
                }
            }

            _statusRoutine = _owner.StartCoroutine(Co_BloodsuckerStatus());
        }

        public override void Refresh()
        {
            _percent = 1f;
        }

        IEnumerator Co_BloodsuckerStatus()
        {
            // Subscribing only while inactive keeps a single handler registered across restarts,
            // so one hit never heals twice.
            if (!_isActive)
            {
                GameplayManager.Services.OnPlayerDealtDamage += OnDamageDealt;
                _isActive = true;
            }

            _icon = GameplayUIManager.Services.CreateStatusEffectIcon();
            _icon.SetIcon(_data.Icon);

            _percent = 1f;
            // For example, a Duration of 8 plus an addition of 2 gives 1/10 per second, which is
            // about a ten second countdown.
            _percentageIncrement = 1f / (((_powerUpData != null ? _powerUpData.Duration : Duration) + GameplayManager.Services.PowerUpDurationAddition));

            while (_percent > 0)
            {
                _percent -= _percentageIncrement * Time.deltaTime;
                _icon.SetRadialFill(_percent);
                yield return null;
            }

            Object.Destroy(_icon.gameObject);
            GameplayManager.Services.OnPlayerDealtDamage -= OnDamageDealt;

            _statusRoutine = null;
            _isActive = false;
        }

        /// <summary>
        /// Worked example at 15 percent with a cap of 30: 40 damage gives 6 HP, 3 damage gives
        /// 0.45, which rounds to 0 and is clamped up to 1, and 500 damage gives 75, which is
        /// clamped down to 30.
        /// </summary>
        public void OnDamageDealt(float damageDealt)
        {
            float lifestealPercent = _powerUpData != null ? _powerUpData.Effect : _lifestealModifier;
            float cap = _powerUpData != null ? _powerUpData.BonusEffect : _lifestealCap;
            int healthToRecover = Mathf.RoundToInt(damageDealt * lifestealPercent * 0.01f);
            // The clamp guarantees at least 1 HP per hit. The float cap is applied through the int
            // cast, which truncates.
            healthToRecover = (int)Mathf.Clamp(healthToRecover, 1, cap);

            GameplayManager.Services.AddHp(healthToRecover);
        }
        #endregion
    }
}
