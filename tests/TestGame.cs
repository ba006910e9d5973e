using System.IO;
using Host;

namespace Tests
{
    /// <summary>
    /// Starts the program as a new process would, through the host. Every start uses one save folder (SaveSystem keeps the
    /// path of old saves from the first start of the process), emptied unless the test keeps the previous start's save;
    /// the game's statics that a new process holds fresh (the loaded save, the run's nightmare settings and partners,
    /// the device last used) are cleared first, and the game's chance starts from the same seed.
    /// </summary>
    static class TestGame
    {
        const int Seed = 1;

        /// <summary>
        /// The folder is named after the process id, so test processes running side by side never
        /// share saves.
        /// </summary>
        public static readonly string PersistentRoot = Path.Combine(Path.GetTempPath(), "renfield-tests", System.Environment.ProcessId.ToString());
        public static string SaveFolder => Path.Combine(PersistentRoot, "0");

        public static void Start(bool keepSave = false)
        {
            // Deleting the whole root also removes the save folder; a kept save survives into the
            // next start.
            if (!keepSave && Directory.Exists(PersistentRoot)) Directory.Delete(PersistentRoot, true);
            SaveSystem.ClearAll();
            CurrentRunNightmareModeData.Clear();
            CurrentRunPartnerData.Clear();
            InputManager.Instance.CurrentDevice = ControlDevice.Keyboard;
            // Every start draws the same random sequence, so the waves and the cards repeat from
            // run to run.
            UnityEngine.Random.InitState(Seed);
            GameHost.Boot(PersistentRoot);
        }

        /// <summary>Puts a save in the save folder (what the player earned before this start).</summary>
        public static void WriteSave(string json)
        {
            // The root is wiped first, so the written file is the only save present.
            if (Directory.Exists(PersistentRoot)) Directory.Delete(PersistentRoot, true);
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllText(Path.Combine(SaveFolder, "save.json"), json);
        }

        /// <summary>Runs host commands; returns what they printed.</summary>
        public static string Run(params string[] commands)
        {
            var output = new StringWriter();
            // All commands write to one writer, so the output of the whole sequence comes back as
            // a single string.
            foreach (string command in commands) Commands.Run(command, output);
            return output.ToString();
        }

        /// <summary>From the start to the title, past the splash.</summary>
        public static string ToTitle() => Run("wait 3", "press Submit", "screen");
    }
}
