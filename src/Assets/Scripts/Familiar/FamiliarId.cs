/*
 * Six familiar identifiers, numbered from zero in the order listed.
 */
namespace CalveDex.Pawns
{
    public enum FamiliarId
    {
        Hellhound,
        MystiChameleon,
        Shadowcat,
        SpiritOwl,
        WitchyToad,
        RichardTheWereloboSpecialAttack
    }
}
