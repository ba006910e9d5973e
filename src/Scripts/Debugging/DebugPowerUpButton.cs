using UnityEngine;

/// <summary>
/// A debug panel button that drops its power-up's bug where the player stands, so that the player eats it.
/// </summary>
public class DebugPowerUpButton : DebugButton
{
    public void Initialize(PowerUps powerUpData)
    {
        Initialize(() => Instantiate(powerUpData.powerupPrefab, CharacterController.Services.transform.position, Quaternion.identity), powerUpData.Name);
    }
}
