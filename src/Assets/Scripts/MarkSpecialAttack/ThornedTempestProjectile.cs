/*
 * After InIt supplies radius, damage and duration, Start tweens the scale up to _radius on the
 * fixed update. Each enemy entering the trigger meanwhile takes the damage and, if it survives, a
 * knockback away from the centre. When the tween completes, the collider is disabled, the
 * manager's current attack is marked inactive and the object is destroyed.
 */
using System.Collections;
using DG.Tweening;
using CalveDex.Manager;
using UnityEngine;
using UnityEngine.Events;

public class ThornedTempestProjectile : MonoBehaviour
{
    [Header("Local Dependencies")]
    [SerializeField]
    private ParticleSystem _thornVFXSample;

    [Header("Asset Dependencies")]
    [SerializeField]
    private SFXClip _thornSFXClip;

    [Header("Events")]
    [SerializeField]
    private UnityEvent _onAttack;

    private SFXClipPlayer _sfxClipPlayer;
    private SpecialAttack _specialAttack;
    private float _radius;
    private float _damage;
    private float growthSpeed;
    private Transform _player;
    private CircleCollider2D collision2D;
    private Vector3 initialScale;
    private int _oldThornParticleCount;

    private void Awake()
    {
        collision2D = gameObject.GetComponent<CircleCollider2D>();
        _sfxClipPlayer = GetComponent<SFXClipPlayer>();
    }

    private void Update()
    {
        TryThornSfx();
    }

    /// <summary>
    /// Comparing with last frame's count plays one sound for each frame in which particles were
    /// added, not one for each particle.
    /// </summary>
    private void TryThornSfx()
    {
        int particlesCount = _thornVFXSample.particleCount;
        if (_oldThornParticleCount < particlesCount)
        {
            _sfxClipPlayer.PlayOneShot(_thornSFXClip);
        }

        _oldThornParticleCount = particlesCount;
    }

    private Ease _tweenEase = Ease.Linear;
    private IEnumerator Start()
    {
        yield return transform.DOScale(new Vector3(_radius, _radius, _radius), growthSpeed)
            .SetEase(_tweenEase).SetUpdate(UpdateType.Fixed)
            .OnComplete(DisableColliders);

        _onAttack?.Invoke();
    }

    public void InIt(SpecialAttack specialAttack, float m_Radius, float m_Damage, float m_GrowSpeed)
    {
        _specialAttack = specialAttack;
        _radius = m_Radius;
        _damage = m_Damage;
        growthSpeed = m_GrowSpeed;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.TryGetComponent(out Enemy enemyInProximity))
        {
            // Dodging enemies are skipped for this contact, and OnTriggerEnter2D does not fire for
            // them again unless they leave and re-enter.
            if (enemyInProximity.hasDodge)
                return;

            var enemyTransform = enemyInProximity.transform;

            var damageInfo = new DamageEnemyInfo(enemyInProximity, _damage, enemyTransform.position, enemyTransform.rotation, false, default, _specialAttack);
            enemyInProximity.TakeDamage(_damage, damageInfo);
            if (!enemyInProximity._isDead)
            {
                // This is the direction from the ring centre to the enemy centre, scaled to length
                // 96; for example, an enemy 3 units to the right gets (96, 0).
                Vector2 _dirKnockback = ((Vector2)(enemyInProximity.CenterPosition - transform.position)).normalized * 96;
                enemyInProximity.Knockback(in _dirKnockback, 1);
            }
        }
    }

    public void DisableColliders()
    {
        collision2D.enabled = false;
        // This clears IsActive on whichever attack the manager holds as current, not on the attack
        // passed to InIt.
        SpecialAttackManager.Services.currentSpecialAttack.IsActive = false;
        Destroy(gameObject);
    }
}
