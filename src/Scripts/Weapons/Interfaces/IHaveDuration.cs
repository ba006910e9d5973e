/*
 * Something whose duration can be set, paired with the weapon type that duration belongs to.
 */
namespace CalveDex.Weapons.Interfaces
{
    public interface IHaveDuration
    {
        WeaponType DurationType { get; }
        float Duration { set; }
    }
}
