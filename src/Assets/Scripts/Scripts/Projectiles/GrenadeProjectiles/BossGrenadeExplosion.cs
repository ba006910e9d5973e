/*
 * Damages each player damageable found among the colliders overlapping a circle around the
 * explosion. The damage takes the given enemy as its source. The gizmo draws that radius when the
 * object is selected.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Grenade's explosion (damages the player).
/// </summary>
[DisallowMultipleComponent]
public class BossGrenadeExplosion : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float _radius;

    public void Explode(Enemy enemy, float damage)
    {
        // Only colliders whose objects carry an IPlayerDamageable component remain after the
        // filter.
        var playerDamageables = Physics2D.OverlapCircleAll(transform.position, _radius)
                    .Select(other => other.GetComponent<IPlayerDamageable>())
                    .Where(pd => pd != null);
        
        foreach (var playerDamageable in playerDamageables)
        {
            playerDamageable.TakeDamage(enemy, damage, true);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, _radius);
    }
}
