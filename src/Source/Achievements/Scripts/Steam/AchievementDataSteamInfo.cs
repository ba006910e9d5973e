/*
 * Serialized Steam settings for an achievement: whether it sets a stat, and the stat's id.
 */
using System;
using UnityEngine;

[Serializable]
public struct AchievementDataSteamInfo
{
   
   [field: SerializeField]
   public bool IsSetStat { get; private set; }
   
   [field: SerializeField]
   public string StatId { get; private set; }

}
