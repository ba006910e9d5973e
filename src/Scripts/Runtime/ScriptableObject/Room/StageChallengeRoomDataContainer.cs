using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// A stage's challenge room settings: which spawn data types the rooms generated as the player goes deeper into the stage.
/// Each spawn data applies from its starting room on, until a later one takes over.
/// </summary>
[CreateAssetMenu(fileName = "New Stage Challenge Room Data Container", menuName = "Challenge Room/Stage Challenge Room Data Container")]
public class StageChallengeRoomDataContainer : ScriptableObject
{
    [SerializeField]
    private List<StageChallengeRoomSpawnData> _spawnDataList = new List<StageChallengeRoomSpawnData>();

    /// <summary>
    /// The spawn data of the rooms being generated now (the rooms the player reaches next): the one with the latest
    /// starting room they have reached. Null when none applies yet, and for the extraction room, which is never a
    /// challenge room.
    /// </summary>
    public StageChallengeRoomSpawnData GetSpawnData()
    {
        LevelManager levelManager = LevelManager.Services;
        if (levelManager.NextRoomIsExtraction)
        {
            return null;
        }

        int nextRoomIndex = levelManager.RoomCount + 1;
        StageChallengeRoomSpawnData spawnData = null;

        foreach (StageChallengeRoomSpawnData data in _spawnDataList)
        {
            if (data.StartingRoomIndex > nextRoomIndex)
            {
                continue;
            }

            if (spawnData == null || data.StartingRoomIndex > spawnData.StartingRoomIndex)
            {
                spawnData = data;
            }
        }

        return spawnData;
    }
}
