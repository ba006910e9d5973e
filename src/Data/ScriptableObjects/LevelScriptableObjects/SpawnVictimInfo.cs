using System;
using UnityEngine;

/// <summary>
/// A stage's victim exception: when the run's character is the exception character, the stage spawns that character's
/// exclusive victim instead of its own.
/// </summary>
[Serializable]
public class SpawnVictimInfo
{
    [field: SerializeField]
    public bool HasExclusiveVictim { get; private set; }

    [field: SerializeField]
    public CharacterData ExceptionCharacter { get; private set; }

    [field: SerializeField]
    public VictimData VictimToSpawn { get; private set; }
}
