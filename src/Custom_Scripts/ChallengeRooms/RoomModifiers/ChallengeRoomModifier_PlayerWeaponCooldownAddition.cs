using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// This script is a challenge room modifier that allows for the player weapon cooldown value to be altered by a set amount.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Player Weapon Cooldown Addition Modifier", menuName = "Challenge Room/Modifier/Player Weapon Cooldown Addition Modifier")]
public class ChallengeRoomModifier_PlayerWeaponCooldownAddition : ChallengeRoomModifier
{
    [SerializeField]
    [Header("Settings")]
    private float _cooldownValue = 1f;

    public override void ApplyModifier()
    {
        // Unapply subtracts the serialized value. Changing _cooldownValue between Apply and
        // Unapply leaves a remainder.
        GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierRoom).CooldownAddition += _cooldownValue;
    }

    public override void UnapplyModifier()
    {
        GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierRoom).CooldownAddition -= _cooldownValue;
    }
}
