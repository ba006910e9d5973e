// Scene 0, the Options screen, as the menu scene holds it: OptionsManager with its controls (the master, music and sound
// volumes, resolution, frame rate and windowed mode, colour-blind filter, haptics, aiming support, speedrun timer, the
// Language screen's button), the Controls menu it opens (a row per rebindable action: InputRebind, DirectionalInputRebind,
// MouseInputRebind, the reset of every bind, the controller's alternative layout) and the Muxy menu (PIN, link, unlink);
// and what the options reach in the scene: the GatewayManager (Muxy) and the VisualEffectsManager (colour-blind filter),
// with the project's render pipeline whose ColorBlindBlit feature the filter sets. The run's pause menu builds the same
// screen (StageScene.Options.cs).
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using Cyan;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class MenuScene
    {
        /// <summary>
        /// Builds the two scene-wide managers as their own GameObjects first, then fills the
        /// Options screen. The screen is picked from screens by casting ScreenID.OptionsScreen to
        /// an int, so the array must already be ordered as the enum is. If an entry were missing or
        /// out of place, the Options controls would land on another screen's object.
        /// </summary>
        static partial void BuildOptionsScreens(GameObject[] screens, ScreensManager screensManager)
        {
            // The GatewayManager object is created at the scene's root (no parent) and gets its
            // GameLogo texture from the project's assets.
            Go("GatewayManager", null, typeof(GatewayManager)).GetComponent<GatewayManager>().GameLogo = Asset<Texture2D>("Renfield Logo");
            // The VisualEffectsManager is given an empty _vfxPrefabs dictionary, so no
            // visual-effect prefabs are registered in this scene.
            Go("VisualEffectsManager", null, typeof(VisualEffectsManager))
                .GetComponent<VisualEffectsManager>().Set("_vfxPrefabs", new SerializableDictionary<string, GameObject>());

            // The index comes from the enum's value. Each screen of the menu is one element of the
            // same array, so the OptionsScreen value is this screen's slot.
            var screen = screens[(int)ScreenID.OptionsScreen];
            // The Canvas goes on the screen object itself, so every control built below renders
            // under it.
            screen.AddComponent<Canvas>();
            Text(screen.transform, "Title", "Options");
            // No Back button is passed here, so Options builds its own Back row at the end of the
            // list. The menu's ScreensManager goes to OptionsManager as its screenManager.
            Options(screen, screensManager);
        }

        /// <summary>The project's Graphics settings: URP, whose renderer has the ColorBlindBlit feature (Cyan's Blit) with the
        /// colour-blind material, as the project holds it for every scene.</summary>
        public static void RenderPipeline()
        {
            // The blit feature is a ScriptableObject and is created in memory, as is the renderer
            // data that holds it.
            var blit = ScriptableObject.CreateInstance<Blit>();
            blit.name = "ColorBlindBlit";
            // AfterRenderingPostProcessing runs the blit once post-processing is done, so the
            // colour-blind material works on the finished image.
            blit.settings.Event = RenderPassEvent.AfterRenderingPostProcessing;
            blit.settings.blitMaterial = Asset<Material>("ColorBlind");
            var renderer = ScriptableObject.CreateInstance<UniversalRendererData>();
            renderer.name = "Renderer";
            // Adding the feature to rendererFeatures is what makes the renderer run it; a feature
            // that is built but not added does nothing.
            renderer.rendererFeatures.Add(blit);
            // Setting GraphicsSettings.defaultRenderPipeline makes this URP asset, with its single
            // renderer, the pipeline for every camera that has no override.
            GraphicsSettings.defaultRenderPipeline = UniversalRenderPipelineAsset.Create(renderer);
        }

        /// <summary>The options on a screen: in the menu the screens manager takes Back and Language; in a run (no screens
        /// manager) the screen's owner wires onExit and onOpenLanguageSelect. The screen's own Back button, if it has one,
        /// is the options' Back.</summary>
        public static OptionsManager Options(GameObject screen, ScreensManager screensManager, Button back = null)
        {
            // The OptionsManager sits on the screen object. Every reference it needs is handed
            // over in one chain at the end, after each control exists.
            var options = screen.AddComponent<OptionsManager>();

            // The settings list is a ScrollRect whose Content child holds every row. The
            // ScrollRect's content must be that child's RectTransform or the list won't scroll.
            var scroll = Ui("Settings", screen.transform, typeof(ScrollRect));
            var content = Ui("Content", scroll.transform).transform;
            scroll.GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
            // ScrollRectAutoScroll gets the same ScrollRect. The component returned by Set is
            // kept, because OptionsManager receives it as selfScroller.
            var selfScroller = scroll.AddComponent<ScrollRectAutoScroll>().Set("_scrollRect", scroll.GetComponent<ScrollRect>());

            // Each control below goes under its own labelled row inside Content. The rows are
            // created in this order, which is also the order handed to Vertical.
            Slider master = VolumeSlider(content, "MasterVolume", "Master Volume");
            Slider music = VolumeSlider(content, "MusicVolume", "Music Volume");
            Slider sfx = VolumeSlider(content, "SfxVolume", "Sound Effects Volume");
            TMP_Dropdown resolution = Dropdown(content, "Resolution", "Resolution");
            TMP_Dropdown frameRate = Dropdown(content, "FrameRate", "Frame Rate");
            Toggle windowed = Toggle(content, "Windowed", "Windowed");
            TMP_Dropdown colorblind = Dropdown(content, "ColorblindMode", "Colorblind Mode");
            TMP_Dropdown haptics = Dropdown(content, "Haptics", "Haptic Feedback");
            // As the scene holds them: the filters and the haptics levels, on no filter and normal haptics.
            colorblind.options = Items(System.Enum.GetNames(typeof(ColorBlindType)));
            // The haptics items are the keys of InputManager.HapticsFeedbackMultipliers, in that
            // dictionary's enumeration order. The dropdown index therefore points at a key's
            // position, not at the key itself.
            haptics.options = Items(InputManager.HapticsFeedbackMultipliers.Keys.ToArray());
            // SetValueWithoutNotify selects the third item (index 2) without raising
            // onValueChanged, so no listener runs while the screen is being built.
            haptics.SetValueWithoutNotify(2);
            Toggle aiming = Toggle(content, "AimingSupport", "Aiming Support");
            Toggle speedrun = Toggle(content, "SpeedrunTimer", "Speedrun Timer");
            Button language = Button(content, "Language", "Language");
            Button controls = Button(content, "Controls", "Controls");
            Button muxy = Button(content, "Muxy", "Muxy Integration");
            // When the caller passes the screen's own Back button, no Back row is built. The
            // passed button is then the one that goes into the navigation and into OptionsManager.
            back ??= Button(content, "Back", "Back", false);
            // The call to OnBackButtonPressed is added in both cases. A passed-in button keeps
            // whatever it already had on onClick and gains this call after it.
            back.onClick.AddPersistentCall(options, nameof(OptionsManager.OnBackButtonPressed));
            // Vertical gets every selectable from top to bottom, with Back last. A passed-in Back
            // may sit outside Content, yet it still closes the chain.
            Vertical(master, music, sfx, resolution, frameRate, windowed, colorblind, haptics, aiming, speedrun, language, controls, muxy, back);
            // The version text starts empty, and a VersionManager is added to the text's object.
            Text(screen.transform, "Version", "", false).gameObject.AddComponent<VersionManager>();

            // The Muxy menu is built after the rows. Its out parameters are the inputs, groups and
            // buttons that OptionsManager needs to switch between the PIN, linked and
            // get-extension states.
            var muxyMenu = MuxyMenu(screen.transform, options, out var pin, out var pinGroup, out var success, out var getExtension,
                out var invalid, out var auth, out var deauth, out var getExtensionButton);
            // The fade's controller holds Idle and a 0.25 s Fade In state that returns to Idle.
            // Fade In is entered only by the Play trigger.
            var fade = Animator(Ui("Fade", screen.transform), Controller("Fade In", State("Idle"), State("Fade In", 0.25f, next: "Idle", enteredBy: new[] { "Play" })));
            var controlsMenu = ControlsMenu(screen.transform, options, out var keybindScroller, out var controlDropdowns);
            // The Controls button has two persistent calls, run in order. The first activates the
            // Controls menu, which is built inactive. The second fires Play on the fade animator,
            // so the fade starts once the menu is visible.
            controls.onClick.AddPersistentCall(controlsMenu, nameof(GameObject.SetActive), true);
            controls.onClick.AddPersistentCall(fade, nameof(UnityEngine.Animator.SetTrigger), "Play");

            // screensManager is null when a run builds this screen. The two curves are inverses:
            // volumeCurveSlider maps a slider value of 0..1 to -80..0 dB (0.5 gives -40 dB), and
            // volumeCurveDecibel maps -80..0 dB back to 0..1 (-20 dB gives 0.75). The last two
            // entries are new, empty UnityEvents that a run's owner can add listeners to.
            options.Set("screenManager", screensManager)
                .Set("firstSelected", master.gameObject)
                .Set("masterAudioSlider", master)
                .Set("bgmSlider", music)
                .Set("sfxSlider", sfx)
                .Set("volumeCurveSlider", AnimationCurve.Linear(0f, -80f, 1f, 0f))
                .Set("volumeCurveDecibel", AnimationCurve.Linear(-80f, 0f, 0f, 1f))
                .Set("scrollRect", scroll.GetComponent<ScrollRect>())
                .Set("resolutionDropdown", resolution)
                .Set("framerateDropdown", frameRate)
                .Set("windowedModeToggle", windowed)
                .Set("_speedRunTimerToggle", speedrun)
                .Set("_aimingSupportToggle", aiming)
                .Set("colorblindModeDropdown", colorblind)
                .Set("muxyIntegration", muxy)
                .Set("languagesButton", language)
                .Set("selfScroller", selfScroller)
                .Set("hapticsFeedbackDropdown", haptics)
                .Set("muxyGatewayMenu", muxyMenu)
                .Set("muxyPINInput", pin)
                .Set("muxyPINGroup", pinGroup)
                .Set("muxySuccessGroup", success)
                .Set("muxyGetExtensionGroup", getExtension)
                .Set("muxyInvalidPINText", invalid)
                .Set("muxyAuthButton", auth)
                .Set("muxyDeauthButton", deauth)
                .Set("muxyGetExtensionButton", getExtensionButton)
                .Set("keyRebindingMenu", controlsMenu)
                .Set("fadeInAnimator", fade)
                .Set("controlDropDowns", controlDropdowns)
                .Set("keybindScroller", keybindScroller)
                .Set("onOpenLanguageSelect", new UnityEvent())
                .Set("onExit", new UnityEvent());
            // The manager is returned so that a run's owner can wire onExit and
            // onOpenLanguageSelect, which start empty.
            return options;
        }

        /// <summary>
        /// A row is a child named after the control plus " Row", holding a Label text. The control
        /// itself becomes the row's child, so each control sits two levels below Content.
        /// </summary>
        static Transform Row(Transform parent, string name, string label)
        {
            var row = Ui(name + " Row", parent).transform;
            Text(row, "Label", label);
            return row;
        }

        /// <summary>
        /// The slider's Image is also its target graphic. The 0..1 range matches the domain of
        /// volumeCurveSlider, so every slider value maps to a decibel level.
        /// </summary>
        static Slider VolumeSlider(Transform parent, string name, string label)
        {
            var slider = Ui(name, Row(parent, name, label), typeof(Image), typeof(Slider)).GetComponent<Slider>();
            slider.targetGraphic = slider.GetComponent<Image>();
            slider.minValue = 0f;
            slider.maxValue = 1f;
            return slider;
        }

        /// <summary>
        /// The caption starts empty. TMP_Dropdown writes the selected option's text into
        /// captionText when it refreshes.
        /// </summary>
        static TMP_Dropdown Dropdown(Transform parent, string name, string label)
        {
            var dropdown = Ui(name, Row(parent, name, label), typeof(Image), typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            dropdown.targetGraphic = dropdown.GetComponent<Image>();
            dropdown.captionText = Text(dropdown.transform, "Caption", "", false);
            return dropdown;
        }

        /// <summary>
        /// The toggle's Image serves as its target graphic, and no other graphic is set on it.
        /// </summary>
        static Toggle Toggle(Transform parent, string name, string label)
        {
            var toggle = Ui(name, Row(parent, name, label), typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            toggle.targetGraphic = toggle.GetComponent<Image>();
            return toggle;
        }

        /// <summary>The Muxy menu: the PIN the streamer got from the Muxy extension, linking and unlinking, and the way to the
        /// extension; hidden until the Muxy button opens it.</summary>
        static GameObject MuxyMenu(Transform parent, OptionsManager options, out TMP_InputField pin, out GameObject pinGroup,
            out GameObject success, out GameObject getExtension, out GameObject invalid, out Button auth, out Button deauth,
            out Button getExtensionButton)
        {
            // Every group of the menu is a child of one root. Deactivating that root hides all of
            // them, whatever each group's own active state is.
            var menu = Ui("Muxy Menu", parent);
            Text(menu.transform, "Title", "Muxy Integration");

            pinGroup = Ui("PIN", menu.transform);
            Text(pinGroup.transform, "Label", "Enter the PIN shown by the Muxy extension");
            pin = Ui("MuxyPIN", pinGroup.transform, typeof(Image), typeof(TMP_InputField)).GetComponent<TMP_InputField>();
            pin.targetGraphic = pin.GetComponent<Image>();
            pin.textComponent = Text(pin.transform, "Text", "", false);
            // ContentType.Pin makes the TMP field accept digits only and show them masked.
            pin.contentType = TMP_InputField.ContentType.Pin;
            auth = Button(pinGroup.transform, "MuxyLink", "Link");
            // Link calls OnClickMuxyAuthenticate on the OptionsManager. That manager also holds
            // the field, the groups and the invalid-PIN text, so it can read the PIN and show the
            // result.
            auth.onClick.AddPersistentCall(options, nameof(OptionsManager.OnClickMuxyAuthenticate));
            // The Invalid PIN text is a direct child of the menu, not of the PIN group, so hiding
            // the PIN group leaves it as it is.
            invalid = Text(menu.transform, "Invalid PIN", "Invalid PIN").gameObject;

            success = Ui("Linked", menu.transform);
            Text(success.transform, "Label", "Linked to Muxy!");
            deauth = Button(success.transform, "MuxyUnlink", "Unlink");
            deauth.onClick.AddPersistentCall(options, nameof(OptionsManager.OnClickMuxyDeauthenticate));

            getExtension = Ui("Get Extension", menu.transform);
            Text(getExtension.transform, "Label", "Viewers act through the Muxy extension on Twitch");
            getExtensionButton = Button(getExtension.transform, "MuxyGetExtension", "Get the extension");
            getExtensionButton.onClick.AddPersistentCall(options, nameof(OptionsManager.OnMuxyClickGetExtension));

            // Only the PIN field, Link and the get-extension button are chained for navigation.
            // Unlink is left out of the chain.
            Vertical(pin, auth, getExtensionButton);
            menu.SetActive(false);
            return menu;
        }

        /// <summary>The actions a key rebinds (InputRebind), in the Controls menu's order.</summary>
        static readonly (string name, string label, WhatButton button)[] KeyRows =
        {
            ("SpecialAttack", "Special Attack", WhatButton.CHARACTER_SPECIAL_ATTACK),
            ("GrabVictim", "Grab Victim", WhatButton.CHARACTER_GRAB_VICTIM),
            ("DPSChart", "Show DPS Chart", WhatButton.CHARACTER_SHOW_HIDE_DPS_CHART),
            ("Pause", "Pause", WhatButton.CHARACTER_PAUSE),
            ("Confirm", "Confirm", WhatButton.UI_CONFIRM),
            ("Cancel", "Cancel", WhatButton.UI_CANCEL),
            ("Reroll", "Reroll", WhatButton.UI_USE_REROLL),
            ("PreviousCategory", "Previous Category", WhatButton.UI_PREVIOUS_CATEGORY),
            ("NextCategory", "Next Category", WhatButton.UI_NEXT_CATEGORY),
            ("NightmareMode", "Nightmare Mode", WhatButton.UI_OPEN_NIGHTMARE_MODE),
            ("NightmareChart", "Nightmare Mode Chart", WhatButton.UI_SHOW_NIGHTMARE_CHART),
            ("Partners", "Partners", WhatButton.UI_OPEN_PARTNER_SYSTEM),
        };

        /// <summary>The directions (DirectionalInputRebind: the WASD or arrow key of the direction).</summary>
        static readonly (string name, string label, WhatButton button)[] DirectionRows =
        {
            ("MoveUp", "Move Up", WhatButton.UI_UP),
            ("MoveDown", "Move Down", WhatButton.UI_DOWN),
            ("MoveLeft", "Move Left", WhatButton.UI_LEFT),
            ("MoveRight", "Move Right", WhatButton.UI_RIGHT),
        };

        /// <summary>The Controls menu: a row per rebindable action, showing its key; a key row's button waits for the next key
        /// (InputRebind), a direction's or banish's dropdown picks which of its keys to rebind, or the controller's layout.
        /// Reset Controls removes every saved bind.</summary>
        static GameObject ControlsMenu(Transform parent, OptionsManager options, out ScrollRect keybindScroller, out List<TMP_Dropdown> dropdowns)
        {
            // The Controls menu has its own ScrollRect, separate from the settings list.
            // keybindScroller hands it to OptionsManager, and a second ScrollRectAutoScroll is
            // given the same ScrollRect.
            var menu = Ui("Controls Menu", parent);
            Text(menu.transform, "Title", "Controls");
            var scroll = Ui("Keybinds", menu.transform, typeof(ScrollRect));
            var content = Ui("Content", scroll.transform).transform;
            keybindScroller = scroll.GetComponent<ScrollRect>();
            keybindScroller.content = content.GetComponent<RectTransform>();
            scroll.AddComponent<ScrollRectAutoScroll>().Set("_scrollRect", keybindScroller);

            // dropdowns collects the four direction dropdowns in DirectionRows order and then
            // Banish, five in all. The key rows are buttons and are not in this list.
            dropdowns = new List<TMP_Dropdown>();
            // selectables is the menu's navigation order: 4 direction dropdowns, 12 key buttons,
            // Banish, Reset Controls and Back, 19 items in all.
            var selectables = new List<Selectable>();
            foreach (var (name, label, button) in DirectionRows)
            {
                // For the keyboard the dropdown offers a title item and then the WASD or the arrow
                // key. For a controller it offers a title item and then the default or the
                // alternative layout.
                var dropdown = DropdownRebindRow<DirectionalInputRebind>(content, name, label, button,
                    new[] { "Rebind", "WASD key", "Arrow key" }, new[] { "Controller layout", "Default", "Alternative" });
                dropdowns.Add(dropdown);
                selectables.Add(dropdown);
            }
            foreach (var (name, label, button) in KeyRows)
                selectables.Add(KeyRebindRow(content, name, label, button));
            // Banish is built as a dropdown row, like the directions, but with MouseInputRebind.
            // Its keyboard items let the player choose between a key and a mouse button.
            var banish = DropdownRebindRow<MouseInputRebind>(content, "Banish", "Banish", WhatButton.UI_BANISH,
                new[] { "Rebind", "Key", "Mouse button" }, new[] { "Controller layout", "Default", "Alternative" });
            dropdowns.Add(banish);
            selectables.Add(banish);

            // RemoveAllBinds sits on the menu root, and Reset Controls calls its Remove method.
            var removeAll = menu.AddComponent<RemoveAllBinds>();
            Button reset = Button(menu.transform, "ResetControls", "Reset Controls");
            reset.onClick.AddPersistentCall(removeAll, nameof(RemoveAllBinds.Remove));
            Button back = Button(menu.transform, "ControlsBack", "Back", false);
            // The Controls menu's Back calls the same OnBackButtonPressed as the options' own
            // Back. What that call does while the Controls menu is open is decided in
            // OptionsManager.
            back.onClick.AddPersistentCall(options, nameof(OptionsManager.OnBackButtonPressed));
            selectables.Add(reset);
            selectables.Add(back);
            Vertical(selectables.ToArray());

            // AssignDefaultSelected gets the first selectable, the Move Up dropdown, as its
            // default.
            menu.AddComponent<AssignDefaultSelected>().defaultSelectedBTN = selectables[0].gameObject;
            // The controller layouts are attached to the menu root through
            // SetControllerAlternativeBind.
            AlternativeControllerBinds(menu.AddComponent<SetControllerAlternativeBind>());
            // The menu starts inactive. The Controls button's first persistent call is what
            // activates it.
            menu.SetActive(false);
            return menu;
        }

        /// <summary>A key row: the action's name, and a button showing its key that waits for the next key when pressed (a "Press
        /// a key" prompt shows meanwhile).</summary>
        static Button KeyRebindRow(Transform parent, string name, string label, WhatButton button)
        {
            var row = Row(parent, name, label);
            // The InputRebind sits on the row, and its button field takes the action's WhatButton.
            var rebind = row.gameObject.AddComponent<InputRebind>().Set("button", button);
            // The button has no label text of its own: its visible text is the Key text that
            // KeyText puts under it.
            Button key = Button(row, "Rebind" + name, null);
            KeyText(key.transform, button);
            key.onClick.AddPersistentCall(rebind, nameof(InputRebind.TryModifyingBind));
            var waiting = Text(row, "Waiting", "Press a key").gameObject;
            waiting.SetActive(false);
            // Each of the two events sets the Waiting prompt's active state. The prompt shows
            // while rebinding starts and hides when rebinding finishes.
            rebind.Set("onStartRebinding", Event(waiting, true)).Set("onFinishRebinding", Event(waiting, false));
            // The key button is returned, not the row, because the button is what takes part in
            // navigation.
            return key;
        }

        /// <summary>A row whose dropdown picks what to rebind (its first item is the dropdown's title), showing the action's key.</summary>
        static TMP_Dropdown DropdownRebindRow<T>(Transform parent, string name, string label, WhatButton button, string[] keyboard, string[] controller)
            where T : InputRebind
        {
            var row = Row(parent, name, label);
            // Unlike a key row, the key text here sits directly on the row, beside the dropdown
            // rather than inside a button.
            KeyText(row, button);
            var dropdown = Ui("Rebind" + name, row, typeof(Image), typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            dropdown.targetGraphic = dropdown.GetComponent<Image>();
            dropdown.captionText = Text(dropdown.transform, "Caption", "", false);
            // T must derive from InputRebind, so both DirectionalInputRebind and MouseInputRebind
            // take the same fields: the button, then one option list for the keyboard and one for
            // the controller.
            var rebind = row.gameObject.AddComponent<T>()
                .Set("button", button)
                .Set("optionsKeyboard", Items(keyboard))
                .Set("optionsController", Items(controller));
            var waiting = Text(row, "Waiting", "Press a key").gameObject;
            waiting.SetActive(false);
            rebind.Set("onStartRebinding", Event(waiting, true)).Set("onFinishRebinding", Event(waiting, false));
            // The dropdown's onValueChanged calls SetCurrent on the rebind component. The method
            // is named by a string here, not by nameof.
            dropdown.onValueChanged.AddPersistentCall(rebind, "SetCurrent");
            return dropdown;
        }

        /// <summary>
        /// One OptionData is made per string, in the same order, so item i of the list shows
        /// texts[i]. An empty array gives an empty list.
        /// </summary>
        static List<TMP_Dropdown.OptionData> Items(string[] texts) => texts.Select(t => new TMP_Dropdown.OptionData(t)).ToList();

        /// <summary>The key (or button) bound to the action on the device in use, as the game's DynamicText writes it.</summary>
        static void KeyText(Transform parent, WhatButton button)
        {
            // The text is created empty. A DynamicText is added with the template "#" and a single
            // setting for this WhatButton, shown on both devices.
            var text = Text(parent, "Key", "", false);
            text.gameObject.AddComponent<DynamicText>()
                .Set("myText", "#")
                .Set("layering", new NonUILayering())
                .Set("settings", new List<TextSetting> { new TextSetting { whatButton = button, displayIfDevice = DisplayDevice.BOTH } });
        }

        /// <summary>
        /// Each call makes a new UnityEvent with one persistent SetActive call, so the start and
        /// finish events of a row never share listeners.
        /// </summary>
        static UnityEvent Event(GameObject target, bool active)
        {
            var e = new UnityEvent();
            e.AddPersistentCall(target, nameof(GameObject.SetActive), active);
            return e;
        }

        /// <summary>The controller's two layouts, one binding each (default first): the alternative one swaps the face buttons,
        /// the shoulders and the triggers, and moves with the left stick instead of the D-pad.</summary>
        static void AlternativeControllerBinds(SetControllerAlternativeBind alternative)
        {
            // Each action has the standard path as its first binding (index 0) and the alternative
            // as its second (index 1). For Submit, for example, binding 0 is the south face button
            // and binding 1 is the east one.
            InputAction Action(string name, string standard, string alternate)
            {
                var action = new InputAction(name, InputActionType.Button, standard);
                action.AddBinding(alternate);
                return action;
            }
            alternative.submit = Action("Submit", "<Gamepad>/buttonSouth", "<Gamepad>/buttonEast");
            alternative.cancel = Action("Cancel", "<Gamepad>/buttonEast", "<Gamepad>/buttonSouth");
            // The four directions use the D-pad in the default layout and the left stick's
            // directions in the alternative one.
            alternative.up = Action("Up", "<Gamepad>/dpad/up", "<Gamepad>/leftStick/up");
            alternative.down = Action("Down", "<Gamepad>/dpad/down", "<Gamepad>/leftStick/down");
            alternative.left = Action("Left", "<Gamepad>/dpad/left", "<Gamepad>/leftStick/left");
            alternative.right = Action("Right", "<Gamepad>/dpad/right", "<Gamepad>/leftStick/right");
            alternative.specialAttack = Action("SpecialAttack", "<Gamepad>/buttonSouth", "<Gamepad>/buttonEast");
            // Select and Start have the same path in both bindings, so they stay where they are
            // whichever layout is in use.
            alternative.showChart = Action("DPSChart", "<Gamepad>/select", "<Gamepad>/select");
            alternative.pause = Action("Pause", "<Gamepad>/start", "<Gamepad>/start");
            alternative.reroll = Action("Reroll", "<Gamepad>/buttonNorth", "<Gamepad>/buttonWest");
            alternative.grabVictim = Action("GrabVictim", "<Gamepad>/buttonWest", "<Gamepad>/buttonNorth");
            // Banish takes the same two paths as GrabVictim, west by default and north in the
            // alternative layout.
            alternative.banish = Action("Banish", "<Gamepad>/buttonWest", "<Gamepad>/buttonNorth");
            alternative.previousCategory = Action("PreviousCategory", "<Gamepad>/leftShoulder", "<Gamepad>/leftTrigger");
            alternative.nextCategory = Action("NextCategory", "<Gamepad>/rightShoulder", "<Gamepad>/rightTrigger");
            alternative.openNightmare = Action("OpenNightmare", "<Gamepad>/leftTrigger", "<Gamepad>/leftShoulder");
            alternative.nightmareChart = Action("NightmareChart", "<Gamepad>/rightTrigger", "<Gamepad>/rightShoulder");
        }
    }
}
