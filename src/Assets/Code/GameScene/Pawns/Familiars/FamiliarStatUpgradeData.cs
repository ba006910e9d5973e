/*
 * Describes a familiar stat upgrade sold in the shop. Its level comes from the player's persistent
 * stats, keyed by its upgrade type, and a missing entry counts as level 0, meaning not bought. The
 * price starts at the base cost and is compounded once per owned level.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

namespace CalveDex.Pawns
{
	[CreateAssetMenu(fileName = "New Stat Upgrade Data", menuName = "Familiars/Stat Upgrades")]
	public class FamiliarStatUpgradeData : ScriptableObject, IShopItem
	{
		[field: Header("Asset Dependencies")]
		[field: SerializeField] public Sprite ShopIcon { get; private set; }

		[field: Header("Shop Settings")]
		[field: SerializeField] public FamiliarStatUpgradeType StatUpgradeType { get; private set; }
		[field: SerializeField] public bool IsShowInShop { get; private set; } = true;
		[field: SerializeField] public ShopPurchaseFeedbackManager.PURCHASE_EFFECT PurchaseEffect { get; private set; }
		[field: SerializeField] public string ShopName { get; private set; }
		[field: SerializeField] public string ShopDescription { get; private set; }
		[SerializeField] float _baseCost = 1000f;
		public int CurrentLevel =>
			GameplayManager.GetPlayerPersistenceStats().familiarStatUpgradeLevels.GetValueOrDefault(StatUpgradeType);
		public bool IsBought => CurrentLevel > 0;
		public int LevelLimit => 5;
		public int ShopPrice
		{
			get
			{
				var playerPersistentProgressionStats = GameplayManager.GetPlayerPersistenceStats();
				var result = _baseCost;
				var upgradeLevel =
					playerPersistentProgressionStats.familiarStatUpgradeLevels.GetValueOrDefault(StatUpgradeType, 0);
				for (var i = 0; i < upgradeLevel; i++)
				{
					// Each level multiplies by 1.5 and rounds up to the next hundred, so with a
					// base of 1000, levels 0 to 3 cost 1000, 1500, 2300 (2250 rounded up) and 3500
					// (3450 rounded up).
					result = Mathf.Ceil(result * 1.5f / 100f) * 100f;
				}

				return (int)result;
			}
		}

		[field: Header("In-game Settings")]
		[field: SerializeField] public float AddedStatUpgradeValuePerLevel { get; private set; } = 1f;
	}
}
