/*
 * A one-shot fork strike that turns to face its target and tweens a little past it. Only when the
 * tween ends does it damage every damageable registered on it through the IDamageableHandler
 * methods. It then fades its meshes, stops its particles and destroys itself. Damage goes through
 * the PlayerWeapon on the same GameObject, which Initialize looks up, so Initialize must run
 * before Start reaches the damage loop.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class TridentProjectile : Weapon, IDamageableHandler
    {
        [Header("Settings")]
        [SerializeField]
        [Tooltip("How far should it overshoot the target enemy")]
        private float _overshootDistance = 0.5f;
        
        [Tooltip("Delay in seconds until it destroys itself after tweening")]
        [SerializeField]
        private float _delayUntilDestroySelf = 0.2f;
        
        [Tooltip("Duration of fading out when destroying self")]
        [SerializeField]
        private float _destroyFadeOutDuration = 0.5f;

        [Header("Local Dependencies")]
        [SerializeField]
        private Transform _tipTransform;

        [SerializeField]
        private Transform _visualsTransform;

        [SerializeField]
        private Ease _ease;

        public Vector3 TipPosition => _tipTransform.position;

        private bool _isFacingLeft;
        private Vector3 _startPosition;
        private Vector3 _targetPosition;

        private Vector3 _directionToTarget;

        private readonly List<IDamageable> _damageables = new List<IDamageable>();
        private PlayerWeapon _playerWeapon;

        private int _pierce;
        
        private static readonly int SHADER_ALPHA = Shader.PropertyToID("_Alpha");
        
        public void Initialize(Transform weapon, Vector3 targetPosition)
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
            
            _startPosition = weapon.transform.position;
            _targetPosition = targetPosition;

            _directionToTarget = (_targetPosition - _startPosition).normalized;

            transform.position = _startPosition;
            // Rotates about Z so the local X axis points at the target; for example, direction
            // (0,1) gives atan2 of 90 degrees.
            transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(_directionToTarget.y, _directionToTarget.x) * Mathf.Rad2Deg);

            _pierce = Pierce;
        }

        /// <summary>
        /// Start runs as a coroutine, so nothing is damaged until the tween completes, and entries
        /// removed before then are never hit.
        /// </summary>
        public IEnumerator Start()
        {
            yield return AnimationCoroutine();

            // Do damage to all enemies hit, then destroy self
            for (var i = 0; i < _damageables.Count; i++)
            {
                var damageable = _damageables[i];
                _playerWeapon.HitDamageable(damageable);
            }

            // The epsilon check skips the wait entirely when the delay is zero.
            if (_delayUntilDestroySelf > float.Epsilon)
                yield return new WaitForSeconds(_delayUntilDestroySelf);

            yield return this.DestroySelf();
        }

        private IEnumerator AnimationCoroutine()
        {
            var overshootOffset = _directionToTarget * _overshootDistance;
            var destination = _targetPosition + overshootOffset;
            // Duration is measured without the overshoot: distance 4 at speed 8 gives 0.5 s, while
            // the tween covers 4.5 units with the default 0.5 overshoot.
            var duration = Vector2.Distance(_startPosition, _targetPosition) / ProjectileSpeed;
            yield return transform.DOMove(destination, duration).SetEase(_ease).WaitForCompletion();
        }

        private IEnumerator DestroySelf()
        {
            // Fade out alpha of all mesh renderers
            var meshRenderers = _visualsTransform.GetComponentsInChildren<MeshRenderer>();
            for (var i = 0; i < meshRenderers.Length; i++)
            {
                var mr = meshRenderers[i];
                // mr is declared inside the loop, so each getter and setter captures its own
                // renderer. Reading .material gives each renderer its own material instance, which
                // is what the tween fades.
                DOTween.To(() => mr.material.GetFloat(SHADER_ALPHA),
                        (a) => mr.material.SetFloat(SHADER_ALPHA, a),
                        0,
                        _destroyFadeOutDuration);
            }

            var particleSystems = _visualsTransform.GetComponentsInChildren<ParticleSystem>();
            foreach (var ps in particleSystems)
                if (ps.isPlaying)
                    ps.Stop();

            // Waits exactly the fade duration, so the object is destroyed as the alpha tweens
            // reach zero.
            yield return new WaitForSeconds(_destroyFadeOutDuration);
            Destroy(gameObject);
        }

        public void AddDamageable(IDamageable enemy)
        {
            _damageables.Add(enemy);
        }

        public void RemoveDamageable(IDamageable enemy)
        {
            _damageables.Remove(enemy);
        }

        public void ClearAll()
        {
            _damageables.Clear();
        }
    }
}
