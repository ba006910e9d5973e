using UnityEngine;

/// <summary>The effect Van Helsing spawns on the player when he steals a weapon: it shows the stolen weapon's icon.</summary>
public class VanHelSingStealVFX : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the inspector; SetSprite does not check it for null.
    /// </summary>
    [SerializeField] private SpriteRenderer _weaponSpriteRenderer;

    public void SetSprite(Sprite sprite)
    {
        _weaponSpriteRenderer.sprite = sprite;
    }
}
