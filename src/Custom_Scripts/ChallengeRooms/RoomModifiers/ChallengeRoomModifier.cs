using UnityEngine;

/// <summary>
/// This script is the base for all challenge room modifiers.
/// When creating a new modifier, inherit this class and override the Apply and Unapply functions to tailor the new modifier's effect.
/// </summary>
public class ChallengeRoomModifier : ScriptableObject
{
    /// <summary>
    /// Empty by default. State changed in ApplyModifier is expected to be reverted in
    /// UnapplyModifier.
    /// </summary>
    public virtual void ApplyModifier()
    {
    }

    public virtual void UnapplyModifier()
    {
    }
}
