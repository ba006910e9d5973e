using UnityEngine;
using System.Collections;
using CalveDex.Managers;

namespace CalveDex.FlowChart
{
    public class BlackButterflyStatus : Status
    {
        #region Stats

        private Coroutine _statusRoutine;
        private float _percent;
        private float _percentageIncrement;
        /// <summary>
        /// Created by each run of the coroutine, and destroyed either when the run ends or when
        /// Start replaces that run.
        /// </summary>
        private StatusEffectIcon _icon;
        /// <summary>
        /// Stays null when the StatusData is not a StatusPowerUpData, which makes the duration fall
        /// back to the base Duration.
        /// </summary>
        private PowerUps _powerUpData;

        #endregion

        #region Constructors

        public BlackButterflyStatus(StatusData data, MonoBehaviour owner)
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

            _statusRoutine = _owner.StartCoroutine(Co_BlackButterflyStatus());
        }

        /// <summary>
        /// Grants the fill again and sets _percent back to 1, so the running countdown starts over
        /// without creating a new icon.
        /// </summary>
        public override void Refresh()
        {
            GameplayManager.Services.AddSpecialAttackFill(100f);
            GameplayManager.Services.ToggleSpecialAttackDecay(false);
            _percent = 1f;
        }

        IEnumerator Co_BlackButterflyStatus()
        {
            // The grant happens only on first activation, so a restart during an active run does
            // not grant a second 100.
            if (!_isActive)
            {
                GameplayManager.Services.AddSpecialAttackFill(100f);
                GameplayManager.Services.ToggleSpecialAttackDecay(false);
                _isActive = true;
            }

            _icon = GameplayUIManager.Services.CreateStatusEffectIcon();
            _icon.SetIcon(_data.Icon);

            _percent = 1f;
            // For example, a Duration of 10 and a PowerUpDurationAddition of 2 give an increment
            // of 1/12, so the icon empties in about 12 seconds.
            _percentageIncrement = 1f / (((_powerUpData != null ? _powerUpData.Duration : Duration) + GameplayManager.Services.PowerUpDurationAddition));

            while (_percent > 0)
            {
                _percent -= _percentageIncrement * Time.deltaTime;
                _icon.SetRadialFill(_percent);
                yield return null;
            }

            Object.Destroy(_icon.gameObject);
            GameplayManager.Services.ToggleSpecialAttackDecay(true);

            _statusRoutine = null;
            _isActive = false;
        }

        #endregion
    }
}
