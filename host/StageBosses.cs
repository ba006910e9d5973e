// The boss prefabs of the stages, built from the game's own boss components and registered under their names, and the
// artifacts bosses drop.
using CalveDex.Managers;

namespace Host
{
    public static class StageBosses
    {
        public static void Register()
        {
        }

        public static void ConfigureCollectibles(CollectiblesManager collectibles)
        {
        }
    }
}
