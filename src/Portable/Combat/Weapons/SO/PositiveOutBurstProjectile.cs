/*
 * Grows a circular trigger around its spawn point and damages each non-dodging enemy whose
 * collider it reaches. When growth ends, it disables the collider and marks the current special
 * attack inactive. InIt must supply the values before Start runs.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Manager;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class PositiveOutBurstProjectile : MonoBehaviour
{
    private SpecialAttack _specialAttack;
    private float _radius;
    private float _damage;
    private float growthSpeed;
    private Transform _player;
    private CircleCollider2D collision2D;

    [Header("Events")]
    [SerializeField] private UnityEvent _onAttack;

    private Ease _tweenEase = Ease.Linear;

    private Vector3 initialScale;

    private void Awake()
    {
        collision2D = gameObject.GetComponent<CircleCollider2D>();
    }

    private IEnumerator Start()
    {
        // Tweens the collider radius from its current value to _radius over growthSpeed seconds,
        // in fixed update steps, so growthSpeed is a duration and not a rate. The coroutine waits
        // for the tween, so _onAttack fires only after DisableColliders.
        yield return DOTween.To(() => collision2D.radius, r => collision2D.radius = r, _radius, growthSpeed).SetEase(_tweenEase).SetUpdate(UpdateType.Fixed).OnComplete(DisableColliders);
        _onAttack?.Invoke();
    }

    /// <summary>
    /// PositiveOutburst calls this in the same frame as Instantiate, before Start reads the values.
    /// </summary>
    public void InIt(SpecialAttack specialAttack, float m_Radius, float m_Damage, float m_GrowSpeed)
    {
        _specialAttack = specialAttack;
        _radius = m_Radius;
        _damage = m_Damage;
        growthSpeed = m_GrowSpeed;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The trigger fires when the growing edge first touches an enemy, so each enemy is hit
        // once as long as it stays inside.
        if (collision.TryGetComponent<Enemy>(out var enemy))
        {
            if (enemy.hasDodge == true)
            {
                return;
            }

            Transform enemyTransform = enemy.transform;
            DamageEnemyInfo damageEnemyInfo = new DamageEnemyInfo(enemy, _damage, enemyTransform.position, enemyTransform.rotation, false, null, _specialAttack);
            enemy.TakeDamage(_damage, damageEnemyInfo);    
        }
    }

    public void DisableColliders()
    {
        collision2D.enabled = false;
        // This is the only place the outburst attack is marked inactive, so the attack stays
        // active for the whole growth time.
        SpecialAttackManager.Services.currentSpecialAttack.IsActive = false;
    }
}
