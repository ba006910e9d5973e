/*
 * Builds and shows a checklist of a shop item's unlock requirements. Show rebuilds the rows from
 * the first unlock condition, and that condition's runtime class name picks one of three builders.
 * Each builder makes one checkbox row per weapon, character or level requirement, marked with its
 * finished state. The builder then plays the intro animation, or hides the prompt when there is
 * only one requirement or none. CheckIfValid applies the same matching and count rules without
 * touching the UI, and IsShowing stops Show from rebuilding while the prompt is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

[DisallowMultipleComponent]
public class ShopUnlockConditionPrompt : MonoBehaviour
{
    [SerializeField]
    [Header("Asset Dependencies")]
    ShopUnlockConditionCheckbox _conditionCheckboxPrefab;

    [SerializeField]
    [Header("Local Dependencies")]
    Animator _animator;

    [SerializeField] TMP_Text _unlockConditionDescriptionText;
    [SerializeField] Transform _conditionsCheckboxParentTransform;

    /// <summary>
    /// Rows created by the last Show, tracked so that the next Show can destroy them before
    /// building new ones.
    /// </summary>
    readonly List<ShopUnlockConditionCheckbox> _activeConditionCheckboxes = new List<ShopUnlockConditionCheckbox>();

    public bool IsShowing { get; private set; }

    /// <summary>
    /// Member names must equal the condition classes' Type.Name exactly, because FindMatchingEnum
    /// compares strings. Renaming either side makes that condition fall back to None, and the
    /// prompt then hides.
    /// </summary>
    enum ConditionTypeID
    {
        None = -1,
        ScriptableCondition_HasHighestOwnedWeaponInList,
        ScriptableCondition_HasSaveVictimOnLevel,
        ScriptableCondition_WinRunUsingSpecificCharacters
    }

    /// <summary>
    /// Needs a non-empty UnlockConditions list, since only element 0 is read and indexing an empty
    /// list throws. While IsShowing is true, it returns without changing anything.
    /// </summary>
    public void Show(string unlockConditionDescription, 
        IReadOnlyList<ScriptableCondition> UnlockConditions
        )
    {

        if (IsShowing == true)
        {
            return;
        }

        // Old rows are cleared first, so rows from a previous item never mix with the new ones.
        ClearAllActiveConditionCheckboxes();
        PopulateConditionCheckboxes(UnlockConditions);

        // The description is written even when population has just hidden the prompt through
        // HideImmediate.
        _unlockConditionDescriptionText.text = "";
        _unlockConditionDescriptionText.text = unlockConditionDescription.Localize();
    }

    /// <summary>
    /// Destroy removes each row at the end of the frame, but the list is emptied at once, so new
    /// rows are tracked separately from the ones being destroyed.
    /// </summary>
    void ClearAllActiveConditionCheckboxes()
    {
        foreach (ShopUnlockConditionCheckbox checkbox in _activeConditionCheckboxes)
        {
            Destroy(checkbox.gameObject);
        }
        _activeConditionCheckboxes.Clear();
    }

    void PopulateConditionCheckboxes(
        IReadOnlyList<ScriptableCondition> UnlockConditions
        )
    {

        // Type.Name is the class name without its namespace, so a subclass of a known condition
        // has its own name and maps to None.
        ConditionTypeID matchedConditionType = FindMatchingEnum(UnlockConditions[0].GetType().Name);
        Debug.Log(UnlockConditions[0].GetType().Name + ", " + matchedConditionType);

        switch (matchedConditionType)
        {
            // Unknown condition class: the prompt is deactivated without the outro animation.
            case ConditionTypeID.None:
                HideImmediate();
                return;

            case ConditionTypeID.ScriptableCondition_HasHighestOwnedWeaponInList:
                WeaponLevelCondition(UnlockConditions);
                return;

            case ConditionTypeID.ScriptableCondition_WinRunUsingSpecificCharacters:
                WinUsingCharacterCondition(UnlockConditions);
                return;

            case ConditionTypeID.ScriptableCondition_HasSaveVictimOnLevel:
                LevelVictimSaveCondition(UnlockConditions);
                return;
        }

    }

    /// <summary>
    /// A single weapon, or none, is not shown as a list; the prompt hides instead. Otherwise each
    /// weapon gets a row ticked by IsWeaponMaxedOut, and Activate shows the prompt.
    /// </summary>
    void WeaponLevelCondition (IReadOnlyList<ScriptableCondition> UnlockConditions)
    {
        ScriptableCondition_HasHighestOwnedWeaponInList conditionClass = UnlockConditions[0] as ScriptableCondition_HasHighestOwnedWeaponInList;

        IReadOnlyList<WeaponData> crucialWeaponsList = conditionClass.WeaponData;

        if (crucialWeaponsList.Count <= 1)
        {   
            HideImmediate();
            return;
        }

        foreach (WeaponData source in crucialWeaponsList)
        {
            ShopUnlockConditionCheckbox instanced = 
                Instantiate(_conditionCheckboxPrefab, _conditionsCheckboxParentTransform);

            instanced.SetInfo(
                source.WeaponName,
                conditionClass.IsWeaponMaxedOut(source)
            );
            // Rows are activated explicitly, so an inactive prefab still produces visible rows.
            instanced.gameObject.SetActive(true);
            _activeConditionCheckboxes.Add(instanced);
        }
        Activate();
    }

    /// <summary>
    /// Each requirement's character ID is looked up in CharacterDataContainer.AllData by a linear
    /// scan. The first match supplies the shop name, and an ID with no match gets a row with an
    /// empty label.
    /// </summary>
    void WinUsingCharacterCondition (IReadOnlyList<ScriptableCondition> UnlockConditions)
    {
        ScriptableCondition_WinRunUsingSpecificCharacters conditionClass = UnlockConditions[0] as ScriptableCondition_WinRunUsingSpecificCharacters;

        IReadOnlyCollection<ScriptableCondition_WinRunUsingSpecificCharacters.CharacterWinRequirement> requirements
            = conditionClass.CharacterWinData;
        IReadOnlyList<CharacterData> allCharacterData = CharacterDataContainer.AllData;

        if (requirements.Count <= 1)
        {   
            HideImmediate();
            return;
        }

        foreach (ScriptableCondition_WinRunUsingSpecificCharacters.CharacterWinRequirement source in requirements)
        {
            string charName = "";
            foreach (CharacterData data in allCharacterData)
            {
                if (data.CharacterID == source.character)
                {
                    charName = data.ShopName;
                    break;
                }
            }

            ShopUnlockConditionCheckbox instanced = 
                Instantiate(_conditionCheckboxPrefab, _conditionsCheckboxParentTransform);

            instanced.SetInfo(
                charName,
                conditionClass.IsCharacterRunFulfilled(source)
            );
            instanced.gameObject.SetActive(true);
            _activeConditionCheckboxes.Add(instanced);
        }
        Activate();
    }

    /// <summary>
    /// Each level's row is ticked from the player's persistence stats for its LevelId, not from the
    /// condition object.
    /// </summary>
    void LevelVictimSaveCondition (IReadOnlyList<ScriptableCondition> UnlockConditions)
    {
        ScriptableCondition_HasSaveVictimOnLevel conditionClass = UnlockConditions[0] as ScriptableCondition_HasSaveVictimOnLevel;

        IReadOnlyCollection<LevelData> requirements
            = conditionClass.LevelData;
        IReadOnlyList<CharacterData> allCharacterData = CharacterDataContainer.AllData;

        if (requirements.Count <= 1)
        {   
            HideImmediate();
            return;
        }

        foreach (LevelData source in requirements)
        {
            ShopUnlockConditionCheckbox instanced = 
                Instantiate(_conditionCheckboxPrefab, _conditionsCheckboxParentTransform);

            instanced.SetInfo(
                source.LevelName,
                CalveDex.Managers.GameplayManager.GetPlayerPersistenceStats()
                .GetHasSaveVictimOnLevel(source.LevelId)
            );
            instanced.gameObject.SetActive(true);
            _activeConditionCheckboxes.Add(instanced);
        }
        Activate();
    }

    // Called at the end of the hide animation
    public void OnHideAnimationFinished()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restarting IntroPrompt on layer 0 at normalized time 0 replays it from the beginning, even
    /// if it was mid-animation.
    /// </summary>
    public void Activate()
    {
        gameObject.SetActive(true);
        _animator.Play("IntroPrompt", 0, 0);
        IsShowing = true;
    }

    /// <summary>
    /// IsShowing turns false at once, so Show can rebuild the prompt while the outro is still
    /// playing. The object stays active until OnHideAnimationFinished runs.
    /// </summary>
    public void Hide()
    {
        if (IsShowing == false)
        {
            return;
        }

        _animator.Play("OutroPrompt");
        IsShowing = false;
    }

    /// <summary>
    /// Skips the outro: the object is deactivated at once, without waiting for
    /// OnHideAnimationFinished.
    /// </summary>
    public void HideImmediate()
    {
        gameObject.SetActive(false);
        IsShowing = false;
    }

    /// <summary>
    /// Walks every ConditionTypeID value and compares the given name to each member name with
    /// ordinal string equality; no match returns None. For example,
    /// "ScriptableCondition_HasSaveVictimOnLevel" returns that member, and any unlisted class name
    /// returns None.
    /// </summary>
    ConditionTypeID FindMatchingEnum (string conditionName)
    {
        foreach (ConditionTypeID ID in Enum.GetValues(typeof(ConditionTypeID)))
        {
            if (String.Equals(conditionName, Enum.GetName(typeof(ConditionTypeID), ID)))
                return ID;
        }

        return ConditionTypeID.None;
    }


    #region EDITOR HELPERS
    /// <summary>
    /// Fills the Animator from the same object when it is left unassigned.
    /// </summary>
    void OnValidate()
    {
        if (_animator == null)
            _animator = GetComponent<Animator>();
    }
    #endregion

    /// <summary>
    /// Checks if the first ScriptableCondition in the list is a known condition type
    /// with more than 1 requirement, indicating it's worth showing the Unlock Prompt.
    /// </summary>
    /// <param name="UnlockConditions">The unlock conditions of the shop item.</param>
    /// <returns>True if the Unlock Prompt should be shown.</returns>
    public bool CheckIfValid(
        IReadOnlyList<ScriptableCondition> UnlockConditions
        )
    {
        // Like Show, this reads element 0 and throws on an empty list. Its three count checks must
        // stay the same as the builders', or it will report a prompt as valid that Show then
        // hides.
        ConditionTypeID matchedConditionType = FindMatchingEnum(UnlockConditions[0].GetType().Name);

        if (matchedConditionType == ConditionTypeID.None)
        {
            return false;
        }

        if (matchedConditionType == ConditionTypeID.ScriptableCondition_HasHighestOwnedWeaponInList)
        {
            ScriptableCondition_HasHighestOwnedWeaponInList conditionClass = UnlockConditions[0] as ScriptableCondition_HasHighestOwnedWeaponInList;

            IReadOnlyList<WeaponData> crucialWeaponsList = conditionClass.WeaponData;

            if (crucialWeaponsList.Count <= 1)
            {
                return false;
            }
        }

        if (matchedConditionType == ConditionTypeID.ScriptableCondition_WinRunUsingSpecificCharacters)
        {
            ScriptableCondition_WinRunUsingSpecificCharacters conditionClass = UnlockConditions[0] as ScriptableCondition_WinRunUsingSpecificCharacters;

            IReadOnlyCollection<ScriptableCondition_WinRunUsingSpecificCharacters.CharacterWinRequirement> requirements
                = conditionClass.CharacterWinData;
            IReadOnlyList<CharacterData> allCharacterData = CharacterDataContainer.AllData;

            if (requirements.Count <= 1)
            {   
                return false;
            }
        }

        if (matchedConditionType == ConditionTypeID.ScriptableCondition_HasSaveVictimOnLevel)
        {
            ScriptableCondition_HasSaveVictimOnLevel conditionClass = UnlockConditions[0] as ScriptableCondition_HasSaveVictimOnLevel;

            var requirements = conditionClass.LevelData;
            IReadOnlyList<CharacterData> allCharacterData = CharacterDataContainer.AllData;

            if (requirements.Count <= 1)
            {   
                return false;
            }
        }

        return true;
    }
}
