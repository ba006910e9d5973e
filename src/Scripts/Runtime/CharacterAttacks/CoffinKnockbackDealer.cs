/*
 * On spawn, pushes each enemy within the detection radius straight away from this object's
 * position, using a fixed force and duration, and does so only once. Distinct stops an enemy with
 * several colliders in range from being knocked back more than once.
 */
using System.Linq;
using UnityEngine;

[DisallowMultipleComponent]
public class CoffinKnockbackDealer : MonoBehaviour
{
    #region Settings

    [Header("Settings")]
    [SerializeField]
    private float _knockbackDetectionRadius = 2.56f;

    [SerializeField]
    private float _knockbackForce = 64f * 2;

    [SerializeField]
    private float _knockbackDuration = 1f;

    #endregion

    private void Start()
    {
        Vector2 spawnPos = transform.position;
        var hitColliders = Physics2D.OverlapCircleAll(spawnPos, _knockbackDetectionRadius);
        foreach (var enemy in hitColliders.Select(c => c.GetComponent<Enemy>()).Where(e => e != null).Distinct())
        {
            // Determine the direction to knock back the enemy
            Vector2 knockbackDirection = (Vector2)enemy.CenterPosition - spawnPos;
            // An enemy centered exactly on the spawn point gets a zero direction, because
            // normalizing a zero vector yields zero, so it receives no push.
            Vector2 normalizedKnockbackDirection = knockbackDirection.normalized;

            // Calculate the knockback vector
            Vector2 knockbackVector = normalizedKnockbackDirection * _knockbackForce;

            enemy.Knockback(knockbackVector, _knockbackDuration);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, _knockbackDetectionRadius);
    }
}
