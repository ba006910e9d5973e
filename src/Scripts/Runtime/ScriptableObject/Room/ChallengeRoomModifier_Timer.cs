/*
 * Challenge-room modifier that starts the level timer at the configured number of seconds through
 * LevelManager's StartTimerNoModifiers.
 */
using CalveDex.Managers;
using UnityEngine.Serialization;
using NoxCodex;
using UnityEngine;

[CreateAssetMenu(fileName = "New Challenge Room Timer Modifier", menuName = "Challenge Room/Modifier/Timer")]
public class ChallengeRoomModifier_Timer : ChallengeRoomModifier
{
    [SerializeField, Min(0)]
    private float _timerValue = 200f;

    public override void ApplyModifier()
    {
        LevelManager.Services.StartTimerNoModifiers(_timerValue);
    }
}
