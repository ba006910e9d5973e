using System.Collections.Generic;

/// <summary>
/// A shop item that has to be unlocked (by its unlock conditions) before it can be bought.
/// </summary>
public interface IShopItemUnlockable : IShopItem
{
    /// <summary>
    /// IsUnlockable and IsUnlocked are separate flags.
    /// </summary>
    bool   IsUnlockable               { get; }
    bool   IsUnlocked                 { get; }
    string UnlockConditionDescription { get; }
    IReadOnlyList<ScriptableCondition> UnlockConditions { get; }
    /// <summary>
    /// Progress and requirement as integers, e.g. 3 done of a required 10.
    /// </summary>
    int    CurrentProgressAsInteger   { get; }
    int    RequirementAsInteger       { get; }

    /// <summary>
    /// When unlocked, the shop shows the item as available even before it is bought.
    /// </summary>
    bool IsDisplayAsUnlockedEvenWhenNotBought { get; }
}
