// The familiars of a run: what the stage's FamiliarManager points at.
using CalveDex.Managers;

namespace Host
{
    public static class StageFamiliars
    {
        public static void Configure(FamiliarManager familiarManager)
        {
        }
    }
}
