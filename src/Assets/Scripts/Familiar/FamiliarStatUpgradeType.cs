/*
 * Six familiar stat kinds that upgrades target, numbered from zero in order.
 */
namespace CalveDex.Pawns
{
    public enum FamiliarStatUpgradeType
    {
        MAXHP,
        ARMOR,
        ATTACKSPEED,
        CRITRATE,
        POWER,
        RADIUS
    }
}
