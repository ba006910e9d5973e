using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script contains challenge room modifiers assigned to specific room types.
/// It is the reference that the modifier manager uses when initializing/cleaning up modifiers.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Modifier Container", menuName = "Challenge Room/Modifier/Modifier Container")]
public class ChallengeRoomModifierContainer : ScriptableObject
{
    // This dictionary contains a list of room modifiers for each corresponding room segment type.
    [SerializeField]
    private SerializableDictionary<RoomSegments.RoomType, List<ChallengeRoomModifier>> _modifierDictionary;

    /// <summary>
    /// Applies the effect of the room modifiers defined for the passed-in room segment type.
    /// </summary>
    /// <param name="roomType">The type of room to retrieve the room modifiers of.</param>
    public void ApplyModifiers(RoomSegments.RoomType roomType)
    {
        // Retrieve the modifier list. Skip if list does not exist.
        if (!_modifierDictionary.TryGetValue(roomType, out List<ChallengeRoomModifier> modifierList))
        {
            // A room type with no entry has no modifiers, so nothing is applied.
            return;
        }

        // Loop through modifier list and apply each modifier.
        foreach (ChallengeRoomModifier modifier in modifierList)
        {
            // Modifiers apply in list order. These are shared assets, so any state they keep lives
            // on the asset itself.
            modifier.ApplyModifier();
        }
    }

    /// <summary>
    /// Removes the effect of the room modifiers defined for the passed-in room segment type.
    /// </summary>
    /// <param name="roomType">The type of room to retrieve the room modifiers of.</param>
    public void UnapplyModifiers(RoomSegments.RoomType roomType)
    {
        // Retrieve the modifier list. Skip if list does not exist.
        if (!_modifierDictionary.TryGetValue(roomType, out List<ChallengeRoomModifier> modifierList))
        {
            // Same lookup as ApplyModifiers, so the room type passed here must match the one that
            // was applied.
            return;
        }

        // Loop through modifier list and remove the effect of each modifier.
        foreach (ChallengeRoomModifier modifier in modifierList)
        {
            // Unapplies in the same forward order as ApplyModifiers, not in reverse.
            modifier.UnapplyModifier();
        }
    }
}
