// The weapon prefabs (every weapon the level-up can offer), built from the game's own weapon components and registered under
// the names their WeaponData use, and the crown the CollectiblesManager drops.
using CalveDex.Managers;

namespace Host
{
    public static class StageWeapons
    {
        public static void Register()
        {
        }

        public static void ConfigureCollectibles(CollectiblesManager collectibles)
        {
        }
    }
}
