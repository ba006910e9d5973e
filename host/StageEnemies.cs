// The enemy prefabs of the stages' waves, built from the game's own enemy components and registered under their names.
namespace Host
{
    public static class StageEnemies
    {
        public static void Register()
        {
        }
    }
}
