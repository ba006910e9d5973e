// The Unity player's part: where the data is, the build's prefabs and scenes (each built by its builder, as a .unity file
// would hold them), the [RuntimeInitializeOnLoadMethod] methods in Unity's order, and loading scene 0.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class GameHost
    {
        /// <summary>The checkout's root: the folder that holds Assembly-CSharp.csproj (and Assets/ with the game's data).</summary>
        public static string FindRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj"))) return dir.FullName;
            return Directory.GetCurrentDirectory();
        }

        /// <summary>Starts the game as the player does: data paths, initializers, the scenes of the build, scene 0.</summary>
        /// <param name="persistentDataPath">Where saves go; by default Unity's place on Linux (~/.config/unity3d/company/product), or $RENFIELD_SAVE_DIR.</param>
        public static void Boot(string persistentDataPath = null)
        {
            StandIn.Player.Reset();
            StandIn.Player.SetDataPath(Path.Combine(FindRoot(), "Assets"));
            persistentDataPath ??= Environment.GetEnvironmentVariable("RENFIELD_SAVE_DIR");
            if (!string.IsNullOrEmpty(persistentDataPath)) StandIn.Player.SetPersistentDataPath(persistentDataPath);
            var game = System.Reflection.Assembly.Load("Assembly-CSharp");
            Scenes.Register();
            StandIn.Player.RunInitializers(game, RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded, RuntimeInitializeLoadType.BeforeSplashScreen);
            StandIn.Player.RunInitializers(game, RuntimeInitializeLoadType.BeforeSceneLoad);
            StandIn.Player.LoadScene(0);
            StandIn.Player.RunInitializers(game, RuntimeInitializeLoadType.AfterSceneLoad);
        }
    }
}
