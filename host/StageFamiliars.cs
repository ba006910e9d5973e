// The familiars of a run: their prefabs, and what the stage's FamiliarManager points at.
using CalveDex.Managers;

namespace Host
{
    public static class StageFamiliars
    {
        public static void Register()
        {
        }

        public static void Configure(FamiliarManager familiarManager)
        {
        }
    }
}
