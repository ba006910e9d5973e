/*
 * Runs a settings screen for display, audio, accessibility, haptics, a key-rebinding submenu and
 * an authentication submenu for the gateway service. Awake builds defaults from the current
 * display mode and attaches the canvas to a camera. OnEnable then loads saved settings into
 * currentOptions, or writes the defaults, and attaches every control callback. Start runs after
 * OnEnable, so currentOptions already exists when it fills the dropdowns; the resolution list is
 * built first and then chains into the frame-rate list. Each change handler applies its setting,
 * mirrors it into currentOptions and PersistentSettingsData, and saves, while back and cancel
 * input close open submenus before leaving the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Services;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class OptionsManager : MonoBehaviour
{
    [Header("Scene Dependencies")]
    [SerializeField] private ScreensManager screenManager;
    /// <summary>
    /// Selected whenever nothing else is and no earlier selection is known, and also after a
    /// submenu closes.
    /// </summary>
    [SerializeField] private GameObject firstSelected;
    /// <summary>
    /// Left empty in the Inspector, it is filled by ResolveDependencies: from Camera.main in Awake,
    /// or from any camera found while the scene is being validated.
    /// </summary>
    [SerializeField] private Camera _camera;

    [Header("Local Dependencies - Audio Settings")]
    [SerializeField] private Slider masterAudioSlider;
    [SerializeField] private Slider bgmSlider;
    [SerializeField] private Slider sfxSlider;
    /// <summary>
    /// Used only by to_decibel and from_decibel, which map values through these curves.
    /// </summary>
    [SerializeField] private AnimationCurve volumeCurveSlider;
    [SerializeField] private AnimationCurve volumeCurveDecibel;


    [SerializeField] private ScrollRect scrollRect;

    [Header("Local Dependencies - Visuals Settings")]
    [SerializeField] private Canvas _canvas;
    [FormerlySerializedAs("resolution")]
    [SerializeField] private TMP_Dropdown resolutionDropdown;
    [SerializeField] private TMP_Dropdown framerateDropdown;
    [SerializeField] private Toggle windowedModeToggle;
    [SerializeField] private Toggle _speedRunTimerToggle;
    [SerializeField] private Toggle _aimingSupportToggle;
    [SerializeField] private TMP_Dropdown colorblindModeDropdown;
    [SerializeField] private Button muxyIntegration;
    [SerializeField] private Button languagesButton;
    [SerializeField] private ScrollRectAutoScroll selfScroller;
    [SerializeField] private TMP_Dropdown hapticsFeedbackDropdown;

    [Header("Muxy Gateway")]
    [SerializeField] private GameObject muxyGatewayMenu;
    [SerializeField] private TMP_InputField muxyPINInput;
    [SerializeField] private GameObject muxyPINGroup;
    [SerializeField] private GameObject muxySuccessGroup;
    [SerializeField] private GameObject muxyGetExtensionGroup;
    [SerializeField] private GameObject muxyInvalidPINText;
    [SerializeField] private Button muxyAuthButton;
    [SerializeField] private Button muxyDeauthButton;
    [SerializeField] private Button muxyGetExtensionButton;

    [Header("Key Rebinding")]
    [SerializeField] private GameObject keyRebindingMenu;
    [SerializeField] private Animator fadeInAnimator;
    [SerializeField] private List<TMP_Dropdown> controlDropDowns;
    [SerializeField] private ScrollRect keybindScroller;

    [Header("Events")]
    [SerializeField] private UnityEngine.Events.UnityEvent onOpenLanguageSelect;
    [SerializeField] private UnityEngine.Events.UnityEvent onExit;

    /// <summary>
    /// The live settings that every handler updates. Its fields are read as saved values when the
    /// dropdowns and toggles are built.
    /// </summary>
    private OptionsData currentOptions;
    /// <summary>
    /// Built in Awake from the display mode in use at startup. It becomes currentOptions only when
    /// no saved settings exist.
    /// </summary>
    private OptionsData defaultOptions;

    /// <summary>
    /// Each of these three lists is index-parallel to its dropdown's options, so a dropdown's value
    /// indexes straight into its list in the change handlers.
    /// </summary>
    private readonly List<Resolution> _resolutions = new();
    private readonly List<int> _frameRates = new();
    private readonly List<float> _hapticFeedbackMultipliers = new();

    private bool openedResOnce = false;
    /// <summary>
    /// True when InitializeValues found saved settings. The dropdown builders then keep the saved
    /// indices instead of recomputing them from the current display mode.
    /// </summary>
    private bool isSettingLoadFromSave;

    private void Awake()
    {
        var resolution = Screen.currentResolution;
        defaultOptions = new OptionsData
        {
            resHeight = resolution.height,
            resWidth = resolution.width,
            resRefreshRate = resolution.refreshRate,
            masterVol = 1,
            sfxVol = 1,
            musicVol = 1,
            colorBlindMode = 0,
            hapticsFeedbackIndex = 2
        };

        ResolveDependencies(true);
        InitializeCameraOverlay();
    }

    /// <summary>
    /// The most recent non-null UI selection, kept by Update. It is restored when the EventSystem
    /// loses its selection or the control device changes.
    /// </summary>
    private GameObject lastSelected;
    /// <summary>
    /// ClickButton acts on the control set by the three Set* methods. Each setter clears the other
    /// two, so at most one of these is non-null.
    /// </summary>
    private Toggle currentToggle;
    private Button currentButton;
    private TMP_Dropdown currentDropdown;

    // Start is called before the first frame update
    private void Start()
    {
        StartCoroutine(InitializeResolutionsDropdown());
        // Both localized dropdowns are also rebuilt on each language change. Their labels are
        // re-localized and the selection is taken again from currentOptions.
        InitializeColorblindModeDropdown(LocalizationProvider.CurrentLanguage);
        InitializeHapticsFeedbackDropdown(LocalizationProvider.CurrentLanguage);
        LocalizationProvider.onLanguageChangedEvent.AddListener(InitializeColorblindModeDropdown);
        LocalizationProvider.onLanguageChangedEvent.AddListener(InitializeHapticsFeedbackDropdown);
    }

    private void ResolveDependencies(bool getCameraFromActiveMain)
    {
        if (_camera == null)
        {
            // Camera.main returns the camera tagged MainCamera, whereas FindObjectOfType returns
            // the first active Camera it finds.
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
        // Canvas sortingOrder is a signed 16-bit value, so this sets 32766, one step below the
        // highest order possible within the Overlay layer.
        _canvas.sortingOrder = short.MaxValue - 1;
    }

    IEnumerator InitializeResolutionsDropdown()
    {
        // Keeps one entry per width and height, carrying that size's highest refresh rate. For
        // modes 1920x1080@60, 1920x1080@144 and 1280x720@60, the sort gives 1920x1080@144,
        // 1920x1080@60, 1280x720@60. Grouping then keeps 1920x1080@144 and 1280x720@60, in order
        // of first appearance after the sort rather than by size.
        var resolutions = new List<Resolution>(Screen.resolutions)
            .OrderByDescending(r => r.refreshRate) // take highest refresh rates first
            .GroupBy(r => (r.width, r.height)) // group by distinct resolutions
            .Select(r => r.First())
            .ToList();

        for (var i = 0; i < resolutions.Count; i++)
        {
            var res = resolutions[i];
            // Matches only width and height against the display's current mode. A saved index is
            // never replaced here, and without a match resolutionIndex keeps its loaded or default
            // value.
            if (!IsCurrentResolutionEqualTo(res)) continue;
            
            if (isSettingLoadFromSave) continue;
            
            currentOptions.resolutionIndex = i;
            PersistentSettingsData.Get().resolutionIndex = currentOptions.resolutionIndex;
            SaveAll();
        }

        _resolutions.Clear();
        _resolutions.AddRange(resolutions);

        resolutionDropdown.AddOptions(_resolutions.Select(res => $"{res.width} x {res.height}").ToList());

        yield return null; // pesky default behavior
        // Applies the index a frame after the options are added, without firing
        // OnResDropdownChanged, so building the list changes nothing on screen.
        resolutionDropdown.SetValueWithoutNotify(currentOptions.resolutionIndex);
        resolutionDropdown.RefreshShownValue();

        // The frame-rate list depends on currentOptions' width and height, so it is built only
        // after the resolution list is done.
        StartCoroutine(InitializeFrameRateDropdown());
    }

    IEnumerator InitializeFrameRateDropdown(bool reinitialize = false)
    {
        _frameRates.Clear();
        framerateDropdown.ClearOptions();

        // Unlike the resolution list, these rates come from every mode of the chosen size,
        // unsorted and in the order Screen.resolutions gives.
        var resolutions = new List<Resolution>(Screen.resolutions);

        var frameRates = new List<int>();
        for (var i = 0; i < resolutions.Count; i++)
        {
            var res = resolutions[i];
            if (res.width == currentOptions.resWidth && res.height == currentOptions.resHeight)
            {
                frameRates.Add(res.refreshRate);
            }
        }

        // Finds the chosen rate's position. With rates [60, 144] and resRefreshRate 144,
        // frameRateIndex becomes 1. If the rate is absent, the previous index is kept.
        for (int i = 0; i < frameRates.Count; i++)
        {
            int currentRefreshRate = currentOptions.resRefreshRate;
            if (frameRates[i] != currentRefreshRate) continue;
            // A saved index is only replaced when reinitialize is set, which happens when
            // SetResolution has just changed the size.
            if (!isSettingLoadFromSave || reinitialize)
            {
                currentOptions.frameRateIndex = i;
                PersistentSettingsData.Get().frameRateIndex = currentOptions.frameRateIndex;
                SaveAll();
            }
        }

        _frameRates.AddRange(frameRates);

        // With one rate or none, the dropdown is disabled, and up/down navigation is rewired so
        // the resolution dropdown and the windowed toggle link directly past it.
        if (_frameRates.Count <= 1)
        {
            framerateDropdown.interactable = false;

            var resNav = resolutionDropdown.navigation;
            resNav.selectOnDown = windowedModeToggle;
            resolutionDropdown.navigation = resNav;

            var togNav = windowedModeToggle.navigation;
            togNav.selectOnUp = resolutionDropdown;
            windowedModeToggle.navigation = togNav;
        }
        else
        {
            framerateDropdown.interactable = true;

            var resNav = resolutionDropdown.navigation;
            resNav.selectOnDown = framerateDropdown;
            resolutionDropdown.navigation = resNav;

            var togNav = windowedModeToggle.navigation;
            togNav.selectOnUp = framerateDropdown;
            windowedModeToggle.navigation = togNav;
        }

        framerateDropdown.AddOptions(_frameRates.Select(fr => $"{fr}").ToList());

        yield return null; // pesky default behavior
        framerateDropdown.SetValueWithoutNotify(currentOptions.frameRateIndex);
        framerateDropdown.RefreshShownValue();
    }

    void InitializeColorblindModeDropdown(SystemLanguage lang)
    {
        // Option order follows the enum's declaration order. OnColorblindModeChanged casts the
        // index back to ColorBlindType, which matches only while the enum values run 0, 1, 2 and
        // so on in that order.
        var colorblindModes = Enum.GetNames(typeof(ColorBlindType))
            .Select(cb => $"{cb}")
            .Select(colorBlindName => LocalizationProvider.GetLocalizationFor(colorBlindName))
            .ToList();

        colorblindModeDropdown.ClearOptions();
        colorblindModeDropdown.AddOptions(colorblindModes);
        colorblindModeDropdown.SetValueWithoutNotify(currentOptions.colorBlindMode);
        colorblindModeDropdown.RefreshShownValue();
    }

    void InitializeHapticsFeedbackDropdown(SystemLanguage lang)
    {
        _hapticFeedbackMultipliers.Clear();
        // The multipliers come from the collection's values and the labels from its keys, so
        // dropdown index i picks the i-th value. This relies on the keys and values enumerating in
        // the same order.
        _hapticFeedbackMultipliers.AddRange(InputManager.HapticsFeedbackMultipliers.Values.ToList());

        List<string> hapticsFeedbackLevels = InputManager
            .HapticsFeedbackMultipliers
            .Keys
            .ToList()
            .Select(hl => $"{hl}")
            .Select(hapticsLevelName => LocalizationProvider.GetLocalizationFor(hapticsLevelName))
            .ToList();

        hapticsFeedbackDropdown.ClearOptions();
        hapticsFeedbackDropdown.AddOptions(hapticsFeedbackLevels);
        hapticsFeedbackDropdown.SetValueWithoutNotify(currentOptions.hapticsFeedbackIndex);
        hapticsFeedbackDropdown.RefreshShownValue();
    }


    private void OnEnable()
    {
        // OnDisable undoes each of these subscriptions. Re-enabling without that would register
        // every callback a second time.
        InputManager.Instance.OnControllerDeviceChanged += Instance_OnControllerDeviceChanged;

        InitializeValues();

        // initialize value callbacks
        languagesButton.onClick.AddListener(OnLanguagesPressed);

        InputManager.Instance.PInput.UI.Cancel.performed += Cancel_performed;
        InputManager.Instance.PInput.UI.Click.performed += Click_Check;

        GatewayManager.Services.OnAuthAttempt.AddListener(MuxyHandleAuthAttempt);
        muxyPINInput.onSubmit.AddListener(MuxyOnPINInputSubmit);
        openedResOnce = false;
        InitializeShowSpeedRunTimer();
        InitializeAimingSupportToggle();

        // Adds the windowed toggle's listener, which OnDisable removes with RemoveAllListeners.
        InitializeWindowedMode();

        SetDefaultSelected();
    }

    /// <summary>
    /// Runs on every UI click. It collapses any expanded settings dropdown, and any expanded
    /// key-rebinding dropdown while that menu is active, and releases the cursor's pointer limiter
    /// in both cases.
    /// </summary>
    private void Click_Check(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            if (resolutionDropdown.IsExpanded || colorblindModeDropdown.IsExpanded ||
                framerateDropdown.IsExpanded || hapticsFeedbackDropdown.IsExpanded)
            {
                CursorManager.Services.RemovePointerInteractionLimiterParent();

                if (resolutionDropdown.IsExpanded)
                {
                    resolutionDropdown.Hide();
                }

                if (colorblindModeDropdown.IsExpanded)
                {
                    colorblindModeDropdown.Hide();
                }

                if (framerateDropdown.IsExpanded)
                {
                    framerateDropdown.Hide();
                }

                if (hapticsFeedbackDropdown.IsExpanded)
                {
                    hapticsFeedbackDropdown.Hide();
                }
            }
        }

        if (obj.performed)
        {
            if (keyRebindingMenu.activeSelf == true)
            {
                CursorManager.Services.RemovePointerInteractionLimiterParent();

                foreach (var d in controlDropDowns)
                {
                    if (d.IsExpanded)
                    {
                        d.Hide();
                    }
                }
            }
        }
    }

    /// <summary>
    /// A cancel only leaves the screen when none of the four settings dropdowns is expanded.
    /// Otherwise nothing happens here.
    /// </summary>
    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            if (!(resolutionDropdown.IsExpanded || colorblindModeDropdown.IsExpanded ||
                  framerateDropdown.IsExpanded ||
                  hapticsFeedbackDropdown.IsExpanded))
            {
                OnBackButtonPressed();
            }
        }
    }

    private void OnDisable()
    {
        // RemoveAllListeners strips only listeners added at runtime, so callbacks wired in the
        // Inspector stay attached.
        resolutionDropdown.onValueChanged.RemoveAllListeners();
        windowedModeToggle.onValueChanged.RemoveAllListeners();
        hapticsFeedbackDropdown.onValueChanged.RemoveAllListeners();

        // destroy value callbacks
        masterAudioSlider.onValueChanged.RemoveListener(OnMasterVolChanged);
        sfxSlider.onValueChanged.RemoveListener(OnSfxVolChanged);
        bgmSlider.onValueChanged.RemoveListener(OnBgmVolChanged);
        colorblindModeDropdown.onValueChanged.RemoveListener(OnColorblindModeChanged);
        framerateDropdown.onValueChanged.RemoveListener(OnFrameRateDropdownChanged);
        muxyIntegration.onClick.RemoveListener(OnMuxyIntegrationPressed);

        InputManager.Instance.OnControllerDeviceChanged -= Instance_OnControllerDeviceChanged;

        InputManager.Instance.PInput.UI.Cancel.performed -= Cancel_performed;
        InputManager.Instance.PInput.UI.Click.performed -= Click_Check;
        _speedRunTimerToggle.onValueChanged.RemoveListener(OnSpeedRunTimerToggleChanged);
        _aimingSupportToggle.onValueChanged.RemoveListener(OnAimingSupportToggleChanged);
        languagesButton.onClick.RemoveListener(OnLanguagesPressed);

        GatewayManager.Services.OnAuthAttempt.RemoveListener(MuxyHandleAuthAttempt);
        muxyPINInput.onSubmit.RemoveListener(MuxyOnPINInputSubmit);
    }

    /// <summary>
    /// True when any key-rebinding dropdown is expanded. An empty list yields false.
    /// </summary>
    private bool checkKeybindDropdowns()
    {
        foreach (var d in controlDropDowns)
        {
            if (d.IsExpanded)
            {
                return true;
            }
        }

        return false;
    }

    // Update is called once per frame
    private void Update()
    {
        // Null selections are ignored so that lastSelected always holds the last real target.
        var selection = EventSystem.current.currentSelectedGameObject;
        if (lastSelected != selection && selection != null)
        {
            lastSelected = selection;
        }

        // While any settings list is open, the panel's vertical scrolling and its auto-scroller
        // are turned off so the panel stays still under the list.
        if (resolutionDropdown.IsExpanded || colorblindModeDropdown.IsExpanded ||
            framerateDropdown.IsExpanded || hapticsFeedbackDropdown.IsExpanded)
        {
            selfScroller.GetComponent<ScrollRect>().vertical = false;
            selfScroller.enabled = false;
        }
        else
        {
            selfScroller.GetComponent<ScrollRect>().vertical = true;
            selfScroller.enabled = true;
        }

        // The same lock is applied to the key-rebinding scroller, but only while that menu is
        // active.
        if (keyRebindingMenu.activeSelf == true)
        {
            if (checkKeybindDropdowns())
            {
                keybindScroller.vertical = false;
                keybindScroller.GetComponent<ScrollRectAutoScroll>().enabled = false;
            }
            else
            {
                keybindScroller.vertical = true;
                keybindScroller.GetComponent<ScrollRectAutoScroll>().enabled = true;
            }
        }
    }

    /// <summary>
    /// Runs after Update, so a selection cleared during this frame is restored before the frame is
    /// drawn.
    /// </summary>
    private void LateUpdate()
    {
        ResetSelectedGameObjectIfInvalidState();
    }

    private void ResetSelectedGameObjectIfInvalidState()
    {
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            // restore selected object

            if (lastSelected != null)
            {
                SetLastSelected();
            }
            else
            {
                SetDefaultSelected();
            }
        }
    }

    private void InitializeValues()
    {
        var data = PersistentSettingsData.Get();

        // A non-zero saved width is taken as proof that settings were saved before. Zero means
        // first run, and the defaults are used and written out.
        if (data.screenWidth != 0)
        {
            isSettingLoadFromSave = true;
            // we loaded from a save
            int width = data.screenWidth;
            int height = data.screenHeight;
            int refreshRate = data.screenRefreshRate;
            bool showSpeedRunTimer = data.isShowSpeedRunTimer;
            bool aimingSupport = data.isAimingSupportOn;
            float master = data.masterVolume;
            float sfx = data.sfxVolume;
            float bgm = data.bgmVolume;
            int colorblindMode = data.colorblindMode;
            int resolutionIndex = data.resolutionIndex;
            int frameRateIndex = data.frameRateIndex;
            int hapticsFeedbackIndex = data.hapticsFeedbackIndex;

            currentOptions = new OptionsData(
                height,
                width,
                refreshRate,
                showSpeedRunTimer,
                aimingSupport,
                master,
                sfx,
                bgm,
                colorblindMode,
                resolutionIndex,
                frameRateIndex,
                hapticsFeedbackIndex
            );
        }
        else
        {
            isSettingLoadFromSave = false;
            // ForceWriteAllToDisk runs before the slider values are assigned below, so the volumes
            // and dropdown indices it saves are whatever those controls hold at that moment.
            currentOptions = defaultOptions;
            ForceWriteAllToDisk();
        }

        resolutionDropdown.onValueChanged.AddListener(OnResDropdownChanged);
        framerateDropdown.onValueChanged.AddListener(OnFrameRateDropdownChanged);
        _speedRunTimerToggle.onValueChanged.AddListener(OnSpeedRunTimerToggleChanged);
        _aimingSupportToggle.onValueChanged.AddListener(OnAimingSupportToggleChanged);
        hapticsFeedbackDropdown.onValueChanged.AddListener(OnHapticFeedbackDropdownChanged);


        // The listeners are attached before the values are set. A Slider fires onValueChanged when
        // its value changes, so loading a differing volume also pushes it to the mixer and saves
        // it.
        masterAudioSlider.onValueChanged.AddListener(OnMasterVolChanged);
        sfxSlider.onValueChanged.AddListener(OnSfxVolChanged);
        bgmSlider.onValueChanged.AddListener(OnBgmVolChanged);

        masterAudioSlider.value = currentOptions.masterVol;
        sfxSlider.value = currentOptions.sfxVol;
        bgmSlider.value = currentOptions.musicVol;

        colorblindModeDropdown.onValueChanged.AddListener(OnColorblindModeChanged);

        muxyIntegration.onClick.AddListener(OnMuxyIntegrationPressed);
    }

    /// <summary>
    /// Applies the new size in the current fullscreen mode. It rebuilds the frame-rate list for
    /// that size before saving, so the saved frameRateIndex belongs to the new size.
    /// </summary>
    IEnumerator SetResolution(Resolution resolution, int index)
    {
        Screen.SetResolution(
            resolution.width,
            resolution.height,
            Screen.fullScreenMode,
            resolution.refreshRate);

        currentOptions.resWidth = resolution.width;
        currentOptions.resHeight = resolution.height;
        currentOptions.resRefreshRate = resolution.refreshRate;
        currentOptions.resolutionIndex = index;

        // Waits for the rebuild, including its one-frame delay. Passing true makes it recompute
        // frameRateIndex even for settings loaded from a save. The refresh rate set above comes
        // from the chosen mode, so it is in the new list.
        yield return StartCoroutine(InitializeFrameRateDropdown(true));

        PersistentSettingsData.Get().resolutionIndex = index;
        PersistentSettingsData.Get().frameRateIndex = currentOptions.frameRateIndex;

        PersistentSettingsData.Get().screenWidth = resolution.width;
        PersistentSettingsData.Get().screenHeight = resolution.height;
        PersistentSettingsData.Get().screenRefreshRate = resolution.refreshRate;

        SaveAll();
    }

    void SetFrameRate(int frameRate, int index)
    {
        // Keeps the current size and only changes the refresh rate, which is written to the saved
        // screenRefreshRate.
        Screen.SetResolution(
            currentOptions.resWidth,
            currentOptions.resHeight,
            Screen.fullScreenMode,
            frameRate);

        currentOptions.frameRateIndex = index;

        PersistentSettingsData.Get().screenRefreshRate = frameRate;
        PersistentSettingsData.Get().frameRateIndex = index;

        SaveAll();
    }

    void SetHapticsFeedback(float hapticsMultiplier, int index)
    {
        InputManager.Instance.HapticsFeedbackMultiplier = hapticsMultiplier;
        currentOptions.hapticsFeedbackIndex = index;
        PersistentSettingsData.Get().hapticsFeedbackIndex = index;

        SaveAll();
    }

    /// <summary>
    /// Only desktop devices show the toggle and get its listener. On other devices the toggle is
    /// left as the scene has it.
    /// </summary>
    private void InitializeWindowedMode()
    {
        if (SystemInfo.deviceType != DeviceType.Desktop)
        {
            return;
        }

        windowedModeToggle.gameObject.SetActive(true);
        // Set without notifying, so showing the screen does not re-apply the fullscreen mode.
        windowedModeToggle.SetIsOnWithoutNotify(
            Screen.fullScreenMode == FullScreenMode.Windowed
        );

        windowedModeToggle.onValueChanged.AddListener(OnWindowedModeValueChanged);
    }


    /// <summary>
    /// Lets an external input trigger the control that was last registered through
    /// SetCurrentToggle, SetCurrentMouse or SetCurrentDropdown. A dropdown is opened or closed
    /// depending on its current state.
    /// </summary>
    public void ClickButton()
    {
        if (currentToggle != null)
        {
            currentToggle.isOn = !currentToggle.isOn;
            currentToggle.onValueChanged.Invoke(currentToggle.isOn);
        }

        if (currentButton != null)
        {
            currentButton.onClick.Invoke();
        }

        if (currentDropdown != null)
        {
            if (!currentDropdown.IsExpanded)
            {
                currentDropdown.Show();
            }
            else
            {
                currentDropdown.Hide();
            }

            currentDropdown.RefreshShownValue();
        }
    }

    public void SetCurrentToggle(Toggle btn)
    {
        currentToggle = btn;
        currentButton = null;
        currentDropdown = null;
    }

    public void SetCurrentMouse(Button btn)
    {
        currentButton = btn;
        currentToggle = null;
        currentDropdown = null;
    }

    public void SetCurrentDropdown(TMP_Dropdown btn)
    {
        currentButton = null;
        currentToggle = null;
        currentDropdown = btn;
    }

    void InitializeShowSpeedRunTimer()
    {
        _speedRunTimerToggle.SetIsOnWithoutNotify(currentOptions.isShowSpeedRunTimer);
    }

    void InitializeAimingSupportToggle()
    {
        _aimingSupportToggle.SetIsOnWithoutNotify(currentOptions.isAimingSupportOn);
    }

    void OnWindowedModeValueChanged(bool value)
    {
        if (SystemInfo.deviceType != DeviceType.Desktop)
        {
            return;
        }

        // Turning windowed off switches to exclusive fullscreen, not to borderless fullscreen.
        Screen.fullScreenMode = value ? FullScreenMode.Windowed : FullScreenMode.ExclusiveFullScreen;
    }

    /// <summary>
    /// Refresh rate is ignored, so 1920x1080@60 and 1920x1080@144 count as equal.
    /// </summary>
    bool IsResolutionEqualTo(Resolution res, Resolution target)
    {
        if (res.height != target.height)
        {
            return false;
        }

        if (res.width != target.width)
        {
            return false;
        }

        return true;
    }

    bool IsCurrentResolutionEqualTo(Resolution res)
    {
        var current = Screen.currentResolution;
        return IsResolutionEqualTo(res, current);
    }

    public float to_decibel(float sliderValue)
    {
        return volumeCurveSlider.Evaluate(sliderValue);
    }

    public float from_decibel(float decibel)
    {
        return volumeCurveDecibel.Evaluate(decibel);
    }

    /// <summary>
    /// The dropdown index maps through _resolutions, which InitializeResolutionsDropdown filled in
    /// the same order as the options.
    /// </summary>
    void OnResDropdownChanged(int val)
    {
        resolutionDropdown.Show();
        resolutionDropdown.RefreshShownValue();

        StartCoroutine(SetResolution(_resolutions[val], val));
    }

    void OnFrameRateDropdownChanged(int val)
    {
        framerateDropdown.Show();
        framerateDropdown.RefreshShownValue();

        SetFrameRate(_frameRates[val], val);
    }

    void OnHapticFeedbackDropdownChanged(int val)
    {
        hapticsFeedbackDropdown.Show();
        hapticsFeedbackDropdown.RefreshShownValue();

        SetHapticsFeedback(_hapticFeedbackMultipliers[val], val);
    }

    void OnMasterVolChanged(float val)
    {
        AudioManager.Services.SetMixerVolume("MasterVolume", val);

        currentOptions.masterVol = val;
        PersistentSettingsData.Get().masterVolume = val;
        SaveAll();
    }

    void OnSfxVolChanged(float val)
    {
        // One slider drives both the effects and the UI mixer volumes.
        AudioManager.Services.SetMixerVolume("SfxVolume", val);
        AudioManager.Services.SetMixerVolume("UiVolume", val);
        currentOptions.sfxVol = val;
        PersistentSettingsData.Get().sfxVolume = val;
        SaveAll();
    }

    void OnBgmVolChanged(float val)
    {
        AudioManager.Services.SetMixerVolume("MusicVolume", val);

        currentOptions.musicVol = val;
        PersistentSettingsData.Get().bgmVolume = val;
        SaveAll();
    }

    void OnColorblindModeChanged(int index)
    {
        // Applied immediately, then persisted under the same index the dropdown uses.
        VisualEffectsManager.Services.ApplyColorBlindMode((ColorBlindType)index);

        currentOptions.colorBlindMode = index;
        PersistentSettingsData.Get().colorblindMode = index;
        SaveAll();
    }


    /// <summary>
    /// Also resets the main scroller, so the panel returns to its top along with the first
    /// selection.
    /// </summary>
    void SetDefaultSelected()
    {
        InputManager.Instance.SetEventsystemCurrent(firstSelected);
        selfScroller.ResetScroll();
    }

    void SetLastSelected()
    {
        InputManager.Instance.SetEventsystemCurrent(lastSelected);
    }

    private void Instance_OnControllerDeviceChanged(ControlDevice curDevice)
    {
        SetLastSelected();
    }

    void OnSpeedRunTimerToggleChanged(bool value)
    {
        currentOptions.isShowSpeedRunTimer = value;
        PersistentSettingsData.Get().isShowSpeedRunTimer = value;
        SaveAll();
    }

    void OnAimingSupportToggleChanged(bool value)
    {
        currentOptions.isAimingSupportOn = value;
        PersistentSettingsData.Get().isAimingSupportOn = value;
        SaveAll();
    }

    void OnLanguagesPressed()
    {
        onOpenLanguageSelect?.Invoke();

        if (screenManager != null)
        {
            screenManager.ActivateScreen(ScreenID.LanguageSelectScreen);
        }
    }

    void SaveAll()
    {
        SaveSystem.SaveSettings();
    }

    /// <summary>
    /// Copies the display size and rate from currentOptions, while volumes and dropdown indices are
    /// read from the controls, then saves everything in one call.
    /// </summary>
    void ForceWriteAllToDisk()
    {
        PersistentSettingsData.Get().screenWidth = currentOptions.resWidth;
        PersistentSettingsData.Get().screenHeight = currentOptions.resHeight;
        PersistentSettingsData.Get().screenRefreshRate = currentOptions.resRefreshRate;

        PersistentSettingsData.Get().masterVolume = masterAudioSlider.value;
        PersistentSettingsData.Get().sfxVolume = sfxSlider.value;
        PersistentSettingsData.Get().bgmVolume = bgmSlider.value;

        PersistentSettingsData.Get().colorblindMode = colorblindModeDropdown.value;
        PersistentSettingsData.Get().hapticsFeedbackIndex = hapticsFeedbackDropdown.value;

        SaveAll();
    }

    public void OnBackButtonPressed()
    {
        // Submenus take the press first. The gateway menu is checked before the rebinding menu,
        // and if it handles the press, rebinding is not checked.
        if (MuxyHandleBackPressed() || RebindingHandleBackPressed())
        {
            return;
        }

        // Play back sound
        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);
        onExit?.Invoke();

        // Exits to the title screen when a screens manager is assigned. Otherwise control goes
        // back to the gameplay pause menu.
        if (screenManager != null)
        {
            // use in standalone
            screenManager.ActivateScreen(ScreenID.TitleScreen);
        }
        else
        {
            // use if paused
            if (GameplayUIManager.Services.gameObject != null)
            {
                GameplayUIManager.Services.PauseMenu.SetIsControllable(true);
            }
        }
    }

    /// <summary>
    /// Authenticated shows only the success group. Otherwise it shows PIN entry and the extension
    /// group, clears the PIN text, and shows the invalid-PIN message only when Failed is true. A
    /// failure ends with the PIN input selected.
    /// </summary>
    private void DisplayMuxyAuthResult(bool IsAuthed, bool Failed)
    {
        if (IsAuthed)
        {
            muxyPINGroup.SetActive(false);
            muxyInvalidPINText.SetActive(false);
            muxyGetExtensionGroup.SetActive(false);

            muxySuccessGroup.SetActive(true);
        }
        else
        {
            muxyPINGroup.SetActive(true);
            muxyGetExtensionGroup.SetActive(true);

            muxySuccessGroup.SetActive(false);
            muxyInvalidPINText.SetActive(Failed);
            muxyPINInput.text = "";

            if (Failed)
            {
                muxyAuthButton.Select();
                muxyPINInput.Select();
            }
        }
    }

    private void OnMuxyIntegrationPressed()
    {
        // Refreshes the panel from the gateway's current state before opening it, and selects the
        // button that matches that state.
        var isAuthed = GatewayManager.Services.IsAuthenticated();
        DisplayMuxyAuthResult(isAuthed, false);
        muxyGatewayMenu.SetActive(true);

        if (isAuthed)
        {
            muxyDeauthButton.Select();
        }
        else
        {
            muxyAuthButton.Select();
        }
    }

    /// <summary>
    /// Handles back in layers: a focused PIN field first gives focus to the auth button, and a
    /// second press closes the menu. Returning true means the press was used up.
    /// </summary>
    public bool MuxyHandleBackPressed()
    {
        if (muxyPINInput.isFocused)
        {
            muxyAuthButton.Select();
            return true;
        }
        if (muxyGatewayMenu.activeSelf)
        {
            CursorManager.Services.RemovePointerInteractionLimiterParent();
            muxyGatewayMenu.SetActive(false);
            SetDefaultSelected();
            return true;
        }
        return false;
    }

    public void OnClickMuxyAuthenticate()
    {
        Debug.Log("Authenticating Muxy PIN");
        // Only starts the attempt. The result is shown by MuxyHandleAuthAttempt when the gateway
        // raises OnAuthAttempt, which OnEnable subscribes to.
        GatewayManager.Services.AuthenticateWithPIN(muxyPINInput.text);
    }

    public void OnClickMuxyDeauthenticate()
    {
        Debug.Log("Deauthenticating Muxy");
        GatewayManager.Services.Deauthenticate();
        DisplayMuxyAuthResult(false, false);
        muxyAuthButton.Select();
    }

    public void OnMuxyClickGetExtension()
    {
        Application.OpenURL("https://dashboard.twitch.tv/extensions/YOUR_EXTENSION_ID");
    }

    private void MuxyHandleAuthAttempt()
    {
        if (GatewayManager.Services.IsAuthenticated())
        {
            Debug.Log("Muxy authenticated successfully!");
            DisplayMuxyAuthResult(true, false);
            muxyDeauthButton.Select();
        }
        else
        {
            Debug.Log("Muxy failed to authenticate!");
            DisplayMuxyAuthResult(false, true);
        }
    }

    private void MuxyOnPINInputSubmit(string text)
    {
        OnClickMuxyAuthenticate();
        // Moves the EventSystem selection off the input field after submitting.
        InputManager.Instance.SetEventsystemCurrent(muxyAuthButton.gameObject);
    }

    /// <summary>
    /// An expanded rebinding dropdown uses up the back press without closing the menu. Otherwise an
    /// active rebinding menu is closed, the fade animator gets its Play trigger and the default
    /// control is selected.
    /// </summary>
    private bool RebindingHandleBackPressed()
    {
        foreach (var d in controlDropDowns)
        {
            if (d.IsExpanded)
            {
                return true;
            }
        }
        if (keyRebindingMenu.activeInHierarchy)
        {
            keyRebindingMenu.SetActive(false);
            fadeInAnimator.SetTrigger("Play");
            SetDefaultSelected();
            return true;
        }
        return false;
    }
    
    private void OnApplicationFocus(bool focus)
    {
        // Game time runs only while the app has focus. Regaining focus sets the time scale to 1
        // whatever it was before, and restores the last selection.
        if (focus)
        {
            Time.timeScale = 1;
            SetLastSelected();
        }
        else
        {
            Time.timeScale = 0;
        }
    }

    private void OnValidate()
    {
        // Uses any camera in the scene rather than Camera.main, which depends on a camera tagged
        // MainCamera being found.
        ResolveDependencies(false);
    }
}
