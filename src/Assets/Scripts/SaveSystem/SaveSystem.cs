/*
 * Saves and loads the player's progression (save.json) and settings (settings.json) as JSON. The
 * folder is under Application.persistentDataPath, named by the Steam user ID when Steam is
 * initialized and "0" otherwise. When the new progression file is absent, loading falls back to
 * the older Saves/Renfield/0 location. It copies that file across, renames the old file to a
 * backup once the copy matches byte for byte, and then writes progression to the new folder.
 */
using CalveDex.Managers;
using Newtonsoft.Json;
using Steamworks;
using System;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public static class SaveSystem
{
    public static bool clearSaves = false;
    public static string overrideSaveDataFolder = "";

    [Obsolete("Use NewSavePath instead")]
    private static readonly string OLD_BASE_SAVE_PATH = Path.Combine(Application.persistentDataPath, "Saves");
    [Obsolete("Use NewSavePath instead")]
    private const string defaultSavesPath = "Renfield";
    
    [Obsolete("Use NewSavePath instead")]
    public static readonly string OLD_FULL_SAVE_PATH = Path.Combine(OLD_BASE_SAVE_PATH, defaultSavesPath, "0");
    
    private const string progressionSaveFilename = "save.json";
    private const string settingsSaveFilename = "settings.json";
    
    [Obsolete("Use NewSaveFilePath instead")]
    public static readonly string OLD_FULL_SAVE_FILE_PATH = Path.Combine(OLD_FULL_SAVE_PATH, progressionSaveFilename);

    // New save path
    private static string NewSavePath => Path.Combine(Application.persistentDataPath, SteamManager.Initialized ? SteamUser.GetSteamID().m_SteamID.ToString() : "0");
    private static string NewSaveFilePath => Path.Combine(NewSavePath, progressionSaveFilename);
    
    public static void SaveAll()
    {
        SaveProgression();
        SaveSettings();
    }
    
    public static void SaveProgression()
    {
        // ??= creates empty stats when none are loaded, so a progression file is always written.
        SaveToStorage(GameplayManager.playerStats ??= new PlayerPersistentProgressionStats());
    }
    
    public static void SaveSettings()
    {
        var settings = PersistentSettingsData.Get();
        if (settings != null) SaveToStorage(settings);
    }
    
    public static void LoadAll()
    {
        LoadProgression(progressionSaveFilename);
        LoadSettings(settingsSaveFilename);
    }
    
    private static void SaveToStorage(PlayerPersistentProgressionStats stats)
    {
        SaveToStorage(FileUtils.ObjectToJSON(stats, Formatting.None), progressionSaveFilename);
    }
    
    private static void SaveToStorage(PersistentSettingsData data)
    {
        SaveToStorage(FileUtils.ObjectToJSON(data, Formatting.Indented), settingsSaveFilename);
    }

    // All file stream based functionality
    
    private static void SaveToStorage(string jsonString, string filename)
    {
        FileUtils.WriteDataAsTextToStorage(NewSavePath, filename, jsonString);
    }

    /// <summary>
    /// A missing new file falls back to the old location. If that also yields nothing, playerStats
    /// is null and SaveProgression writes fresh stats. A file that did load is passed through
    /// ValidateStats.
    /// </summary>
    private static void LoadProgression(string filename)
    {
        GameplayManager.playerStats = FileUtils.LoadStringFromFile<PlayerPersistentProgressionStats>(NewSavePath, filename);
        if (GameplayManager.playerStats == null)
        {
            GameplayManager.playerStats = CheckForOldSaveFile(filename);
            SaveProgression();
        }
        else
        {
            GameplayManager.playerStats.ValidateStats();
        }
    }
    
    /// <summary>
    /// Returns null when the old file is missing or parses to null. Otherwise it returns the old
    /// data even if the copy below is skipped or fails.
    /// </summary>
    private static PlayerPersistentProgressionStats CheckForOldSaveFile(string filename)
    {
        if (!File.Exists(OLD_FULL_SAVE_FILE_PATH)) return null;
        var oldData = FileUtils.LoadStringFromFile<PlayerPersistentProgressionStats>(OLD_FULL_SAVE_PATH, filename);
        if (oldData == null) return null;

        if (!File.Exists(NewSaveFilePath))
        {
            // If new location has no save file, copy old save file to new location and rename old save file to "save_backup.json"
            if (!Directory.Exists(NewSavePath)) Directory.CreateDirectory(NewSavePath);
            File.Copy(OLD_FULL_SAVE_FILE_PATH, NewSaveFilePath);
            // Example: ".../0/save.json" becomes ".../0/save_backup.json" after a verified copy. A
            // failed check deletes the copy so the old file stays the only one.
            if (ValidateNewSaveFile(NewSaveFilePath, OLD_FULL_SAVE_FILE_PATH))
            {
                var backupName = OLD_FULL_SAVE_FILE_PATH.Replace(".json", "_backup.json");
                if (!File.Exists(backupName)) File.Move(OLD_FULL_SAVE_FILE_PATH, backupName);
            }
            else if (File.Exists(NewSaveFilePath))
            {
                File.Delete(NewSaveFilePath);
            }
        }
        return oldData;
    }
        
    /// <summary>
    /// Settings are replaced only when a file was loaded. TransferDataFromPlayerPrefs then runs on
    /// whatever PersistentSettingsData.Get returns.
    /// </summary>
    private static void LoadSettings(string filename)
    {
        var obj = FileUtils.LoadStringFromFile<PersistentSettingsData>(NewSavePath, filename);
        if (obj != null) PersistentSettingsData.Set(obj);
        PersistentSettingsData.Get().TransferDataFromPlayerPrefs();
    }
    
    /// <summary>
    /// Clears only the in-memory progression and settings through their owners; no file is touched
    /// here.
    /// </summary>
    public static void ClearAll()
    {
        GameplayManager.ClearPlayerPersistenceStats();
        PersistentSettingsData.Clear();
    }

    private static bool ValidateNewSaveFile(string newFilePath, string oldFilePath)
    {
        // A missing file on either side counts as a mismatch.
        if (!File.Exists(newFilePath) || !File.Exists(oldFilePath)) return false;
        var newBytes = File.ReadAllBytes(newFilePath);
        var oldBytes = File.ReadAllBytes(oldFilePath);
        return newBytes.SequenceEqual(oldBytes);
    }
}
