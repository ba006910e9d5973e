/*
 * A ScriptableObject describing the coffin shop item: its prefab references, price, heal fraction,
 * icon and unlock conditions. Its shop state comes from the persisted coffinsTotal count, not from
 * a flag on the asset, so it behaves as a stackable item with a level limit of 99. Unlock state
 * uses a cached flag: Initialize seeds it, and IsUnlocked and RefreshIsUnlocked re-evaluate the
 * conditions until they pass, raising PermanentlyUnlocked when a refresh first finds them
 * fulfilled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalveDex.Managers
{
    [CreateAssetMenu(fileName = "New Coffin Data", menuName = "Coffin")]
    public class CoffinData : ScriptableObject, IShopItemUnlockable
    {
        [field: SerializeField] public CoffinKnockbackDealer CoffinKnockbackDealerPrefab { get; private set; }
        [field: SerializeField] public ShopPurchaseFeedbackManager.PURCHASE_EFFECT       PurchaseEffect            { get; private set; }

        public float      shopPrice            = 1500f;
        public GameObject coffinAnimation;
        public string     inGameName           = string.Empty;
        public string     inGameDescription    = string.Empty;
        public float      hpPercentageToRecover = 0.5f;
        public Sprite coffinIcon;
        
        public bool   IsShowInShop        => IsUnlockable;
        /// <summary>
        /// Counts as bought once at least one coffin is owned, and CurrentLevel reports the owned
        /// count.
        /// </summary>
        public bool   IsBought            => GameplayManager.GetPlayerPersistenceStats().coffinsTotal > 0;
        public string ShopName            => inGameName;
        public string ShopDescription     => inGameDescription;
        /// <summary>
        /// The float price is cast toward zero, so 1500.7 becomes 1500.
        /// </summary>
        public int    ShopPrice           => (int)shopPrice;
        public Sprite ShopIcon            => coffinIcon;
        public int    CurrentLevel        => GameplayManager.GetPlayerPersistenceStats().coffinsTotal;
        public int    LevelLimit          => 99;
        public bool   IsUnlockable        => _unlockConditions.Count > 0;
        /// <summary>
        /// Only the first condition's description is shown; empty when there are no conditions.
        /// </summary>
        public string UnlockConditionDescription => _unlockConditions.Count == 0 ? string.Empty : _unlockConditions[0].GetDescription();

        [SerializeField] private List<ScriptableCondition> _unlockConditions;
        IReadOnlyList<ScriptableCondition> IShopItemUnlockable.UnlockConditions => _unlockConditions;

        public event Action<CoffinData> PermanentlyUnlocked;

        private bool _isUnlocked;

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
        /// With no conditions the indexer throws, so check IsUnlockable first.
        /// </summary>
        public int CurrentProgressAsInteger => _unlockConditions[0].GetProgressAsInteger();
        public int RequirementAsInteger     => _unlockConditions[0].GetRequirementAsInteger();
        public bool IsDisplayAsUnlockedEvenWhenNotBought => true;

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

        public void Initialize()
        {
            // Seeds the flag without raising PermanentlyUnlocked.
            _isUnlocked = EvaluateUnlockConditions();
        }

        private bool EvaluateUnlockConditions()
        {
            // An empty condition list evaluates as fulfilled.
            return _unlockConditions.All(condition => condition.IsFulfilled());
        }

        /// <summary>
        /// Does not update _isUnlocked; the next refresh or IsUnlocked read picks up the change.
        /// </summary>
        public void ForceUnlocked()
        {
            foreach (ScriptableCondition condition in _unlockConditions)
            {
                condition.Debug_SetProgressToFulfilled();
            }
        }
    }
}
