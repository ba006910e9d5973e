/*
 * Lets the player set nightmare-mode options for the current run. On enable it copies each
 * setting's current value from CurrentRunNightmareModeData into a dictionary keyed by the
 * setting's reflected field, builds one toggle or rank row per setting sorted by name, and selects
 * the first row. Each row change comes back through a callback that updates the dictionary and
 * calls SetItemsDisplaysValue, which re-enables every row, greys out rows that clash with any
 * nonzero setting, relinks up/down navigation around them and pushes the values into the rows.
 * Update feeds the side panel with whichever row is selected. The dictionary is written back by
 * reflection only on leaving, with clashing settings forced to zero, and OnDisable destroys the
 * rows so the next enable starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;

[DisallowMultipleComponent]
public class NightmareModeScreen : MonoBehaviour
{
    [SerializeField]
    [Header("Scene Dependencies")]
    private ScreensManager _screensManager;
    
    [SerializeField]
    [Header("Asset Dependencies")]
    private NightmareModeSettingsItemToggleDisplay _settingsItemToggleDisplayPrefab;

    [SerializeField]
    private NightmareModeSettingsItemRankDisplay _settingsItemRankDisplayPrefab;

    [SerializeField]
    [Header("Local Dependencies")]
    private NightmareModeSideDisplay _sideDisplay;

    [SerializeField]
    private Transform _settingsItemParentTransform;
    
    [SerializeField]
    private Animator _animator;

    /// <summary>
    /// Hash of the animator's "Enabled" bool, set true in OnEnable and false in OnDisable.
    /// </summary>
    private static readonly int ANIMATOR_ENABLED = Animator.StringToHash("Enabled");
    
    /// <summary>
    /// Rows in creation order, which is sorted by setting name; navigation and value refresh both
    /// walk this list, so its order is the up/down order on screen.
    /// </summary>
    private readonly List<NightmareModeSettingsItemDisplay> _settingsItemDisplays = new();
    /// <summary>
    /// Working copy of every setting's value: bools are stored as 0 or 1, ranks as 0 to 3 as
    /// produced by the rank rows. Nothing reaches the run data until ApplySettingsValues.
    /// </summary>
    private readonly Dictionary<FieldInfo, uint> _nightmareModeSettingsValues = new();
    /// <summary>
    /// Last selected object that belonged to a settings row; Update compares against it so the side
    /// panel is refreshed only when the selection moves.
    /// </summary>
    private GameObject _lastSelectedGameObject;

    private void OnEnable()
    {
        // Values must be loaded before the rows are refreshed, because SetItemsDisplaysValue
        // indexes the dictionary for every setting and a missing field would throw
        // KeyNotFoundException.
        InitializeSettingsValues();        
        PopulateSettingsItemsDisplay();
        
        SetItemsDisplaysValue();
        SetupNavigation(_settingsItemDisplays);
        
        InputManager.Instance.PInput.UI.Cancel.performed += Cancel_performed;

        // Clearing this makes Update treat the first row's selection as new, so the side panel
        // shows that row on the first frame.
        _lastSelectedGameObject = null;
        // Needs at least one setting; with an empty list, indexing [0] throws
        // ArgumentOutOfRangeException.
        EventSystem.current.SetSelectedGameObject(_settingsItemDisplays[0].Selectable.gameObject);
        
        _animator.SetBool(ANIMATOR_ENABLED, true);
    }

    /// <summary>
    /// Rebuilds the dictionary from the run data: a true bool field becomes 1 and false becomes 0,
    /// a uint field is copied unchanged, and any other field type throws NotImplementedException.
    /// Dictionary.Add throws if two settings data share the same field.
    /// </summary>
    private void InitializeSettingsValues()
    {
        _nightmareModeSettingsValues.Clear();
        foreach (var settingsData 
                 in NightmareModeData.Get().AllSettingsData)
        {            
            var fieldInfo = settingsData.NightmareModeSettingsField;            
            var fieldType = fieldInfo.FieldType;
                        
            if (fieldType == typeof(bool))
            {
                var currentValue = (bool)fieldInfo.GetValue(CurrentRunNightmareModeData.Get());                
                _nightmareModeSettingsValues.Add(fieldInfo, (uint)(currentValue ? 1 : 0));
            }
            else if (fieldType == typeof(uint))
            {                
                var currentValue = (uint)fieldInfo.GetValue(CurrentRunNightmareModeData.Get());               
                _nightmareModeSettingsValues.Add(fieldInfo, currentValue);
            }
            else
            {
                throw new NotImplementedException();
            }
        }
    }

    /// <summary>
    /// Instantiates one row per setting, ordered by Name, using the toggle prefab for bool fields
    /// and the rank prefab for uint fields, and hands each row the matching callback. Rows are
    /// appended, so the list must be empty beforehand; OnDisable clears it.
    /// </summary>
    private void PopulateSettingsItemsDisplay()
    {
        foreach (var settingsData in NightmareModeData.Get().AllSettingsData.OrderBy(data=>data.Name))
        {
            var fieldType = settingsData.NightmareModeSettingsField.FieldType;

            if (fieldType == typeof(bool))
            {
                var settingsItemDisplay = Instantiate(_settingsItemToggleDisplayPrefab, _settingsItemParentTransform);
                settingsItemDisplay.Initialize(settingsData, OnToggleValueChangedCallback);

                _settingsItemDisplays.Add(settingsItemDisplay);
            }
            else if (fieldType == typeof(uint))
            {
                var settingsItemDisplay = Instantiate(_settingsItemRankDisplayPrefab, _settingsItemParentTransform);
                settingsItemDisplay.Initialize(settingsData, OnRankValueChangedCallback);

                _settingsItemDisplays.Add(settingsItemDisplay);
            }
            else
            {
                throw new NotImplementedException();
            }
        }
    }

    /// <summary>
    /// Stores true as 1 and false as 0, then refreshes every row, since turning a setting on or off
    /// can change which other rows are greyed out.
    /// </summary>
    private void OnToggleValueChangedCallback(NightmareModeSettingsItemToggleDisplay settingsItemDisplay, bool value)
    {
        var settingsData = settingsItemDisplay.Data;
        _nightmareModeSettingsValues[settingsData.NightmareModeSettingsField] = (uint)(value ? 1 : 0);

        SetItemsDisplaysValue();
    }

    /// <summary>
    /// Any rank above 0 counts as active, so moving from 0 to 1 greys out the setting's
    /// incompatible rows and moving back to 0 frees them.
    /// </summary>
    private void OnRankValueChangedCallback(NightmareModeSettingsItemRankDisplay settingsItemDisplay, uint value)
    {
        var settingsData = settingsItemDisplay.Data;
        _nightmareModeSettingsValues[settingsData.NightmareModeSettingsField] = value;
        
        SetItemsDisplaysValue();
    }

    private void SetItemsDisplaysValue()
    {        
        // Enable all settings
        foreach (var settingsItemDisplay in _settingsItemDisplays)
        {
            // Resetting every row first is what re-enables a row whose only clashing setting was
            // just turned off; without this, greyed rows would stay greyed.
            settingsItemDisplay.SetEnabled(true);
        }
        
        // Find the activated settings to disable their incompatible options
        foreach (var settingsData in NightmareModeData.Get().AllSettingsData)
        {
            var fieldInfo = settingsData.NightmareModeSettingsField;            
            var currentValue = _nightmareModeSettingsValues[fieldInfo];
            
            // A value of 0 means the setting is off, so it imposes no restrictions.
            if (currentValue == 0)
            {
                continue;
            }
                
            DisableIncompatibleSettings(settingsData);
        }

        // Rebuilt after enabling and disabling because navigation skips rows whose Selectable is
        // not interactable.
        SetupNavigation(_settingsItemDisplays);
        
        // Set the values of the display
        foreach (var settingsItemDisplay in _settingsItemDisplays)
        {
            var settingsFieldInfo = settingsItemDisplay.Data.NightmareModeSettingsField;
            
            // Greyed rows still show their stored value; the dictionary keeps it until
            // ApplySettingsValues forces those settings to zero.
            if (settingsItemDisplay is NightmareModeSettingsItemToggleDisplay itemToggleDisplay)
            {                
                itemToggleDisplay.SetValue(_nightmareModeSettingsValues[settingsFieldInfo] != 0);
            }
            else if (settingsItemDisplay is NightmareModeSettingsItemRankDisplay itemRankDisplay)
            {                
                itemRankDisplay.SetValue(_nightmareModeSettingsValues[settingsFieldInfo]);
            }
            else
            {
                throw new NotImplementedException();
            }
        }
    }

    /// <summary>
    /// Maps each incompatible id to its settings data, then to the row holding that same data
    /// instance; First throws InvalidOperationException if a data has no row. The query is lazy, so
    /// the lookups run inside the foreach.
    /// </summary>
    private void DisableIncompatibleSettings(NightmareModeSettingsData settingsData)
    {
        var incompatibleDisplaysToDisable = settingsData.IncompatibleNightmareModeIds
            .Select(id => NightmareModeData.Get().FindSettingsData(id))
            .Select(data => _settingsItemDisplays.First(
                display => display.Data == data));
                
        
        foreach (var displayToDisable in incompatibleDisplaysToDisable)
        {
            displayToDisable.SetEnabled(false);
        }
    }

    /// <summary>
    /// Links each row's up and down to the nearest interactable row above and below, and uses null
    /// at the ends, so navigation does not wrap. For rows A, B and C with B not interactable, A's
    /// down becomes C and C's up becomes A.
    /// </summary>
    private void SetupNavigation(IReadOnlyList<NightmareModeSettingsItemDisplay> itemDisplays)
    {
        for (var currentDisplayIndex = 0; currentDisplayIndex < itemDisplays.Count; currentDisplayIndex++)
        {
            var selectable = itemDisplays[currentDisplayIndex].Selectable;
            var navigation = selectable.navigation;

            var selectableDisplay_Previous = FindSelectableDisplay_Previous(itemDisplays, currentDisplayIndex);
            var selectableDisplay_Next = FindSelectableDisplay_Next(itemDisplays, currentDisplayIndex);

            navigation.selectOnUp = selectableDisplay_Previous != null ? selectableDisplay_Previous.Selectable : null;
            navigation.selectOnDown = selectableDisplay_Next != null ? selectableDisplay_Next.Selectable : null;

            selectable.navigation = navigation;
        }
    }

    /// <summary>
    /// Scans back from index - 1 to 0 and returns the first row whose Selectable is interactable,
    /// or null if there is none.
    /// </summary>
    private NightmareModeSettingsItemDisplay FindSelectableDisplay_Previous(IReadOnlyList<NightmareModeSettingsItemDisplay> itemDisplays, int index)
    {
        for (var i = index - 1; i >= 0; i--)
        {
            var settingsItemDisplay = itemDisplays[i];
            
            if (settingsItemDisplay.Selectable.interactable)
            {
                return settingsItemDisplay;
            }
        }

        return null;
    }

    /// <summary>
    /// Scans forward from index + 1 to the end and returns the first interactable row, or null.
    /// </summary>
    private NightmareModeSettingsItemDisplay FindSelectableDisplay_Next(IReadOnlyList<NightmareModeSettingsItemDisplay> itemDisplays, int index)
    {
        for (var i = index + 1; i < itemDisplays.Count; i++)
        {
            var settingsItemDisplay = itemDisplays[i];
            
            if (settingsItemDisplay.Selectable.interactable)
            {
                return settingsItemDisplay;
            }
        }

        return null;
    }

    private void Update()
    {
        var currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        // A null selection is ignored, so the side panel keeps showing the last row.
        if (currentSelectedGameObject != _lastSelectedGameObject && currentSelectedGameObject != null)
        {
            DispatchSelectionUpdated(currentSelectedGameObject);
        }
    }

    private void DispatchSelectionUpdated(GameObject currentSelectedGameObject)
    {
        // Finds the owning row by walking up from the selected object. A selection outside any row
        // leaves _lastSelectedGameObject unchanged, so it is checked again every frame.
        var settingsItemDisplay = currentSelectedGameObject.GetComponentInParent<NightmareModeSettingsItemDisplay>();

        if (settingsItemDisplay != null)
        {
            var settingsData = settingsItemDisplay.Data;
            _sideDisplay.SetValues(settingsData);

            _lastSelectedGameObject = currentSelectedGameObject;
        }
    }

    private void Cancel_performed(InputAction.CallbackContext ctx)
    {   
        if (ctx.performed)
        {
            GoBackToPreviousScreen();
        }
    }

    /// <summary>
    /// Turns on the toggle row that was last selected, through the normal callback path; if that
    /// row is a rank row, GetComponentInParent finds no toggle and nothing happens.
    /// </summary>
    public void SelectNightmareMouse()
    {
        var settingsItemDisplay = _lastSelectedGameObject.GetComponentInParent<NightmareModeSettingsItemToggleDisplay>();

        if (settingsItemDisplay != null)
        {
            settingsItemDisplay.OnToggleValueChanged(true);
        }
    }

    /// <summary>
    /// Plays the back sound, commits the working values to the run data, then switches to the level
    /// select screen.
    /// </summary>
    public void GoBackToPreviousScreen()
    {
        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);
        
        ApplySettingsValues();
        _screensManager.ActivateScreen(ScreenID.LevelSelect);
    }

    /// <summary>
    /// Writes every dictionary value into CurrentRunNightmareModeData, then zeroes each setting
    /// that some enabled setting lists as incompatible.
    /// </summary>
    private void ApplySettingsValues()
    {
        var settingsToDisable = new HashSet<NightmareModeSettingsData>();
        foreach (var settingsData in NightmareModeData.Get().AllSettingsData)
        {            
            var fieldInfo = settingsData.NightmareModeSettingsField;            
            var fieldType = fieldInfo.FieldType;
            
            // Settings whose field is absent from the dictionary are left untouched in the run
            // data.
            if (!_nightmareModeSettingsValues.TryGetValue(fieldInfo, out var value))
            {
                continue;
            }

            var isSettingEnabled = value != 0;
            
            if (fieldType == typeof(bool))
            {
                fieldInfo.SetValue(CurrentRunNightmareModeData.Get(), isSettingEnabled);
            }
            else if (fieldType == typeof(uint))
            {
                // Rank settings also carry a float modifier property, which is written together
                // with the rank so the two stay in step.
                var fieldPropertyInfo = settingsData.NightmareModeSettingsRankModifierProperty;
                
                var valueModifier = GetRankModifierValue(settingsData, value);                
                
                fieldInfo.SetValue(CurrentRunNightmareModeData.Get(), value);
                fieldPropertyInfo.SetValue(CurrentRunNightmareModeData.Get(), valueModifier);
            }
            else
            {
                throw new NotImplementedException();
            }

            // Incompatible settings go into a HashSet, so a setting named by several enabled
            // settings is zeroed only once.
            if (isSettingEnabled)
            {                
                var incompatibleSettingsToDisable = settingsData.IncompatibleNightmareModeIds.Select(
                    id => NightmareModeData.Get().FindSettingsData(id));

                foreach (var settingsDataToDisable in incompatibleSettingsToDisable)
                {
                    settingsToDisable.Add(settingsDataToDisable);
                }
            }
        }
        
        // Because this runs after the loop, the forced zero wins wherever the clashing setting
        // falls in AllSettingsData. If A is on and lists B, and B holds rank 2, B is first written
        // as 2 with its Rank2 modifier and then reset to 0 and 0f here.
        ForceDisableSettings(settingsToDisable);
    }

    /// <summary>
    /// Sets bool settings to false, and sets rank settings to 0 with a modifier of 0f.
    /// </summary>
    private void ForceDisableSettings(IEnumerable<NightmareModeSettingsData> settingsToDisable)
    {
        foreach (var settingsData in settingsToDisable)
        {
            var fieldInfo = settingsData.NightmareModeSettingsField;
            var fieldType = fieldInfo.FieldType;

            if (fieldType == typeof(bool))
            {
                fieldInfo.SetValue(CurrentRunNightmareModeData.Get(), false);
            }
            else if (fieldType == typeof(uint))
            {
                var fieldPropertyInfo = settingsData.NightmareModeSettingsRankModifierProperty;
                
                fieldInfo.SetValue(CurrentRunNightmareModeData.Get(), 0u);
                fieldPropertyInfo.SetValue(CurrentRunNightmareModeData.Get(), 0f);
            }
            else
            {
                throw new NotImplementedException();
            }
        }
    }
    
    /// <summary>
    /// Rank 0 gives 0f and ranks 1 to 3 give Rank1ModifierValue to Rank3ModifierValue; any other
    /// rank throws ArgumentOutOfRangeException.
    /// </summary>
    private float GetRankModifierValue(NightmareModeSettingsData settingsData, uint rankValue)
    {
        var valueModifier = rankValue switch
        {
            0 => 0f,
            1 => settingsData.Rank1ModifierValue,
            2 => settingsData.Rank2ModifierValue,
            3 => settingsData.Rank3ModifierValue,
            _ => throw new ArgumentOutOfRangeException()
        };

        return valueModifier;
    }
    
    private void OnDisable()
    {
        // The rows are destroyed and the list cleared so the next OnEnable, which appends new
        // rows, does not duplicate them.
        foreach (var settingsItemDisplay in _settingsItemDisplays)
        {
            Destroy(settingsItemDisplay.gameObject);
        }

        _settingsItemDisplays.Clear();
        
        // Matches the subscription in OnEnable, so a disabled screen does not react to cancel.
        InputManager.Instance.PInput.UI.Cancel.performed -= Cancel_performed;

        _animator.SetBool(ANIMATOR_ENABLED, false);
    }
}
