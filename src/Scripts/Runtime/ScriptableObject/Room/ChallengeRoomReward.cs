/*
 * Base reward asset whose apply and reset hooks do nothing unless overridden.
 */
using UnityEngine;

public class ChallengeRoomReward : ScriptableObject
{
    public virtual void ApplyReward()
    {
    }

    public virtual void ResetReward()
    {
    }
}
