using System;
using UnityEngine;

/// <summary>
/// A status an enemy weapon may afflict the player with on a hit, and the chance (in percent) that it does.
/// </summary>
[Serializable]
public class StatusAffliction
{
    public StatusType statusType;
    [Range(0f, 100f)]
    public float afflictionChance;
}
