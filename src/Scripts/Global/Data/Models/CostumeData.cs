/*
 * Holds a costume's animation, icons and shop settings, and implements the shop item interface on
 * top of them. Ownership is read from the player's saved costume state by CostumeID, with one
 * level at most. Unlock tracking requires all conditions to be fulfilled, keeps the flag once it
 * is true, and raises PermanentlyUnlocked on the first refresh that finds it unlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// A costume of a character or a familiar: its animations, icons and shop settings.
/// </summary>
[CreateAssetMenu(fileName = "New Costume", menuName = "Costume")]
public class CostumeData : ScriptableObject, IShopItemUnlockable
{
    [field: SerializeField] public CostumeID   CostumeID   { get; private set; }
    [field: SerializeField] public CostumeType CostumeType { get; private set; }

    [field: Header("Visuals")]
    [field: SerializeField] public RuntimeAnimatorController CostumeAnimation       { get; private set; }
    [field: SerializeField] public bool                      HasNoRunEastAnimation  { get; private set; }
    [field: SerializeField] public bool                      HasNoIdleEastAnimation { get; private set; }
    public Sprite inGameIcon;

    /// <summary>
    /// The costume a character or familiar wears when no other costume is chosen.
    /// </summary>
    public bool unlockedByDefault;

    /// <summary>
    /// Whether the costume is the one currently worn.
    /// </summary>
    public bool equipCostume;

    [field: Header("Shop Settings")]
    [field: SerializeField] public string ShopName        { get; private set; }
    [field: SerializeField, TextArea(2, 4)] public string ShopDescription { get; private set; }
    [field: SerializeField] public Sprite ShopIcon        { get; private set; }
    [field: SerializeField] public ShopPurchaseFeedbackManager.PURCHASE_EFFECT PurchaseEffect { get; private set; }
    [SerializeField] private float _shopPrice = 1000f;

    [Header("Unlock Condition")]
    [SerializeField] private List<ScriptableCondition> _unlockConditions;

    /// <summary>
    /// Default costumes are left out of the shop.
    /// </summary>
    public bool   IsShowInShop => !unlockedByDefault;
    public bool   IsBought     => GameplayManager.GetPlayerPersistenceStats().GetCharacterCostumeState(CostumeID);
    /// <summary>
    /// The float price is truncated, so 1499.9 gives 1499.
    /// </summary>
    public int    ShopPrice    => (int)_shopPrice;
    /// <summary>
    /// A costume has a single level: 1 once bought and 0 before.
    /// </summary>
    public int    CurrentLevel => IsBought ? 1 : 0;
    public int    LevelLimit   => 1;

    public bool   IsUnlockable               => _unlockConditions.Count > 0;
    /// <summary>
    /// Only the first condition is described, and an empty list gives an empty description.
    /// </summary>
    public string UnlockConditionDescription => _unlockConditions.Count == 0 ? string.Empty : _unlockConditions[0].GetDescription();
    IReadOnlyList<ScriptableCondition> IShopItemUnlockable.UnlockConditions => _unlockConditions;

    public event Action<CostumeData> PermanentlyUnlocked;

    private bool _isUnlocked;

    /// <summary>
    /// Reading this while locked re-checks the conditions and may raise PermanentlyUnlocked.
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            if (_isUnlocked)
            {
                return true;
            }

            RefreshIsUnlocked();
            return _isUnlocked;
        }
    }

    /// <summary>
    /// Both read the first condition, so they need a non-empty list; IsUnlockable tells whether the
    /// list has one.
    /// </summary>
    public int  CurrentProgressAsInteger             => _unlockConditions[0].GetProgressAsInteger();
    public int  RequirementAsInteger                 => _unlockConditions[0].GetRequirementAsInteger();
    public bool IsDisplayAsUnlockedEvenWhenNotBought => false;

    public void RefreshIsUnlocked()
    {
        if (_isUnlocked)
        {
            return;
        }

        _isUnlocked = EvaluateUnlockConditions();

        if (_isUnlocked)
        {
            PermanentlyUnlocked?.Invoke(this);
        }
    }

    /// <summary>
    /// Sets the flag without the event; no conditions at all counts as unlocked, since All is true
    /// on an empty list.
    /// </summary>
    public void Initialize()
    {
        _isUnlocked = EvaluateUnlockConditions();
    }

    private bool EvaluateUnlockConditions()
    {
        return _unlockConditions.All(condition => condition.IsFulfilled());
    }
}
