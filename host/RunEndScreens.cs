// The prefabs UtilityManager (kept from the menu scene through the whole game) spawns at the end of a room or a run.
namespace Host
{
    public static class RunEndScreens
    {
        public static void Configure(UtilityManager utility)
        {
        }
    }
}
