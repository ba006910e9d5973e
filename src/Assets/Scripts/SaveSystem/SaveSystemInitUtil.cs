/*
 * Clears transient run data, then loads achievements and syncs them online in Awake. All
 * progression and settings are saved in Start.
 */
using CalveDex.Managers;
using Steamworks;
using UnityEngine;

public class SaveSystemInitUtil : MonoBehaviour
{
    void Awake()
    {
        CurrentRunTransientData.ClearRunTransientData();
        AchievementsManager.Services.LoadAchievements();
        AchievementsManager.Services.TrySaveAchievements_Online();
    }

    void Start()
    {
        SaveSystem.SaveAll();
    }
}
