/*
 * Abstract asset type for unlock conditions: a yes-or-no check, integer progress against an
 * integer requirement, description text, progress subscription and debug reset or fulfil hooks.
 */
using UnityEngine;

public abstract class ScriptableCondition : ScriptableObject
{
    public abstract void AddSubscriberToOnProgressChanged(System.Action subscriber);
    public abstract void RemoveSubscriberToOnProgressChanged(System.Action subscriber);
    public abstract bool IsFulfilled();
    public abstract string GetDescription();
    public abstract int GetProgressAsInteger();
    public abstract int GetRequirementAsInteger();
    public abstract void Debug_ResetProgress();
    public abstract void Debug_SetProgressToFulfilled();
}
