using UnityEngine;

/// <summary>
/// Anything on the player's side that enemies can hurt: the player character and its familiars.
/// </summary>
public interface IPlayerDamageable
{
    Vector2 CenterPosition { get; }

    /// <returns>The damage actually taken.</returns>
    float TakeDamage(Enemy enemy, float value, bool activateIFrames = true, bool ignoreArmor = false, DamageType damageType = DamageType.Contact);
}
