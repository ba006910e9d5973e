/*
 * Damages each enemy that enters its trigger, attributing the hit to the BatFrenzy given to InIt,
 * and destroys itself one second after the first hit.
 */
using CalveDex.Manager;
using UnityEngine;

public class BatFrenzyExplosion : MonoBehaviour
{
    private BatFrenzy BatFrenzy;
    private float _damage;

    /// <summary>
    /// Must run before any trigger contact, because OnTriggerEnter2D reads both fields.
    /// </summary>
    public void InIt(BatFrenzy BatFrenzy, float m_Damage)
    {
        this.BatFrenzy = BatFrenzy;
        this._damage = m_Damage;
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.TryGetComponent<Enemy>(out var enemy))
        {
            Transform enemyTransform = enemy.transform;
            DamageEnemyInfo damageEnemyInfo = new DamageEnemyInfo(enemy, _damage, enemyTransform.position, enemyTransform.rotation, false, null, BatFrenzy);
            BatFrenzy.IsActive = true;
            enemy.TakeDamage(_damage, damageEnemyInfo);
            BatFrenzy.IsActive = false;
            // Destruction is delayed by one second, so enemies entering during that time are
            // damaged too.
            Destroy(gameObject, 1);
        }
    }
}
