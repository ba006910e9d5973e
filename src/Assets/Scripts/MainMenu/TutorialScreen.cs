/*
 * Lists the unlocked tutorials as buttons and shows the selected one's name, description, icon,
 * key hints and video. On enable it registers itself as
 * UtilityManager.Services.tutorialScreenInstance, which each TutorialScreenItem calls when
 * selected. It also subscribes Cancel and Move. On disable it destroys the spawned items and
 * resets _index. With a ScreensManager, items are built on every enable and Cancel returns to the
 * title screen. Without one, items are built only from the second enable on, and Cancel hides this
 * object and sets the pause menu's default selection.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using MoreMountains.Feedbacks;
using UnityEngine.Video;
using Image = UnityEngine.UI.Image;
using CalveDex;

public class TutorialScreen : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake if left empty, and used as the canvas world camera.
    /// </summary>
    [SerializeField] private Camera _camera;
    [SerializeField] private Canvas _canvas;
    [SerializeField] VideoPlayer videoplayer = null;
    [SerializeField] private Animator fadeInAnimator = null;
    public ScreensManager screenManager;
    public GameObject tutorialItemObj;
    public Transform tutorialItemContent;
    public TextMeshProUGUI tutorialNameText;
    public TextMeshProUGUI tutorialDescriptionText;
    public Image tutorialIcon;
    public GameObject specialAttackKeybindings;
    public GameObject movementKeybindings;
    public List<TutorialScreenItem> tutorialItemList;

    /// <summary>
    /// Matters only when screenManager is null. It is false on the first OnEnable, so that enable
    /// builds no items, and it stays true afterwards.
    /// </summary>
    private bool canActivate;

    private CharacterControls CharacterControls => InputManager.Instance.PInput;
    /// <summary>
    /// Position in tutorialItemList that SetGamepadDefaultSelected selects; Move_performed updates
    /// it and OnDisable resets it to 0.
    /// </summary>
    public int _index { get; set; }

    #region Events
    
    private void Awake()
    {
        ResolveDependencies(true);
        InitializeCameraOverlay();
    }

    private void OnEnable()
    {
        // Whichever screen was enabled last receives selection calls from the items.
        UtilityManager.Services.tutorialScreenInstance = this;
        InputManager.Instance.OnControllerDeviceChanged += Instance_OnControllerDeviceChanged;
        CharacterControls.UI.Cancel.performed += Cancel_performed;
        CharacterControls.UI.Move.performed += Move_performed;
        if (screenManager != null)
        {
            fadeInAnimator.SetTrigger("Play");
            // canActivate is set just before it is checked, so in this branch the items are always
            // built.
            canActivate = true;
            if (canActivate)
            {
                PopulateTutorialItems();
            }
        }
        else
        {
            if (screenManager == null)
            {
                if (canActivate)
                {
                    PopulateTutorialItems();
                    fadeInAnimator.SetTrigger("Play");
                }
                if (!canActivate)
                {
                    canActivate = true;
                }
            }
        }
    }
    private void OnDisable()
    {
        InputManager.Instance.OnControllerDeviceChanged -= Instance_OnControllerDeviceChanged;
        CharacterControls.UI.Cancel.performed -= Cancel_performed;
        CharacterControls.UI.Move.performed -= Move_performed;
        _index = 0;
        // Items are destroyed on every disable, so each enable builds them again from current
        // unlock data.
        ClearTutorialPanels();
    }

    private void Instance_OnControllerDeviceChanged(ControlDevice curDevice)
    {
        SetGamepadDefaultSelected();
    }
    #endregion
    #region Button OnPress
    private void SpawnTutorialItem(string aName, string id)
    {
        // The prefab must carry a TutorialScreenItem, and SetNavigation also expects a Button on
        // it.
        var tutorialItem = Instantiate(tutorialItemObj, tutorialItemContent.transform).GetComponent<TutorialScreenItem>();
        tutorialItem.Initialize(aName, id);
        tutorialItemList.Add(tutorialItem);
    }

    private void PopulateTutorialItems()
    {
        // Sorted by orderNumber ascending, and only unlocked entries are spawned, so list position
        // matches on-screen order, which SetNavigation and _index rely on.
        foreach (var item in TutorialDataContainer.AllData.OrderBy(num => num.orderNumber))
        {
            if (item.IsUnlocked)
            {
                SpawnTutorialItem(item.TutorialName, item.TutorialID);
            }
        }
        SetNavigation();
    }
    #endregion
    private void ResolveDependencies(bool getCameraFromActiveMain)
    {
        if (_camera == null)
        {
            // Awake passes true, so the camera tagged MainCamera is used; otherwise the first
            // Camera found is used.
            _camera = getCameraFromActiveMain
                ? Camera.main
                : FindObjectOfType<Camera>();
        }

        if (_canvas == null)
        {
            _canvas = GetComponent<Canvas>();
        }
    }

    private void InitializeCameraOverlay()
    {
        if (_camera == null)
        {
            return;
        }

        if (_canvas == null)
        {
            return;
        }

        _canvas.worldCamera = _camera;
        _canvas.sortingLayerName = "Overlay";
        // 32766 is one below the largest 16-bit value, which keeps this canvas near the top of the
        // sort order.
        _canvas.sortingOrder = (short.MaxValue - 1);
    }
    
    private void ClearTutorialPanels()
    {
        foreach (var panel in tutorialItemList)
        {
            if (panel != null)
            {
                Destroy(panel.gameObject);
            }
        }
        tutorialItemList.Clear();
        // The Inspector-assigned list object is replaced by a fresh empty one after being cleared.
        tutorialItemList = new List<TutorialScreenItem>();
    }
    
    /// <summary>
    /// Builds an explicit up/down chain with no wrap-around. With three items: item 0 goes down to
    /// 1, item 1 goes up to 0 and down to 2, and item 2 goes up to 1.
    /// </summary>
    private void SetNavigation()
    {
        for (int i = 0; i < tutorialItemList.Count; i++)
        {
            Navigation newNavigation = new Navigation();
            newNavigation.mode = Navigation.Mode.Explicit;
            if (i > 0)
            {
                var prevComponent = tutorialItemList[i - 1].GetComponent<Button>();
                newNavigation.selectOnUp = prevComponent;
            }
            if (i < tutorialItemList.Count - 1)
            {
                var nextComponent = tutorialItemList[i + 1].GetComponent<Button>();
                newNavigation.selectOnDown = nextComponent;
            }
            tutorialItemList[i].GetComponent<Button>().navigation = newNavigation;
        }
        // The first item is selected whether or not a controller is in use; _index is not changed
        // here.
        if (gameObject.activeInHierarchy && tutorialItemList.Count > 0)
        {
            InputManager.Instance.SetEventsystemCurrent(tutorialItemList[0].gameObject);
        }
    }

    public void SetTutorialInstructions(TutorialData aData)
    {
        tutorialNameText.SetText(aData.TutorialName.Localize());
        tutorialDescriptionText.SetText(aData.TutorialDescription.Localize());
        if (aData.showKeys)
        {
            // If showKeys is set but the ID is neither Movement nor SpecialAttack, both keybinding
            // objects keep the state the previous tutorial left.
            if (aData.TutorialID == "Movement")
            {
                specialAttackKeybindings.SetActive(false);
                movementKeybindings.SetActive(true);
            }
            else if (aData.TutorialID == "SpecialAttack")
            {
                specialAttackKeybindings.SetActive(true);
                movementKeybindings.SetActive(false);
            }
        }
        else
        {
            specialAttackKeybindings.SetActive(false);
            movementKeybindings.SetActive(false);
        }
        if (aData.tutorialIcon != null)
        {
            tutorialIcon.gameObject.SetActive(true);
            tutorialIcon.sprite = aData.tutorialIcon;
        }
        else
        {
            tutorialIcon.gameObject.SetActive(false);
        }
        // A null clip leaves the previous clip in the player.
        if (aData.videoClip != null)
        {
            videoplayer.clip = aData.videoClip;
        }
    }

    public void SetGamepadDefaultSelected()
    {
        // The bounds check also covers an empty list and the -1 that Move_performed can produce.
        if (InputManager.Instance.UsingController == true && _index >= 0 && _index < tutorialItemList.Count)
        {
            InputManager.Instance.SetEventsystemCurrent(tutorialItemList[_index].gameObject);
        }
    }

    public void OnClickAchievement(string uniqueID)
    {
        // Every matching entry is applied, so with duplicate IDs the last match is what stays on
        // screen.
        foreach (TutorialData tutorialData in TutorialDataContainer.AllData)
        {
            if (uniqueID == tutorialData.TutorialID)
            {
                SetTutorialInstructions(tutorialData);
            }
        }
    }
    
    /// <summary>
    /// Does not move the selection itself; it only keeps _index in step so that a device change can
    /// reselect the same item. Upward input decrements it, and any other input above the 0.01
    /// threshold, including pure sideways input, increments it. With three items, down from 1 gives
    /// 2 and is clamped there. With an empty list, down sets _index to -1.
    /// </summary>
    private void Move_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            var input = obj.ReadValue<Vector2>();
            if (input.magnitude >= 0.01f)
            {
                if (input.y > 0f)
                {
                    _index--;
                    if (_index <= 0)
                    {
                        _index = 0;
                        return;
                    }
                }
                else
                {
                    _index++;
                    if (_index >= tutorialItemList.Count - 1)
                    {
                        _index = tutorialItemList.Count - 1;
                    }
                }
            }
        }
    }

    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            ToTitle();
        }
    }

    public void ToTitle()
    {
        // The Back sound plays in both modes, before the screen changes.
        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);
        if (screenManager != null)
        {
            screenManager.ActivateScreen(ScreenID.TitleScreen);
        }
        else
        {
            GameplayUIManager.Services.PauseMenu.SetDefaultSelected();
            gameObject.SetActive(false);
        }
    }
}
