/*
 * Flies a projectile from the fork weapon to just past its target enemy, damages what it has
 * collected there, then fades out and destroys itself. ForkWeapon calls Initialize right after
 * instantiating it and activates it later, so Start runs the whole sequence once the object is
 * active. The damageable list is filled from outside through the IDamageableHandler methods. It is
 * read once, after the movement tween finishes, to apply the pierce-limited hits before the
 * primary target is hit.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class ForkProjectile : Weapon, IDamageableHandler
    {
        [Header("Settings")]
        [Tooltip("How far should it overshoot the target enemy")]
        [SerializeField] private float _overshootDistance = 0.5f;
        [Tooltip("Duration in seconds until it reaches the target position")]
        [SerializeField] private float _tweenDuration = 0.2f;
        [Tooltip("Easing function of the tween")]
        [SerializeField] private Ease _tweenEase = Ease.OutQuad;
        [Tooltip("Delay in seconds until it destroys itself after tweening")]
        [SerializeField] private float _delayUntilDestroySelf = 0.2f;
        [Tooltip("Duration of fading out when destroying self")]
        [SerializeField] private float _destroyFadeOutDuration = 0.5f;

        [Header("Local Dependencies")]
        [SerializeField] private Transform _tipTransform;
        [SerializeField] private Transform _visualsTransform;

        private ForkWeapon _forkWeapon;
        private Enemy _targetEnemy;
        private PlayerWeapon _playerWeapon;
        private bool _isFacingLeft;
        /// <summary>
        /// Copied from Pierce in Initialize; it caps how many secondary non-destructible targets
        /// are hit, as traced in Start.
        /// </summary>
        private int _pierce;

        /// <summary>
        /// Targets reported through AddDamageable and RemoveDamageable; it may contain the primary
        /// target, which Start skips.
        /// </summary>
        private readonly List<IDamageable> _damageables = new ();
        private static readonly int SHADER_ALPHA = Shader.PropertyToID("_Alpha");

        public Vector3 TipPosition => _tipTransform.position;

        private void Awake()
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
        }

        /// <summary>
        /// Places the projectile at the weapon and turns its local x axis toward the enemy centre;
        /// it must run before Start, which reads both stored references.
        /// </summary>
        public void Initialize(ForkWeapon forkWeapon, Enemy targetEnemy)
        {
            _forkWeapon = forkWeapon;
            _targetEnemy = targetEnemy;

            Vector3 startPos = _forkWeapon.transform.position;
            Vector3 dir = (_targetEnemy.CenterPosition - startPos).normalized;

            transform.position = startPos;
            transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
            _pierce = Pierce;
        }

        public IEnumerator Start()
        {
            // Transition to target position
            yield return AnimationCoroutine();

            // Slam damage on nearby enemies
            int pierceAmount = 0;
            // With _pierce 3, at most two non-destructible extra targets are hit (pierceAmount 0
            // and 1 pass, 2 is skipped), making three with the primary target; destructible
            // objects never count toward the limit and are always hit.
            for (int i = 0; i < _damageables.Count; i++)
            {
                IDamageable damageable = _damageables[i];
                DestructibleObject destructibleObject = damageable as DestructibleObject;

                // The primary target is hit separately below, so skipping it here keeps it from
                // being hit twice.
                if (damageable == _targetEnemy) continue;

                if (destructibleObject == null)
                {
                    if (pierceAmount >= _pierce - 1)
                    {
                        continue;
                    }

                    pierceAmount += 1;
                }

                _playerWeapon.HitDamageable(damageable);
            }

            // Damage primary target
            _playerWeapon.HitDamageable(_targetEnemy);

            // A zero delay skips the wait, so fading starts without an extra pause.
            if (_delayUntilDestroySelf > float.Epsilon)
                yield return new WaitForSeconds(_delayUntilDestroySelf);

            yield return DestroySelf();
        }

        private IEnumerator AnimationCoroutine()
        {
            Vector3 startPos = _forkWeapon.transform.position;
            Vector3 targetPos = _targetEnemy.CenterPosition;
            // Positions are read again here, when Start runs, so the end point follows where the
            // enemy is after the spawn delay; from (0,0) to (3,4) with overshoot 0.5 the end point
            // is (3.3,4.4).
            Vector3 overshootDir = (targetPos - startPos).normalized * _overshootDistance;
            Vector3 overshotTarget = targetPos + overshootDir;

            // Move to target position
            yield return transform.DOMove(overshotTarget, _tweenDuration).SetEase(_tweenEase).WaitForCompletion();
        }

        private IEnumerator DestroySelf()
        {
            // Fade children out
            MeshRenderer[] renderers = _visualsTransform.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                MeshRenderer mr = renderers[i];
                // Reading material gives each renderer its own instance, so the alpha fade touches
                // only this projectile's copies.
                DOTween.To(()=> mr.material.GetFloat(SHADER_ALPHA), (a) => mr.material.SetFloat(SHADER_ALPHA, a), 0f, _destroyFadeOutDuration);
            }

            ParticleSystem[] pss = _visualsTransform.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in pss)
            {
                if (ps.isPlaying)
                {
                    ps.Stop();
                }
            }

            // Wait for the duration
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
