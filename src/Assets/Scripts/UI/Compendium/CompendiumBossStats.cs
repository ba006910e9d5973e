/*
 * Fills a boss's compendium entry with its localized location text and its kill count from player
 * stats. The location and defeated groups are shown only when extraInfoActive is true, but both
 * texts are written either way.
 */
using CalveDex.Managers;
using TMPro;
using UnityEngine;

public class CompendiumBossStats : MonoBehaviour
{
    public TMP_Text bossLocation;
    public TMP_Text timesDefeated;
    public GameObject locationGroup;
    public GameObject deafeatedGroup;

    public void UpdateDescriptionBox(EnemyData enemydata, bool extraInfoActive = false)
    {
        locationGroup.SetActive(extraInfoActive);
        deafeatedGroup.SetActive(extraInfoActive);
        bossLocation.SetText(enemydata.CanBeDiscover.Localize());
        timesDefeated.SetText(GameplayManager.playerStats.GetEnemiesKilledCount(enemydata.UniqueId).ToString());
    }
}
