using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script is essentially a container of challenge room modifiers
/// which allows for the combination of multiple modifiers to act as one.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Collection Modifier", menuName = "Challenge Room/Modifier/Collection")]
public class ChallengeRoomModifier_Collection : ChallengeRoomModifier
{
    [SerializeField]
    private List<ChallengeRoomModifier> _modifiersList;

    public override void ApplyModifier()
    {
        // Children apply in list order. An empty list makes this collection do nothing.
        foreach(ChallengeRoomModifier modifier in _modifiersList)
        {
            modifier.ApplyModifier();
        }
    }

    public override void UnapplyModifier()
    {
        // Unapplies in the same forward order as ApplyModifier.
        foreach (ChallengeRoomModifier modifier in _modifiersList)
        {
            modifier.UnapplyModifier();
        }
    }
}
