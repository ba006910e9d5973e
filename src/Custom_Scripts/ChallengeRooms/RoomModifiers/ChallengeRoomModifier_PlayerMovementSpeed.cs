using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// This script is a room modifier that allows for the player movement speed to be altered over a defined range.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Player Movement Speed Modifier", menuName = "Challenge Room/Modifier/Player Movement Speed Modifier")]
public class ChallengeRoomModifier_PlayerMovementSpeed : ChallengeRoomModifier
{

    [SerializeField]
    [Header("Settings")]
    private Vector2 _movementSpeedModifierRange = new Vector2(1f, 2f);

    private float _movementSpeedModifierApplied;

    public override void ApplyModifier()
    {
        // Rolls a random movement speed modifier within the predefined range
        _movementSpeedModifierApplied = Random.Range(_movementSpeedModifierRange.x, _movementSpeedModifierRange.y);

        // Applies the rolled movement speed modifier to the player
        GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierRoom).MovementSpeed += _movementSpeedModifierApplied;
    }

    public override void UnapplyModifier()
    {
        GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierRoom).MovementSpeed -= _movementSpeedModifierApplied;
        // Zeroed so a repeated Unapply subtracts nothing more.
        _movementSpeedModifierApplied = 0f;
    }
}
