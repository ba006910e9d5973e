using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// This script is a room modifier that allows for the player weapon projectile speed to be altered by an amount.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Player Weapon Projectile Speed Modifier", menuName = "Challenge Room/Modifier/Player Weapon Projectile Speed Modifier")]
public class ChallengeRoomModifier_PlayerWeaponProjectileSpeed : ChallengeRoomModifier
{
    [Header("Settings")]
    [SerializeField]
    private float _value = 1f;

    public override void ApplyModifier()
    {
        // Additive on the room stat bucket. Unapply subtracts the same _value, so the pair nets
        // zero.
        GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierRoom).ProjectileSpeed += _value;
    }

    public override void UnapplyModifier()
    {
        GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierRoom).ProjectileSpeed -= _value;
    }
}
