using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// How the rooms generated in part of a stage become challenge rooms: the weight of each room type, and whether one of
/// several generated rooms always stays a normal room.
/// </summary>
[Serializable]
public class StageChallengeRoomSpawnData
{
    [field: SerializeField]
    [field: Min(0)]
    [field: Tooltip("The first room this spawn data applies to, counted as the level counts the rooms entered (1 is the first room after the start room)")]
    public int StartingRoomIndex { get; private set; }

    [field: SerializeField]
    [field: Tooltip("When several rooms are generated, one of them stays a normal room")]
    public bool GuaranteedNormalRoom { get; private set; } = true;

    [SerializeField]
    [Tooltip("The chance of each room type, as a weight (a room type missing here never comes up)")]
    private SerializableDictionary<RoomSegments.RoomType, float> _roomTypeWeights = new SerializableDictionary<RoomSegments.RoomType, float>();

    /// <summary>
    /// A room type picked by the weights (Normal when no room type has a weight).
    /// </summary>
    /// <param name="levelData">The stage whose generated room gets the type.</param>
    public RoomSegments.RoomType GetRandomRoomType(LevelData levelData)
    {
        return Enum.GetValues(typeof(RoomSegments.RoomType))
            .Cast<RoomSegments.RoomType>()
            .RandomElementByWeightDeterministic(GetWeight, UnityEngine.Random.value);
    }

    private float GetWeight(RoomSegments.RoomType roomType)
    {
        return _roomTypeWeights.TryGetValue(roomType, out float weight) ? weight : 0f;
    }
}
