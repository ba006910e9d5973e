/// <summary>
/// The result of a damage-over-time hit: whether it landed and how long before the same damageable can be hit again.
/// </summary>
public struct HitDamageableInfo
{
    /// <summary>
    /// A default value reads as a missed hit with zero cooldown.
    /// </summary>
    public bool IsHitSuccessful;
    public float CooldownDuration;
}
