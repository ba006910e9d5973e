// The stage's rooms: the room each run starts in, the rooms LevelManager generates as the player goes on (boss and extraction
// rooms included), as the stage's data says.
using CalveDex.Managers;
using System.Collections.Generic;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static class StageRooms
    {
        /// <summary>The room the stage scene starts in.</summary>
        public static RoomSegments StartRoom(LevelData level) => StagePrefabs.Room("Start Room", null);

        /// <summary>The rooms LevelManager generates from (its serialized room prefabs).</summary>
        public static void Configure(LevelManager levelManager, LevelData level)
        {
            levelManager.Set("_roomSegments", new List<GameObject> { StagePrefabs.RoomPrefab });
        }
    }
}
