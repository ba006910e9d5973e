/*
 * Defines serializable runtime conditions, with a stun-chance variant that rolls a uniform value
 * from 0 to 1 and passes when it is at most the weapon's StunChance, so 0.25 passes about one roll
 * in four.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class GeneralScriptableCondition
{
    public abstract bool IsFulfilled();
    public abstract void OnValidate(MonoBehaviour monoBehaviour);
}

[Serializable]
public class GeneralScriptableCondition_FamiliarStunChance : GeneralScriptableCondition
{
    [SerializeField]
    private WeaponData _weaponData;

    public override bool IsFulfilled()
    {
        float randomValue = UnityEngine.Random.value;
        return randomValue <= _weaponData.StunChance;
    }

    public override void OnValidate(MonoBehaviour monoBehaviour)
    {

    }
}
