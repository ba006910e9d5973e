/*
 * Sweeps this object back and forth along its parent's local X while the parent follows the main
 * camera, then destroys the parent once Duration is reached. Time advances through LagCompensator,
 * which caps a slow frame's step using an estimate built from earlier frame times. This keeps a
 * long frame from jumping the sweep far ahead. Each Update moves the object for the current time,
 * advances the time, then checks for the end. The start and end events fire on enable and disable.
 */
using System;
using System.Collections;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class TraverseProjectile : Weapon
    {
        [Header("Lag Compensator")]
        [SerializeField] private float _targetTimeInitialMultiplier = 0.5f;
        [SerializeField, Header("Lag Compensator")] private float _targetTimeMultiplierAtFail = 0.7f;
        [Header("Lag Compensator")]
        [SerializeField]
        private float _targetInitialFrameTime = 0.03f;

        [Header("Events")]
        [SerializeField] private UnityEvent _onStart;
        [Header("Events")]
        [SerializeField] private UnityEvent _onEnd;

        private Action<TraverseProjectile> _onProjectileDestroyedCallback;

        private Transform _cameraTransform;

        private float _time;
        private bool _over;

        /// <summary>
        /// The two most recent recorded frame times, older first; zero means a slot has not been
        /// sampled yet.
        /// </summary>
        private (float, float) _lastsFrameDelta;

        /// <summary>
        /// Clamping keeps the sweep from going past its end position when _time overshoots
        /// Duration.
        /// </summary>
        private float ClampedTime => Mathf.Clamp(_time, 0, Duration);

        private const float X = 4.2f;

        private void Awake()
        {
            _cameraTransform = Camera.main.transform;
        }

        private void OnEnable()
        {
            _onStart?.Invoke();
        }

        private void OnDisable()
        {
            _onEnd?.Invoke();
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }
            
            PingPongAnimation();
            LagCompensator();
            CheckIfOver();

            // The parent follows the camera every frame, so the sweep stays fixed on screen.
            transform.parent.position = _cameraTransform.position;
        }

        private void LagCompensator()
        {
            var targetFrameTime = (_lastsFrameDelta.Item1 + _lastsFrameDelta.Item2) * _targetTimeInitialMultiplier;

            // With both samples set, a slow frame advances time by a fraction of the estimate
            // instead of its real delta. With the default multipliers, samples of 0.016 and 0.018
            // give a target of 0.017, so a 0.1 s frame adds 0.0119 s.
            @_time += Time.deltaTime > targetFrameTime && _lastsFrameDelta.Item1 != 0f && _lastsFrameDelta.Item2 != 0f ?
                targetFrameTime * _targetTimeMultiplierAtFail :
                Time.deltaTime;

            // A zero delta records no sample.
            if (Mathf.Approximately(Time.deltaTime, 0))
            {
                return;
            }
            
            // The first two sampled frames overwrite _time instead of adding to it. Each sample is
            // capped at _targetInitialFrameTime, 0.03 s by default.
            if (_lastsFrameDelta.Item1 == 0f)
            {
                @_time = _lastsFrameDelta.Item1 = (Time.deltaTime < _targetInitialFrameTime ? Time.deltaTime : _targetInitialFrameTime);

                return;
            }
            
            if (_lastsFrameDelta.Item2 == 0f)
            {
                @_time = _lastsFrameDelta.Item2 = (Time.deltaTime < _targetInitialFrameTime ? Time.deltaTime : _targetInitialFrameTime);

                return;
            }

            // Only frames faster than the estimate are recorded, shifting the pair along. Slower
            // frames leave the estimate unchanged, so a stutter cannot raise it.
            if (Time.deltaTime < targetFrameTime)
            {
                _lastsFrameDelta = (_lastsFrameDelta.Item2, Time.deltaTime);
            }
        }

        private void CheckIfOver()
        {
            // _over stops a second DelayDestroy from starting during the frame before the parent
            // is destroyed.
            if (_over)
            {
                return;
            }
            
            if (_time >= Duration)
            {
                _over = true;
                StartCoroutine(DelayDestroy());
            }
        }
        
        private IEnumerator DelayDestroy()
        {
            // Destruction happens one frame after the time reaches Duration.
            yield return null;
            
            Destroy(transform.parent.gameObject);
        }
        
        private void PingPongAnimation()
        {
            transform.localPosition = new Vector3(LerpPingPong(),
                transform.localPosition.y,
                transform.localPosition.z);
        }
        
        /// <summary>
        /// Maps time to X as 0 → -4.2, Duration/2 → +4.2, Duration → -4.2, moving linearly in
        /// between. With Duration 2, t = 0.5 gives PingPong 0.5, normalized 0.5, and X = 0.
        /// </summary>
        private float LerpPingPong()
        {
            const float OnePoint = X;

            var t = ClampedTime;

            var halfDuration = Duration / 2f;
            var pingPong     = Mathf.PingPong(t, halfDuration);
            var normalized   = Mathf.InverseLerp(0f, halfDuration, pingPong);

            return Mathf.Lerp(-OnePoint, OnePoint, normalized);
        }
        
        private void OnDestroy()
        {
            // Notifies whoever passed the callback to Initialize. The null-conditional call covers
            // the case where Initialize was never called.
            _onProjectileDestroyedCallback?.Invoke(this);
        }
        
        public void Initialize(
            Action<TraverseProjectile> onProjectileDestroyedCallback)
        {
            _onProjectileDestroyedCallback = onProjectileDestroyedCallback;
        }
    }
}
