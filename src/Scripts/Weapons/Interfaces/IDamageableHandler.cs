/*
 * Contract for keeping IDamageable objects: add one, remove one, or clear all.
 */
namespace CalveDex.Weapons
{
    public interface IDamageableHandler
    {
        void AddDamageable(IDamageable enemy);
        void RemoveDamageable(IDamageable enemy);
        void ClearAll();
    }
}
