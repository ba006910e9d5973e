// The stage scenes (one per LevelData, named as its scene reference names it): what a stage's .unity file holds.
using UnityEngine;

namespace Host
{
    public static class StageScene
    {
        /// <summary>The stage scenes of the build, after the menu scene, by the scene names the stages' LevelData point at.</summary>
        public static readonly string[] Names = { "Level1", "Level2", "Level3", "Level4", "Level5", "Level6", "Level7", "Level8", "Endless", "Debug" };

        public static void Register()
        {
            for (int i = 0; i < Names.Length; i++)
            {
                string name = Names[i];
                StandIn.Player.RegisterScene(i + 1, name, () => Build(name));
            }
        }

        static void Build(string sceneName)
        {
            Scenes.BuildCommon();
        }
    }
}
