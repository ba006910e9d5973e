using System;

/// <summary>
/// Listeners get the running count on each change, so they keep no tally of their own.
/// </summary>
public interface IHaveDamageablesDamagedCount
{
    /// <summary> Invoked with the new count when one more damageable has been damaged </summary>
    event Action<int> DamageablesDamagedCountChanged;
}
