using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// A permanent stat upgrade bought in the shop: each level adds <see cref="effectPerLevel"/> to a stat of the player.
/// </summary>
[CreateAssetMenu(fileName = "New Stat Upgrade", menuName = "Stat Upgrade")]
public class StatUpgradeData : ScriptableObject, IShopItem
{
    public StatType statType;
    public float    effectPerLevel;

    /// <summary>
    /// Shown in the shop once bought; "&lt;#&gt;" stands for the total effect of the levels bought.
    /// </summary>
    [TextArea(2, 4)] public string effectAdditionalDescription = string.Empty;

    [field: Header("Shop Settings")]
    [field: SerializeField] public Sprite ShopIcon     { get; private set; }
    [field: SerializeField] public bool   IsShowInShop { get; private set; } = true;
    [field: SerializeField] public ShopPurchaseFeedbackManager.PURCHASE_EFFECT PurchaseEffect { get; private set; }
    [field: SerializeField] public string ShopName     { get; private set; }
    [field: SerializeField, TextArea(2, 4)] public string ShopDescription { get; private set; }
    [SerializeField] private float _baseCost   = 1000f;
    [SerializeField] private int   _levelLimit = 5;

    public int  CurrentLevel => GameplayManager.GetPlayerPersistenceStats().statUpgradeLevels.TryGetValue(statType, out var level) ? level : 0;
    public bool IsBought     => CurrentLevel > 0;
    public int  LevelLimit   => _levelLimit;

    public int ShopPrice
    {
        get
        {
            var result = _baseCost;
            for (var i = 0; i < CurrentLevel; i++)
            {
                result = Mathf.Ceil(result * 1.5f / 100f) * 100f;
            }

            return (int)result;
        }
    }
}
