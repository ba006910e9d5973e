/*
 * Tracks rare-skeleton spawning for the current run in a shared instance that Clear replaces with
 * defaults. Spawning is allowed only while ActiveSkeletons is empty and CanSpawnRareSkeleton is
 * true, and normal-mode runs also need HasRareBugActivatedOnNormal.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using MoreLinq;
using UnityEngine;

public class CurrentRunRareBug
{
    static CurrentRunRareBug _instance = new CurrentRunRareBug();
    /// <summary>
    /// Evaluated once per instance, when it is first created and after each Clear: a total rank of
    /// 4 gives false and 5 gives true.
    /// </summary>
    public bool HasRareBugActivatedOnNormal = NightmareModeData.Get().GetTotalRank() >= 5;
    public bool CanSpawnRareSkeleton = true;
    public uint RareSkeletonSpawnRate = 5;
    public uint EndlessRareSkeletonSpawnRate = 30;
    public List<Enemy> ActiveSkeletons = new List<Enemy>();
    public bool HasCurrentlyActiveSkeleton => ActiveSkeletons.Count > 0;
    public bool CanSpawnSkeletonOnNormalModeRun => !HasCurrentlyActiveSkeleton && HasRareBugActivatedOnNormal && CanSpawnRareSkeleton;
    public bool CanSpawnSkeletonOnEndlessRun => !HasCurrentlyActiveSkeleton && CanSpawnRareSkeleton;
    
    public static CurrentRunRareBug Get()
    {
        return _instance;
    }

    public static void Clear()
    {
        _instance = new CurrentRunRareBug();
    }
}
