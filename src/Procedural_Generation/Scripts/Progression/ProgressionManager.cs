/*
 * MonoBehaviour that drives unlock progression for weapons, talents, levels, characters, costumes,
 * tutorials and partners, plus single coffin, compendium and top-secret-file assets and three
 * global data singletons. Start calls Initialize on the assets once. OnLevelStart attaches
 * handlers to each asset's PermanentlyUnlocked event and OnLevelEnd detaches the same handlers, so
 * the two must be called in pairs. While attached, the handlers append display names or tutorial
 * IDs to the current run's transient lists. UnlockProgressions asks every asset to refresh its
 * state and then removes duplicate entries from those lists.
 */
using System.Linq;
using UnityEngine;
using CalveDex.Managers;
using CalveDex.Utilities;

/// <summary>
/// Order 100 makes this script's Start run after scripts left at the default order of 0.
/// </summary>
[DefaultExecutionOrder(100)]
public class ProgressionManager : MonoBehaviour
{
    /// <summary>
    /// Cached instance behind Services, filled lazily from the game's service registry.
    /// </summary>
    static ProgressionManager _;

    public static ProgressionManager Services
    {
        get
        {
            // Unity's overloaded == treats a destroyed instance as null, so the registry is
            // queried again after this object is destroyed, and again on every access while the
            // lookup returns null.
            if (_ == null) _ = CalveDex.Services.Game.Services.Get<ProgressionManager>();
            return _;
        }
    }

    [SerializeField] CoffinData _coffinData;
    [SerializeField] CompendiumData _compendiumData;
    [SerializeField] TopSecretFileData _topSecretFileData;

    void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Public, so it can be run again outside Start. Partners use InitializeProgression instead of
    /// Initialize. Evolution data is initialized here but is not subscribed or refreshed elsewhere
    /// in this class.
    /// </summary>
    public void Initialize()
    {
        foreach (WeaponData weaponData in WeaponDataContainer.AllData)
        {
            weaponData.Initialize();
        }
        foreach (TalentData talentData in TalentDataContainer.AllData)
        {
            talentData.Initialize();
        }
        foreach (LevelData levelData in LevelDataContainer.AllData)
        {
            levelData.Initialize();
        }
        foreach (EvolutionData evolutionData in EvolveDataContainer.AllData)
        {
            evolutionData.Initialize();
        }
        foreach (CharacterData characterData in CharacterDataContainer.AllData)
        {
            characterData.Initialize();
        }
        foreach (TutorialData tutorialData in TutorialDataContainer.AllData)
        {
            tutorialData.Initialize();
        }
        foreach (PartnerData partnerData in PartnerSystemData.Get().AllSettingsData)
        {
            partnerData.InitializeProgression();
        }

        foreach (CostumeData costumeData in CostumeDataContainer.AllData)
        {
            costumeData.Initialize();
        }

        // These three come from the inspector-assigned fields rather than from a data container.
        _coffinData.Initialize();
        _compendiumData.Initialize();
        _topSecretFileData.Initialize();
    }

    public void UpdateProgression(GlobalKeys.UNLOCKABLES unlockable, int value)
    {
    }

    public void LoadProgression()
    {
    }

    public void SaveProgression()
    {
    }

    /// <summary>
    /// The handlers are method groups on this instance, and each += adds one more invocation.
    /// Calling this twice without OnLevelEnd records each unlock twice, until UnlockProgressions
    /// removes the duplicates.
    /// </summary>
    public void OnLevelStart()
    {
        foreach (WeaponData weaponData in WeaponDataContainer.AllData)
        {
            weaponData.PermanentlyUnlocked += OnWeaponPermanentlyUnlocked;
        }
        foreach (TalentData talentData in TalentDataContainer.AllData)
        {
            talentData.PermanentlyUnlocked += OnTalentPermanentlyUnlocked;
        }
        foreach (LevelData levelData in LevelDataContainer.AllData)
        {
            levelData.PermanentlyUnlocked += OnLevelPermanentlyUnlocked;
        }
        foreach (CharacterData characterData in CharacterDataContainer.AllData)
        {
            characterData.PermanentlyUnlocked += OnCharacterPermanentlyUnlocked;
        }
        foreach (CostumeData costumeData in CostumeDataContainer.AllData)
        {
            costumeData.PermanentlyUnlocked += OnCostumePermanentlyUnlocked;
        }
        foreach (TutorialData tutorialData in TutorialDataContainer.AllData)
        {
            tutorialData.PermanentlyUnlocked += OnTutorialUnlocked;
        }
        foreach (PartnerData partnerData in PartnerSystemData.Get().AllSettingsData)
        {
            partnerData.PermanentlyUnlocked += OnPartnerPermanentlyUnlocked;
        }

        _coffinData.PermanentlyUnlocked += OnCoffinPermanentlyUnlocked;
        _compendiumData.PermanentlyUnlocked += OnCompendiumPermanentlyUnlocked;
        _topSecretFileData.PermanentlyUnlocked += OnTopSecretFilePermanentlyUnlocked;

        // These three global singletons expose the same event name, and their handlers add a fixed
        // label.
        NightmareModeData.Get().PermanentlyUnlocked += OnNightmareModePermanentlyUnlocked;
        PartnerSystemData.Get().PermanentlyUnlocked += OnPartnerSystemPermanentlyUnlocked;
        RareBug.Get().PermanentlyUnlocked += OnRareBugPermanentlyUnlocked;
    }

    /// <summary>
    /// Detaches exactly what OnLevelStart attached; method-group delegates for the same instance
    /// method compare equal, so -= finds them. An asset that was never subscribed is visited too,
    /// and -= on it changes nothing.
    /// </summary>
    public void OnLevelEnd()
    {
        foreach (WeaponData weaponData in WeaponDataContainer.AllData)
        {
            weaponData.PermanentlyUnlocked -= OnWeaponPermanentlyUnlocked;
        }
        foreach (TalentData talentData in TalentDataContainer.AllData)
        {
            talentData.PermanentlyUnlocked -= OnTalentPermanentlyUnlocked;
        }
        foreach (LevelData levelData in LevelDataContainer.AllData)
        {
            levelData.PermanentlyUnlocked -= OnLevelPermanentlyUnlocked;
        }
        foreach (CharacterData characterData in CharacterDataContainer.AllData)
        {
            characterData.PermanentlyUnlocked -= OnCharacterPermanentlyUnlocked;
        }
        foreach (CostumeData costumeData in CostumeDataContainer.AllData)
        {
            costumeData.PermanentlyUnlocked -= OnCostumePermanentlyUnlocked;
        }
        foreach (TutorialData tutorialData in TutorialDataContainer.AllData)
        {
            tutorialData.PermanentlyUnlocked -= OnTutorialUnlocked;
        }
        foreach (PartnerData partnerData in PartnerSystemData.Get().AllSettingsData)
        {
            partnerData.PermanentlyUnlocked -= OnPartnerPermanentlyUnlocked;
        }

        _coffinData.PermanentlyUnlocked -= OnCoffinPermanentlyUnlocked;
        _compendiumData.PermanentlyUnlocked -= OnCompendiumPermanentlyUnlocked;
        _topSecretFileData.PermanentlyUnlocked -= OnTopSecretFilePermanentlyUnlocked;

        NightmareModeData.Get().PermanentlyUnlocked -= OnNightmareModePermanentlyUnlocked;
        PartnerSystemData.Get().PermanentlyUnlocked -= OnPartnerSystemPermanentlyUnlocked;
        RareBug.Get().PermanentlyUnlocked -= OnRareBugPermanentlyUnlocked;
    }

    /// <summary>
    /// Adds the WeaponName field as stored; the talent, level and character handlers below do the
    /// same with their own name fields.
    /// </summary>
    void OnWeaponPermanentlyUnlocked(WeaponData weaponData)
    {
        CurrentRunTransientData.Get().unlockedItems.Add(weaponData.WeaponName);
    }
    void OnTalentPermanentlyUnlocked(TalentData talentData)
    {
        CurrentRunTransientData.Get().unlockedItems.Add(talentData.TalentName);
    }

    void OnLevelPermanentlyUnlocked(LevelData levelData)
    {
        CurrentRunTransientData.Get().unlockedItems.Add(levelData.LevelName);
    }

    void OnCharacterPermanentlyUnlocked(CharacterData characterData)
    {
        CurrentRunTransientData.Get().unlockedItems.Add(characterData.CharacterName);
    }

    void OnPartnerPermanentlyUnlocked(PartnerData partnerData)
    {
        // Partner unlocks are not reported while the saved stats still mark the partner system as
        // locked. When reported, the name is localized with a localized prefix.
        if (GameplayManager.GetPlayerPersistenceStats().isPartnerSystemUnlocked == false)
        {
            return;
        }

        CurrentRunTransientData.Get().unlockedItems.Add("Partner".Localize() + ": " +
            partnerData.PartnerName.Localize());
    }

    void OnCostumePermanentlyUnlocked(CostumeData costumeData)
    {
        // Adds two entries per costume, a fixed label and then the shop name. After the Distinct
        // in UnlockProgressions, two costumes A and B give Costume, A, B.
        CurrentRunTransientData.Get().unlockedItems.Add("Costume");
        CurrentRunTransientData.Get().unlockedItems.Add(costumeData.ShopName);
    }

    void OnTutorialUnlocked(TutorialData tutorialData)
    {
        // Tutorials go into their own list by ID, not into the display-name list.
        CurrentRunTransientData.Get().unlockedTutorials.Add(tutorialData.TutorialID);
    }

    void OnCoffinPermanentlyUnlocked(CoffinData obj)
    {
        // Adds a fixed label rather than a name taken from the asset.
        CurrentRunTransientData.Get().unlockedItems.Add("Coffin");
    }

    void OnCompendiumPermanentlyUnlocked(CompendiumData compendiumData)
    {
        CurrentRunTransientData.Get().unlockedItems.Add("Compendium");
    }

    void OnTopSecretFilePermanentlyUnlocked(TopSecretFileData topSecretFileData)
    {
        CurrentRunTransientData.Get().unlockedItems.Add("Top Secret File");
    }

    void OnNightmareModePermanentlyUnlocked(NightmareModeData data)
    {
        CurrentRunTransientData.Get().unlockedItems.Add("Nightmare Mode");
    }

    void OnPartnerSystemPermanentlyUnlocked(PartnerSystemData data)
    {
        CurrentRunTransientData.Get().unlockedItems.Add("Partner System");
    }

    void OnRareBugPermanentlyUnlocked(RareBug data)
    {
        CurrentRunTransientData.Get().unlockedItems.Add("Rare Bug");
    }

    /// <summary>
    /// Refreshes every asset's unlock state, then cleans the run lists that the unlock handlers
    /// fill. Achievements are refreshed with RefreshIsAchieved and have no handler in this class.
    /// </summary>
    public void UnlockProgressions()
    {
        foreach (WeaponData weaponData in WeaponDataContainer.AllData)
        {
            weaponData.RefreshIsUnlocked();
        }
        foreach (TalentData talentData in TalentDataContainer.AllData)
        {
            talentData.RefreshIsUnlocked();
        }
        foreach (LevelData levelData in LevelDataContainer.AllData)
        {
            levelData.RefreshIsUnlocked();
        }
        foreach (CharacterData characterData in CharacterDataContainer.AllData)
        {
            characterData.RefreshIsUnlocked();
        }
        foreach (AchievementData achievementData in AchievementDataContainer.AllData)
        {
            achievementData.RefreshIsAchieved();
        }
        foreach (CostumeData costumeData in CostumeDataContainer.AllData)
        {
            costumeData.RefreshIsUnlocked();
        }
        foreach (TutorialData tutorialData in TutorialDataContainer.AllData)
        {
            tutorialData.RefreshIsUnlocked();
        }
        foreach (PartnerData partnerData in PartnerSystemData.Get().AllSettingsData)
        {
            partnerData.RefreshIsUnlocked();
        }

        _coffinData.RefreshIsUnlocked();
        _compendiumData.RefreshIsUnlocked();
        _topSecretFileData.RefreshIsUnlocked();
        NightmareModeData.Get().RefreshIsUnlocked();

        // Distinct keeps the first occurrence of each entry in order, so Weapon, Coffin, Weapon
        // becomes Weapon, Coffin. ToList assigns a new list, so any reference to the old list
        // taken earlier still holds the duplicates.
        CurrentRunTransientData.Get().unlockedItems = CurrentRunTransientData.Get().unlockedItems.Distinct().ToList();
        CurrentRunTransientData.Get().unlockedTutorials = CurrentRunTransientData.Get().unlockedTutorials.Distinct().ToList();
    }
}
