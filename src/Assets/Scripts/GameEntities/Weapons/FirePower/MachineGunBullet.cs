/*
 * Moves a bullet 10 units per second along its local x axis. On touching an enemy that isn't
 * dodging, it rolls for a critical hit and deals three times the base damage, doubled on a crit.
 * It then spawns a short-lived impact effect and knocks the enemy away from the player.
 */
using CalveDex.Managers;
using UnityEngine;

public class MachineGunBullet : MonoBehaviour
{
    SpecialAttack specialAttack;
    float damage;
    float damageModifier;

    public GameObject impactVfx;

    float knockBackBonus;
    float critBonus;
    float knockBackForce;

    public void InIt(SpecialAttack specialAttack, float m_CritBonus, float m_Damage, float m_DamageModifier, float m_KnockbackForce)
    {
        this.specialAttack = specialAttack;
        damage = m_Damage;
        damageModifier = m_DamageModifier;
        critBonus = m_CritBonus;
        knockBackForce = m_KnockbackForce;
    }

    void Update()
    {
        Vector3 moveAmount = new Vector3(10 * Time.deltaTime, 0, 0);
        transform.Translate(moveAmount);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.TryGetComponent(out Enemy enemy))
        {
            if (enemy.hasDodge) return;

            // Example: a player critical rate of 10 and a critBonus of 50 give 15. This is
            // compared with a roll from 0 to 100, giving a 15 percent chance.
            float finalCritRate = GameplayManager.Services.PlayerCriticalRate * (1 + critBonus / 100);

            if (enemy.Data.IsBoss)
            {
                knockBackBonus = 2;
            }
            else
            {
                knockBackBonus = 1;
            }
            float finalKnockBackForce = knockBackForce * knockBackBonus;

            if (finalCritRate > Random.Range(0f, 100f))
            {
                // The modifier passed to InIt is replaced on every hit by 2 or 1.
                damageModifier = 2;
            }
            else
            {
                damageModifier = 1;
            }
            float tripledDamage = damage * 3;

            // Example: a damage of 4 becomes 12, or 24 on a crit.
            float finalDamage = tripledDamage * damageModifier;

            var enemyTransform = enemy.transform;
            var damageEnemyInfo = new DamageEnemyInfo(enemy, finalDamage, enemyTransform.position,
                                                                            enemyTransform.rotation, false, null, specialAttack, null);
            enemy.TakeDamage(finalDamage, damageEnemyInfo);
            var impactVFX = Instantiate(impactVfx, enemy.transform);
            // Knockback points from the player to the enemy's center and is scaled by the force,
            // which is doubled for bosses.
            Vector2 knockBackForceSize = ((Vector2)(enemy.CenterPosition - CharacterController.Services.transform.position)).normalized * finalKnockBackForce;
            enemy.Knockback(knockBackForceSize, 1);

            Destroy(impactVFX, 0.3f);
        }
    }
}
