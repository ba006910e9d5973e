// The run's talents, special attacks, power-up bugs and statuses: their prefabs, and what the stage's managers point at.
using CalveDex.Managers;

namespace Host
{
    public static class StageSpecials
    {
        public static void Register()
        {
        }

        public static void ConfigureCollectibles(CollectiblesManager collectibles)
        {
        }

        public static void ConfigureTalents(TalentsManager talents)
        {
        }

        public static void ConfigurePowerUps(PowerUpsManager powerUps)
        {
        }
    }
}
