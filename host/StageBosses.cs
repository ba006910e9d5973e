// The boss prefabs of the stages, built from the game's own boss components and registered under their names.
namespace Host
{
    public static class StageBosses
    {
        public static void Register()
        {
        }
    }
}
