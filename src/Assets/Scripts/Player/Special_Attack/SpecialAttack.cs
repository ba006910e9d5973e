/*
 * Base for special attacks: ReleaseSpecialAttack marks the attack active and plays the manager's
 * cheer sound, and subclasses clear IsActive when their effect ends.
 */
using UnityEngine;
using CalveDex.Manager;

public abstract class SpecialAttack : MonoBehaviour
{
    public SpecialAttackData _data;
    public bool IsActive { get; set; }

    public Observable<bool> CanActivate;

    protected Transform Player;

    private void Start()
    {
        Player = CharacterController.Services.transform;
    }

    public virtual void ReleaseSpecialAttack()
    {
        IsActive = true;
        SpecialAttackManager.Services.PlayCheerSFX();
    }

    /// <summary>
    /// This changes only the alpha of the character's sprite colour and keeps its RGB.
    /// </summary>
    protected void ManipulateSpriteRenderer(float value)
    {
        var tempColor = CharacterController.Services.CharSpriteRenderer.color;
        tempColor.a = value;
        CharacterController.Services.CharSpriteRenderer.color = tempColor;
    }

    protected void InitializeSpecialAttack()
    {
        // The attack registers itself only if the manager holds none yet, so the first one to
        // register stays in place.
        if (SpecialAttackManager.Services.currentSpecialAttack == null)
        {
            SpecialAttackManager.Services.currentSpecialAttack = this;
        }
    }
}
