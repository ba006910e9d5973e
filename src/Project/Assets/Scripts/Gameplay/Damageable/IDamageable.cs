using UnityEngine;

/// <summary>
/// Something the player's weapons can damage: enemies and destructible objects.
/// </summary>
public interface IDamageable
{
    float HP { get; }
    Vector3 CenterPosition { get; }

    /// <returns> The damage dealt </returns>
    float TakeDamage(float value, DamageEnemyInfo damageInfo = null);

    Vector2 GetClosestPoint(in Vector2 worldPosition);
}
