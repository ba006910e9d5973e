/*
 * Per-room balance values; GetRoomConfig returns the first RoomConfig with a matching roomIndex,
 * or fallbackConfig when none matches, so duplicate indices resolve to the earliest entry.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RoomConfig
{
    public int roomIndex;
    public float totalEnemyHpSpawnPool;
    public EnemyWaveData roomEnemyData;
    public float spawnHpPerSec = 15f;
}

[Serializable]
public class LevelRoomBalanceConfig
{
    public List<RoomConfig> roomConfigs;
    public RoomConfig fallbackConfig;

    public RoomConfig GetRoomConfig(int roomIndex)
    {
        var config = roomConfigs.Find(config => config.roomIndex == roomIndex);
        return config ?? fallbackConfig;
    }

    public int RoomConfigCount => roomConfigs.Count;
}
