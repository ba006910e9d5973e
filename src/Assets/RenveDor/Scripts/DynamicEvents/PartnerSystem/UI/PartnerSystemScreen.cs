/*
 * Runs the partner selection screen. Each enable builds one row per loaded partner, syncs the
 * toggles with the current run's equipped partners, wires up/down navigation, hooks the UI cancel
 * action and selects the first row; each disable destroys the rows and unhooks cancel. A toggle
 * change flows from a row into OnToggleValueChangedCallback, which edits CurrentRunPartnerData's
 * list and then redraws every row and the side display's equipped slots. Update polls the
 * EventSystem selection so the side display shows the highlighted row's details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;




using CalveDex.Managers;


[DisallowMultipleComponent]
public class PartnerSystemScreen : MonoBehaviour
{
    [Header("Scene Dependencies")]
    [SerializeField]
    private ScreensManager _screensManager;
    [Header("Asset Dependencies")]
    [SerializeField]
    private PartnerSystemItemDisplay _itemDisplayPrefab;
    [SerializeField]
    [Header("Local Dependencies")]
    private PartnerSystemSideDisplay _sideDisplay;
    [SerializeField]
    private Transform _settingsItemParentTransform;
    [SerializeField]
    private Animator _animator;

    private List<PartnerData> _partnerDatas = new List<PartnerData>();
    private readonly List<PartnerSystemItemDisplay> _itemDisplays = new List<PartnerSystemItemDisplay>();
    /// <summary>
    /// Holds the last selected object that belonged to a row; Update compares against it each frame
    /// so the side display is refreshed only when the highlighted row changes.
    /// </summary>
    private GameObject _lastSelectedGameObject;
    
    private static readonly int ANIMATOR_ENABLED = Animator.StringToHash("Enabled");

    private void OnEnable()
    {
        PopulateSettingsItemsDisplay();
        SetItemsDisplaysValue();
        
        SetupNavigation();

        InputManager.Instance.PInput.UI.Cancel.performed += Cancel_performed;

        // Clearing the remembered selection makes the next Update treat the first row as a new
        // selection and fill the side display. The first row must exist, so at least one partner
        // asset has to be loaded.
        _lastSelectedGameObject = null;
        EventSystem.current.SetSelectedGameObject(_itemDisplays[0].Selectable.gameObject);

        _animator.SetBool(ANIMATOR_ENABLED, true);
    }

    private void OnDisable()
    {
        foreach (PartnerSystemItemDisplay itemDisplay in _itemDisplays)
        {
            // Rows are destroyed on disable and rebuilt on enable, so each opening reflects
            // freshly read partner data.
            Destroy(itemDisplay.gameObject);
        }
        _itemDisplays.Clear();

        InputManager.Instance.PInput.UI.Cancel.performed -= Cancel_performed;

        _animator.SetBool(ANIMATOR_ENABLED, false);
    }

    private void PopulateSettingsItemsDisplay()
    {
        _partnerDatas = PartnerSystemData.Get().AllSettingsData.ToList();

        foreach (PartnerData partnerData in _partnerDatas)
        {
            PartnerSystemItemDisplay itemDisplay = Instantiate(_itemDisplayPrefab, _settingsItemParentTransform);
            itemDisplay.Initialize(partnerData, OnToggleValueChangedCallback);
            
            _itemDisplays.Add(itemDisplay);
        }

    }

    private void OnToggleValueChangedCallback(PartnerSystemItemDisplay itemDisplay, bool value)
    {
        PartnerData partnerData = itemDisplay.Data;
        CurrentRunPartnerData currentRunPartnerData = CurrentRunPartnerData.Get();

        // Locked partners and the partner that is the currently played character are ignored
        // entirely.
        if (!partnerData.IsUnlocked || IsPartnerCurrentlyEquippedCharacter(partnerData)) return;
        
        // A partner is added only when it is switched on, not already present and fewer than three
        // are equipped. For example, with three equipped, switching on a fourth adds nothing, and
        // the redraw below sets its toggle back to off.
        if (!currentRunPartnerData.PartnerDatas.Contains(partnerData) && currentRunPartnerData.PartnerDatas.Count < 3)
        {
            if (value)
            {
                currentRunPartnerData.PartnerDatas.Add(partnerData);
            }
        }

        if (currentRunPartnerData.PartnerDatas.Contains(partnerData) && !value)
        {
            currentRunPartnerData.PartnerDatas.Remove(partnerData);
        }

        // Redraws from the list rather than from the toggle's own value, so rejected changes are
        // visually undone.
        SetItemsDisplaysValue();
    }

    private void SetItemsDisplaysValue()
    {
        CurrentRunPartnerData currentRunPartnerData = CurrentRunPartnerData.Get();
        
        foreach (PartnerSystemItemDisplay itemDisplay in _itemDisplays)
        {
            // Every row is first reset to the default look, with the toggle icon shown and the
            // info panel hidden, before the special cases below override it.
            itemDisplay.ToggleImage.gameObject.SetActive(true);
            itemDisplay.ItemInfoText.transform.parent.gameObject.SetActive(false);

            itemDisplay.SetValue(currentRunPartnerData.PartnerDatas.Contains(itemDisplay.Data));

            if (!itemDisplay.Data.IsUnlocked)
            {
                itemDisplay.ToggleImage.gameObject.SetActive(false);
            }

            // The partner matching the played character shows its info panel in place of the
            // toggle icon.
            if (IsPartnerCurrentlyEquippedCharacter(itemDisplay.Data))
            {
                itemDisplay.ToggleImage.gameObject.SetActive(false);
                itemDisplay.ItemInfoText.transform.parent.gameObject.SetActive(true);
            }
        }
        _sideDisplay.SetEquippedPartners(currentRunPartnerData.PartnerDatas);
    }

    public void SelectPartnerMouse()
    {
        PartnerSystemItemDisplay itemDisplay =_lastSelectedGameObject.GetComponentInParent<PartnerSystemItemDisplay>();
        if (itemDisplay != null)
        {
            itemDisplay.OnToggleValueChanged(true);
        }
    }

    private bool IsPartnerCurrentlyEquippedCharacter(PartnerData partnerData)
    {
        if (partnerData.PlayableCharacterData == null)
        {
            return false;
        }
        
        return GameplayManager.CurrentCharacterData.CharacterID == partnerData.PlayableCharacterData.CharacterID;
    }
    
    /// <summary>
    /// Links each row's up/down navigation to the nearest interactable row above and below,
    /// skipping rows that are not interactable. The first and last rows get no up or down target,
    /// so navigation does not wrap. Interactability is read once per enable.
    /// </summary>
    private void SetupNavigation()
    {
        for (int i = 0; i < _itemDisplays.Count; i++)
        {
            Selectable selectable = _itemDisplays[i].Selectable;
            Navigation selectableNav = selectable.navigation;
            
            PartnerSystemItemDisplay prevDisplay = FindSelectableDisplay_Previous(_itemDisplays, i);
            PartnerSystemItemDisplay nextDisplay = FindSelectableDisplay_Next(_itemDisplays, i);

            selectableNav.selectOnUp = prevDisplay != null ? prevDisplay.Selectable : null;
            selectableNav.selectOnDown = nextDisplay != null ? nextDisplay.Selectable : null;

            selectable.navigation = selectableNav;
        }
    }

    private PartnerSystemItemDisplay FindSelectableDisplay_Previous(IReadOnlyList<PartnerSystemItemDisplay> itemDisplays, int index)
    {
        for (int i = index - 1; i >= 0; i--)
        {
            PartnerSystemItemDisplay display = itemDisplays[i];
            if (display.Selectable.interactable)
            {
                return display;
            }
        }

        return null;
    }
    
    private PartnerSystemItemDisplay FindSelectableDisplay_Next(IReadOnlyList<PartnerSystemItemDisplay> itemDisplays, int index)
    {
        for (int i = index + 1; i < itemDisplays.Count; i++)
        {
            PartnerSystemItemDisplay display = itemDisplays[i];
            if (display.Selectable.interactable)
            {
                return display;
            }
        }

        return null;
    }
    
    private void Update()
    {
        GameObject currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        // A null selection is ignored, so clicking empty space keeps the side display on the last
        // row.
        if (currentSelectedGameObject != _lastSelectedGameObject && currentSelectedGameObject != null)
        {
            DispatchSelectionUpdated(currentSelectedGameObject);
        }
    }

    private void DispatchSelectionUpdated(GameObject currentSelectedGameObject)
    {
        PartnerSystemItemDisplay itemDisplay = currentSelectedGameObject.GetComponentInParent<PartnerSystemItemDisplay>();
        if (itemDisplay != null)
        {
            PartnerData partnerData = itemDisplay.Data;
            _sideDisplay.SetValues(partnerData);

            // Only selections inside a row are remembered. Selecting anything else leaves the
            // previous value, so Update retries the lookup each frame until a row is selected
            // again.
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
    
    public void GoBackToPreviousScreen()
    {
        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);

        _screensManager.ActivateScreen(ScreenID.LevelSelect);
    }
}
