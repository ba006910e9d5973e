/*
 * A purely boolean condition. IsFulfilled reads one flag chosen by id, either from persistent
 * stats or from the partner system. Progress and requirement are both 0 and the description is
 * empty. No events are subscribed. Both debug methods write the same five persistent flags
 * together, whatever id is set.
 */
using System;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Tutorial Unlock Condition")]
public class ScriptableCondition_TutorialCondition : ScriptableCondition
{
    /// <summary>
    /// Selects which flag IsFulfilled reads.
    /// </summary>
    [SerializeField] private TutorialID id;

    private enum TutorialID
    {
        SpecialAttack,
        Extractions,
        RareBug,
        Costume,
        Movement,
        Familiar,
        Partner
    }
    
    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
    }

    public override bool IsFulfilled()
    {
        bool final;
        // Each case maps one id to one flag. A serialized value outside the enum falls to the
        // default and returns false.
        switch (id)
        {
            case TutorialID.SpecialAttack:
                final = GameplayManager.GetPlayerPersistenceStats().hasDoneSpecialTutorial == true;
                break;
            case TutorialID.Extractions:
                final = GameplayManager.GetPlayerPersistenceStats().hasDoneVictimTutorial == true;
                break;
            case TutorialID.RareBug:
                final = GameplayManager.GetPlayerPersistenceStats().isRareBugsUnlocked == true;
                break;
            case TutorialID.Costume:
                final = GameplayManager.GetPlayerPersistenceStats().hasTitleScreenUnlockCostumeOnce == true;
                break;
            case TutorialID.Movement:
                final = GameplayManager.GetPlayerPersistenceStats().hasDoneMovementControlsTutorial == true;
                break;
            case TutorialID.Familiar:
                // The familiar case asks the stats whether any familiar has been discovered,
                // rather than reading a stored flag.
                final = GameplayManager.GetPlayerPersistenceStats().GetDiscoverAnyFamiliars() == true;
                break;
            case TutorialID.Partner:
                // The partner case reads PartnerSystemData instead of the persistent stats.
                final = PartnerSystemData.Get().IsUnlocked == true;
                break;
            default:
                final = false;
                break;
        }
        return final;
    }

    public override string GetDescription()
    {
        return String.Empty;
    }

    /// <summary>
    /// Fixed at 0, like the requirement; IsFulfilled does not use either value.
    /// </summary>
    public override int GetProgressAsInteger()
    {
        return 0;
    }

    public override int GetRequirementAsInteger()
    {
        return 0;
    }

    public override void Debug_ResetProgress()
    {
        // Resets five flags; familiar discovery and partner state are untouched.
        GameplayManager.GetPlayerPersistenceStats().hasDoneSpecialTutorial = false;
        GameplayManager.GetPlayerPersistenceStats().hasDoneVictimTutorial = false;
        GameplayManager.GetPlayerPersistenceStats().isRareBugsUnlocked = false;
        GameplayManager.GetPlayerPersistenceStats().hasTitleScreenUnlockCostumeOnce = false;
        GameplayManager.GetPlayerPersistenceStats().hasDoneMovementControlsTutorial = false;
    }

    public override void Debug_SetProgressToFulfilled()
    {
        // Skips the writes when the selected flag is already set. Otherwise all five flags become
        // true, which leaves IsFulfilled unchanged for the Familiar and Partner ids.
        if (IsFulfilled())
        {
            return;
        }
        GameplayManager.GetPlayerPersistenceStats().hasDoneSpecialTutorial = true;
        GameplayManager.GetPlayerPersistenceStats().hasDoneVictimTutorial = true;
        GameplayManager.GetPlayerPersistenceStats().isRareBugsUnlocked = true;
        GameplayManager.GetPlayerPersistenceStats().hasTitleScreenUnlockCostumeOnce = true;
        GameplayManager.GetPlayerPersistenceStats().hasDoneMovementControlsTutorial = true;
    }
}
