using UnityEngine;

/// <summary>
/// Anything on the player's side that enemy hits push back.
/// </summary>
public interface IPlayerKnockbackReceiver
{
    /// <summary>The point a knockback's direction is measured to.</summary>
    Vector2 KnockbackOriginPosition { get; }

    void ReceiveKnockback(Vector2 force);
}
