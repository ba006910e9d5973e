// What a run holds for the shop, rare bugs, achievements and the compendium: the rare skeleton, the unlock items.
namespace Host
{
    public static class StageProgress
    {
        public static void Register()
        {
        }
    }
}
