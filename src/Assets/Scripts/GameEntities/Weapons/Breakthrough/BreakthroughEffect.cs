/*
 * Applies Breakthrough's timed buff and contact damage. InIt stores the values and marks the
 * owning special attack active. Start begins a coroutine that grants invincibility and bonus speed
 * for the duration, then undoes both and destroys the object. Any enemy touched in the meantime
 * takes damage, and destroying the object clears the attack's active flag again.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Manager;
using CalveDex.Managers;
using UnityEngine;

public class BreakthroughEffect : MonoBehaviour
{
    SpecialAttack _specialAttack;
    float _duration;
    float _bonusMovementSpeed;
    float _damage;
    float _damageModifier;
    Transform _tobeFollow;
    void Start()
    {
        _tobeFollow = CharacterController.Services.transform;

        StartCoroutine(Co_BreakthroughEffect());
        gameObject.transform.position = _tobeFollow.position;
    }

    public void InIt(SpecialAttack m_SpecialAttack, float m_Duration,
                     float m_BonusMovementSpeed, float m_Damage, float m_DamageModifier)
    {
        _specialAttack = m_SpecialAttack;
        _duration = m_Duration;
        _bonusMovementSpeed = m_BonusMovementSpeed;
        _damage = m_Damage;
        _damageModifier = m_DamageModifier;
        _specialAttack.IsActive = true;
    }

    private void OnDestroy()
    {
        // When the special-attack manager service is null, the flag is left as it is.
        if (SpecialAttackManager.Services == null)
        {
            return;
        }
        _specialAttack.IsActive = false;
    }

    public IEnumerator Co_BreakthroughEffect()
    {
        // The counter and speed changes are reversed by the matching calls after the wait, so the
        // net change is zero once the wait completes.
        GameplayManager.Services.IncrementInvincibilityCounter();
        CharacterController.Services.Speed += _bonusMovementSpeed;

        yield return new WaitForSeconds(_duration);
        GameplayManager.Services.DecrementInvincibilityCounter();
        CharacterController.Services.Speed -= _bonusMovementSpeed;

        Destroy(gameObject);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.TryGetComponent(out Enemy enemy))
        {
            if (enemy.hasDodge) return;
            // Example: _damage 20 and _damageModifier 1.5 give 30, which TakeDamage receives,
            // while the info record carries the unscaled 20.
            float finalDamage = _damage * _damageModifier;
            var enemyTransform = collision.transform;
            var damageEnemyInfo = new DamageEnemyInfo(enemy, _damage, enemyTransform.position,
                                                                   enemyTransform.rotation, false, null, _specialAttack, null);
            enemy.TakeDamage(finalDamage, damageEnemyInfo);
            Debug.Log("Touch Enemies");
        }
    }
}
