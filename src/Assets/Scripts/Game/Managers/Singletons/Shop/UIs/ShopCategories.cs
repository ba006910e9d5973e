/// <summary>
/// The ten categories that group the shop's items, with Other last.
/// </summary>
public enum ShopCategories
{
    StatUpgrades,
    Coffin,
    Characters,
    Costumes,
    Weapons,
    Stages,
    Talents,
    FamiliarStatUpgrades,
    RareBugs,
    Other
}
