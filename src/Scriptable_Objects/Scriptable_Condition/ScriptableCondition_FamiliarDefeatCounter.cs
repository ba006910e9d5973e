/*
 * Reads from the player's saved stats how many times a given familiar has been found, and is
 * fulfilled when that count reaches _value. Listeners attach to the run data's
 * FoundFamiliarsCountChanged event, but progress comes only from saved stats.
 */
using CalveDex.Managers;
using CalveDex.Pawns;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Familiar Costume Unlock Condition")]
public class ScriptableCondition_FamiliarCounterCondition : ScriptableCondition
{
    [SerializeField]
    private int _value;
    [SerializeField]
    private FamiliarData _familiarData;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var runData = CurrentRunTransientData.Get();
        runData.FoundFamiliarsCountChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var runData = CurrentRunTransientData.Get();
        runData.FoundFamiliarsCountChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        // The familiar name is joined into the text before Localize, and the count replaces <#>
        // afterwards.
        string template = "Get " + _familiarData.Name + " in the Familiar Room <#> times.";
        template = template.Localize();
        template = template.Replace("<#>", _value.ToString());
        return template;
    }

    public override int GetProgressAsInteger()
    {
        // Not capped at _value, so the reported progress can exceed the requirement.
        return GameplayManager.GetPlayerPersistenceStats().GetFoundFamiliarsCount(_familiarData.Id);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;
        var required = GetRequirementAsInteger();
        var current = GetProgressAsInteger();
    }
}
