using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script is a room modifier container that picks one random room modifier in its list.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Random Modifier", menuName = "Challenge Room/Modifier/Random Modifier")]
public class ChallengeRoomModifier_RandomModifier : ChallengeRoomModifier
{
    [SerializeField]
    private List<ChallengeRoomModifier> _modifierList = new List<ChallengeRoomModifier>();

    [SerializeField]
    [HideInInspector]
    private ChallengeRoomModifier _chosenModifier;

    public override void ApplyModifier()
    {
        // The int Random.Range excludes the count, so every entry can be picked. The choice is
        // stored so Unapply reverts the same modifier.
        _chosenModifier = _modifierList[Random.Range(0, _modifierList.Count)];
        _chosenModifier.ApplyModifier();
    }

    public override void UnapplyModifier()
    {
        // Nothing was applied, so there is nothing to revert.
        if (_chosenModifier == null)
        {
            return;
        }
        _chosenModifier.UnapplyModifier();
        _chosenModifier = null;
    }
}
