/*
 * Adds Power and Radius bonuses to the power-up stat modifier for a power-up duration, showing an
 * icon whose radial fill counts down, then removes the same amounts. With StatusPowerUpData the
 * PowerUps Effect value is used for both stats, otherwise 15 each. Duration is the power-up's
 * value or the base Duration, plus PowerUpDurationAddition. Start stops a running routine and
 * destroys its icon first. Because the bonus is added only while inactive, a restart keeps one
 * bonus applied and starts a fresh countdown.
 */
using UnityEngine;
using System.Collections;
using CalveDex.Managers;

namespace CalveDex.FlowChart
{
    public class EggheadStatus : Status
    {
        #region Stats

        private Coroutine _statusRoutine;
        private float _percent;
        private float _percentageIncrement;
        private StatusEffectIcon _icon;
        private PowerUps _powerUpData;
        /// <summary>
        /// Default amount added to Power when no power-up data is attached.
        /// </summary>
        private float _attackModifier = 15f;
        /// <summary>
        /// Default amount added to Radius when no power-up data is attached.
        /// </summary>
        private float _radiusModifier = 15f;

        #endregion

        #region Constructors

        public EggheadStatus(StatusData data, MonoBehaviour owner)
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

            _statusRoutine = _owner.StartCoroutine(Co_EggheadStatus());
        }

        public override void Refresh()
        {
            _percent = 1f;
        }

        IEnumerator Co_EggheadStatus()
        {
            CharacterData statModifierData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierPowerUp);
            bool usePowerUpStatus = _powerUpData != null;
            float attackModifier = usePowerUpStatus ? _powerUpData.Effect : _attackModifier;
            // The same Effect value feeds both stats when power-up data is present, so they cannot
            // differ in that case.
            float radiusModifier = usePowerUpStatus ? _powerUpData.Effect : _radiusModifier;

            // A restart finds _isActive still true and skips this step, so the single subtraction
            // at the end balances the single addition.
            if (!_isActive)
            {
                statModifierData.Power += attackModifier;
                statModifierData.Radius += radiusModifier;
                _isActive = true;
            }

            _icon = GameplayUIManager.Services.CreateStatusEffectIcon();
            _icon.SetIcon(_data.Icon);

            _percent = 1f;
            // For example, a Duration of 10 plus an addition of 5 gives 1/15 per second, about
            // fifteen seconds.
            _percentageIncrement = 1f / ((_powerUpData != null ? _powerUpData.Duration : Duration) + GameplayManager.Services.PowerUpDurationAddition);

            while (_percent > 0)
            {
                _percent -= _percentageIncrement * Time.deltaTime;
                _icon.SetRadialFill(_percent);
                yield return null;
            }

            Object.Destroy(_icon.gameObject);
            // Subtracts the locals captured at the start of the run, so the removal matches what
            // was added.
            statModifierData.Power -= attackModifier;
            statModifierData.Radius -= radiusModifier;

            _statusRoutine = null;
            _isActive = false;
        }

        #endregion Status Methods
    }
}
