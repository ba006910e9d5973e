using UnityEngine;

/// <summary>
/// An item that can be listed and bought in the shop.
/// </summary>
public interface IShopItem
{
    /// <summary>
    /// Only getters, so each implementer decides how buying changes these values.
    /// </summary>
    bool   IsShowInShop { get; }
    bool   IsBought     { get; }
    string ShopName     { get; }
    string ShopDescription { get; }
    int    ShopPrice    { get; }
    Sprite ShopIcon     { get; }
    int    CurrentLevel { get; }
    int    LevelLimit   { get; }
    ShopPurchaseFeedbackManager.PURCHASE_EFFECT PurchaseEffect { get; }
}
