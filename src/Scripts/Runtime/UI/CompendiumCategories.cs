/// <summary>
/// The categories the compendium sorts its entries into, in declared order.
/// </summary>
public enum CompendiumCategories
{
    Weapons,
    Talents,
    Powerups,
    Familiars,
    Enemies,
    Bosses,
    Victims,
    Characters,
    Stages,
    Nightmare,
    Coffin
}
