/*
 * Lets a Weapon be handed to an implementer through a setter only.
 */
namespace CalveDex.Weapons
{
    public interface IHaveWeapon { Weapon Weapon { set; } }
}
