/*
 * Sets up the base asset for effects: ApplyEffect performs the effect, GetDescription gives its
 * text, and DeApplyEffect optionally undoes it.
 */
using UnityEngine;

public abstract class ScriptableEffect : ScriptableObject
{
    public abstract void ApplyEffect();

    public abstract string GetDescription();

    public virtual void DeApplyEffect() { }
}
