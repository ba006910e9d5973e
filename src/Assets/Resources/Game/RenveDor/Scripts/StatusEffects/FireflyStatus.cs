/*
 * Shows a firefly effect object for a power-up duration. The object is activated and its child
 * particle systems are retimed to match, while an icon's radial fill counts down; when the fill
 * runs out the object is hidden. Start retimes and replays every child ParticleSystem, then
 * replaces any running routine and its icon. Refresh reactivates the object, replays the particles
 * and resets the countdown without changing their durations. Duration is the power-up's value when
 * the data is StatusPowerUpData, otherwise the base Duration, plus PowerUpDurationAddition.
 */
using UnityEngine;
using System.Collections;
using CalveDex.Managers;

namespace CalveDex.FlowChart
{
    public class FireflyStatus : Status
    {
        #region Stats

        private Coroutine _statusRoutine;
        /// <summary>
        /// Supplied by the constructor; only the activation step checks it for null, while Start,
        /// Refresh and the end of the routine use it directly.
        /// </summary>
        private GameObject _fireflyObject;
        private float _percent;
        private float _percentageIncrement;
        private StatusEffectIcon _icon;
        private PowerUps _powerUpData;

        #endregion

        #region Constructors

        public FireflyStatus(StatusData data, MonoBehaviour owner, GameObject fireflyObject)
        {
            _data = data;
            _owner = owner;
            _fireflyObject = fireflyObject;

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
            foreach (var fireflyEffect in _fireflyObject.GetComponentsInChildren<ParticleSystem>())
            {
                // Unity only allows main.duration to be changed on a system that is not playing,
                // so each system is stopped first and then played again.
                fireflyEffect.Stop();

                // The main module is a struct that writes through to the particle system, so
                // setting the copy's duration affects the system itself.
                var mainModule = fireflyEffect.main;
                // The duration is multiplied by simulationSpeed so playback lasts the status time
                // in real seconds. For example, at simulationSpeed 2 a 10 second status sets a
                // duration of 20, which plays out in 10 seconds.
                mainModule.duration = mainModule.simulationSpeed * ((_powerUpData != null ? _powerUpData.Duration : Duration) + GameplayManager.Services.PowerUpDurationAddition);

                fireflyEffect.Play();
            } 

            if (_statusRoutine != null)
            {
                _owner.StopCoroutine(_statusRoutine);
                if (_icon != null)
                {
                    Object.Destroy(_icon.gameObject);
                }
            }

            _statusRoutine = _owner.StartCoroutine(Co_FireflyStatus());
        }

        public override void Refresh()
        {
            _percent = 1f;
            _fireflyObject.SetActive(true);
            foreach (var fireflyEffect in _fireflyObject.GetComponentsInChildren<ParticleSystem>())
            {
                fireflyEffect.Play();
            }
        }

        IEnumerator Co_FireflyStatus()
        {
            // Activation runs only once per active period, and a restart keeps the object shown.
            if (!_isActive)
            {
                if (_fireflyObject != null)
                {
                    _fireflyObject.SetActive(true);
                }

                _isActive = true;
            }

            _icon = GameplayUIManager.Services.CreateStatusEffectIcon();
            _icon.SetIcon(_data.Icon);

            _percent = 1f;
            _percentageIncrement = 1f / (((_powerUpData != null ? _powerUpData.Duration : Duration) + GameplayManager.Services.PowerUpDurationAddition));

            while (_percent > 0)
            {
                _percent -= _percentageIncrement * Time.deltaTime;
                _icon.SetRadialFill(_percent);
                yield return null;
            }

            Object.Destroy(_icon.gameObject);
            // Hides the whole object, which cuts off any particles still alive.
            _fireflyObject.SetActive(false);

            _statusRoutine = null;
            _isActive = false;
        }

        #endregion Status Methods
    }
}
