/*
 * Raises the money bag weight modifier by a fraction of the current base weight and parents a buff
 * particle effect to the main camera. Both are undone when the gameplay manager's room-cleared
 * event fires. The added amount is stored, so the reset subtracts exactly what was added even if
 * the base weight has changed since.
 */
using CalveDex.Managers;
using UnityEngine.Serialization;
using NoxCodex;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Challenge Room Money Bag Drop Chance Increase Reward", menuName = "Challenge Room/Reward/Money Bag Drop Chance Increase")]
public class ChallengeRoomReward_MoneyBagDropChanceIncrease : ChallengeRoomReward
{
    [SerializeField, Min(0)]
    private float _dropChanceIncreasePercentage;

    private float _dropChanceIncreaseValue;

    [SerializeField]
    private ParticleSystem BuffIndicatorPrefab;

    [SerializeField]
    private ParticleSystem BuffIndicator;

    public override void ApplyReward()
    {
        CollectiblesManager collectiblesManager = CollectiblesManager.Services;
        // The percentage is used as a plain multiplier: weight 20 with 0.25 adds 5.
        _dropChanceIncreaseValue = collectiblesManager.MoneyBagWeight * _dropChanceIncreasePercentage;
        collectiblesManager.MoneyBagWeightModifier += _dropChanceIncreaseValue;
        GameplayManager.Services.OnRoomCleared.AddListener(ResetReward);

        BuffIndicator = Instantiate(BuffIndicatorPrefab, Camera.main.transform);
    }

    public override void ResetReward()
    {
        CollectiblesManager.Services.MoneyBagWeightModifier -= _dropChanceIncreaseValue;

        foreach (var ps in BuffIndicator.GetComponentsInChildren<ParticleSystem>())
        {
            ps.loop = false;
        }

        BuffIndicator.GetComponent<DelayedDestroy>().DestroyGameObject(8f);
        GameplayManager.Services.OnRoomCleared.RemoveListener(ResetReward);
    }
}
