/*
 * Maps each room type to a list of reward assets. Redemption applies every reward listed for the
 * given room type, in list order; a room type with no entry redeems nothing, and no reward is
 * reset here.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine.Serialization;
using NoxCodex;
using UnityEngine;

[CreateAssetMenu(fileName = "New Challenge Room Reward Container", menuName = "Challenge Room/Reward/Reward Container")]
public class ChallengeRoomRewardContainer : ScriptableObject
{
    [SerializeField]
    private SerializableDictionary<RoomSegments.RoomType, List<ChallengeRoomReward>> _rewardsDictionary;

    public void RedeemRewards(RoomSegments.RoomType roomType)
    {
        if (!_rewardsDictionary.TryGetValue(roomType, out var rewardList))
        {
            return;
        }

        foreach (var reward in rewardList)
        {
            reward.ApplyReward();
        }
    }
}
