/*
 * Adds a fixed amount to the enemy manager's total room HP multiplier when applied and subtracts
 * the same amount when unapplied, so modifiers stack additively. Example: an addition of 1 turns a
 * multiplier of 1 into 2.
 */
using CalveDex.Managers;
using UnityEngine.Serialization;
using NoxCodex;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Challenge Room Total Room HP Modifier", menuName = "Challenge Room/Modifier/Total Room HP")]
public class ChallengeRoomModifier_TotalRoomHpMultiplier : ChallengeRoomModifier
{
    [SerializeField]
    private float _totalRoomHpMultiplierAddition = 1f;

    public override void ApplyModifier()
    {
        EnemyManager.Services.TotalRoomHpMultiplier += _totalRoomHpMultiplierAddition;
    }

    public override void UnapplyModifier()
    {
        EnemyManager.Services.TotalRoomHpMultiplier -= _totalRoomHpMultiplierAddition;
    }
}
