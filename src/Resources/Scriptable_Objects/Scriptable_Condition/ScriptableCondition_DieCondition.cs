/*
 * Compares the player's persistent death counter with a configured target and caps progress at
 * that target. Listeners attach to the persistent stats' DeathCounterChanged event.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Death Counter Condition")]
public class ScriptableCondition_DieCondition : ScriptableCondition
{
    [SerializeField]
    private int _value;
    /// <summary>
    /// Text shown in place of &lt;#&gt; in the description; the count that is checked comes from
    /// _value.
    /// </summary>
    [SerializeField]
    private string _valueAsString;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var pps = GameplayManager.GetPlayerPersistenceStats();
        pps.DeathCounterChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var pps = GameplayManager.GetPlayerPersistenceStats();
        pps.DeathCounterChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GameplayManager.GetPlayerPersistenceStats().GetDeathCounter() >= _value;
    }

    public override string GetDescription()
    {
        string template = "Die <#> time";

        // Only the English template is pluralized before localizing: a _value of 1 keeps "time",
        // and 3 gives "times".
        if (_value > 1)
            template += "s";

        template = template.Replace("<#>", _valueAsString);
        template = template.Localize();
        return template;
    }

    public override int GetProgressAsInteger()
    {
        // Example: 7 deaths against a target of 5 reports 5.
        return Mathf.Min(GameplayManager.GetPlayerPersistenceStats().GetDeathCounter(), _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().deathCounter = 0;
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;
        // Writes the target value straight into the deathCounter field.
        GameplayManager.GetPlayerPersistenceStats().deathCounter = GetRequirementAsInteger();
    }
}
