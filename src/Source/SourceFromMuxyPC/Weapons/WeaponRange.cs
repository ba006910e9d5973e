/// <summary>
/// Five reach categories a weapon can have, from melee up to the entire screen.
/// </summary>
public enum WeaponRange
{
    MELEE,
    SHORT,
    NORMAL,
    LONG,
    ENTIRE_SCREEN
}
