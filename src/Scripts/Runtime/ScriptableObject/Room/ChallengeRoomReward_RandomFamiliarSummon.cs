/*
 * Tries to summon a random familiar and, when that fails, heals the existing familiars by the
 * configured fraction instead; once the level timer has elapsed, it does neither.
 */
using CalveDex.Managers;
using UnityEngine.Serialization;
using NoxCodex;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Challenge Room Random Familiar Summon Reward", menuName = "Challenge Room/Reward/Random Familiar Summon")]
public class ChallengeRoomReward_RandomFamiliarSummon : ChallengeRoomReward
{
    [SerializeField, Range(0, 1), Tooltip("Determines how much percentage the familiars heal for")]
    private float _healReward = 0.5f;

    public override void ApplyReward()
    {
        if (LevelManager.Services.TimerHasElapsed) // cant summon familiars if timer has elapsed
        {
            return;
        }

        // The heal is only a fallback, so a successful summon grants no healing.
        if (!FamiliarManager.Services.TrySpawnRandomFamiliar())
        {
            FamiliarManager.Services.HealFamiliarsByPercentage(_healReward);
        }
    }
}
