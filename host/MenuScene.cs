// Scene 0, the menu scene, as its .unity file would hold it: the managers, the splash, and the screens of ScreensManager in
// ScreenID order (screens of jobs still to come stand empty), each with the components and references the game's code expects.
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Services;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class MenuScene
    {
        /// <summary>The screens in ScreenID order, as ScreensManager maps them (its array index is the enum value).</summary>
        static readonly string[] ScreenNames =
        {
            "LoadingScreen", "ExtrasScreen", "CrosswordScreen", "TitleScreen", "CharacterSelect", "LevelSelect", "ShopScreen",
            "AchievementsScreen", "OptionsScreen", "CreditsScreen", "CompendiumScreen", "TutorialScreen", "LanguageSelectScreen",
            "NightmareModeScreen", "PartnerScreen"
        };

        /// <summary>
        /// Builds the menu scene in a fixed order: shared parts, managers, the canvas with its
        /// ScreensManager, then each screen's contents. The screen builders index the screens array
        /// by ScreenID, so they must run after that array is filled.
        /// </summary>
        public static void Build()
        {
            Scenes.BuildCommon();
            // The SFX source returned here goes only to BuildTitle, which stores it on the title
            // screen.
            AudioSource sfxSource = BuildManagers();

            Canvas canvas = Canvas("MainMenuCanvas");
            var screensManager = canvas.gameObject.AddComponent<ScreensManager>();
            var screens = ScreenNames.Select(n => Ui(n, canvas.transform)).ToArray();
            // Every screen starts inactive. Later, the splash's Continue button activates the
            // title through ScreensManager.
            foreach (var screen in screens) screen.SetActive(false);
            // The manager receives the finished, already deactivated array under its serialized
            // name "_screens".
            screensManager.Set("_screens", screens);

            // The splash is a sibling of the screens under the canvas, not an entry of the array,
            // so ScreensManager has no index for it.
            BuildSplash(canvas.transform, screensManager);
            BuildTitle(screens[(int)ScreenID.TitleScreen], screensManager, sfxSource);
            BuildCredits(screens[(int)ScreenID.CreditsScreen], screensManager);
            BuildLanguageSelect(screens[(int)ScreenID.LanguageSelectScreen], screensManager);
            BuildCharacterSelect(screens[(int)ScreenID.CharacterSelect], screensManager);
            BuildLevelSelect(screens[(int)ScreenID.LevelSelect], screensManager);
            BuildNightmareMode(screens[(int)ScreenID.NightmareModeScreen], screensManager);
            BuildPartners(screens[(int)ScreenID.PartnerScreen], screensManager);
            // These two builders take the whole array because each one fills several screens.
            BuildProgressScreens(screens, screensManager);
            BuildOptionsScreens(screens, screensManager);
        }

        /// <summary>The shop, achievements, compendium and tutorial screens (MenuScene.Progress.cs).</summary>
        static partial void BuildProgressScreens(GameObject[] screens, ScreensManager screensManager);

        /// <summary>The options and language screens' options part (MenuScene.Options.cs).</summary>
        static partial void BuildOptionsScreens(GameObject[] screens, ScreensManager screensManager);

        /// <summary>The managers of the menu scene; returns the SFX source the title waits on.</summary>
        static AudioSource BuildManagers()
        {
            // A null parent puts AudioManager and VoiceOverManager at the scene root.
            var sfx = BuildAudio(null);

            var music = Go("TitleMusic").AddComponent<MusicClipPlayer>();
            // The Set calls chain on the same player. Play-on-awake with a clip set means the menu
            // theme needs no call from code to start.
            music.Set("_isPlayMusicClipOnAwake", true).Set("_onAwakeMusicClip", Asset<MusicClip>("Renfield - Main Theme"));

            Go("SaveSystem", null, typeof(SaveSystemInitUtil));
            // The UtilityManager component just added is handed straight to
            // RunEndScreens.Configure.
            RunEndScreens.Configure(Go("UtilityManager", null, typeof(UtilityManager)).GetComponent<UtilityManager>());
            Go("CursorManager", null, typeof(CursorManager));
            return sfx;
        }

        /// <summary>The audio and voice-over managers, which each scene holds; returns the SFX source.</summary>
        internal static AudioSource BuildAudio(Transform parent)
        {
            var audioGo = Go("AudioManager", parent);
            var bgm = Go("BGM", audioGo.transform, typeof(AudioSource)).GetComponent<AudioSource>();
            // BGM loops, and neither it nor SFX plays on its own when the scene loads. A clip has
            // to be started on them.
            bgm.loop = true;
            bgm.playOnAwake = false;
            var sfx = Go("SFX", audioGo.transform, typeof(AudioSource)).GetComponent<AudioSource>();
            sfx.playOnAwake = false;
            var audio = audioGo.AddComponent<AudioManager>();
            // The mixer is referenced through Addressables by the key "MainMixer", not as a direct
            // asset.
            audio.Set("_mixerAsset", new AssetReferenceT<AudioMixer>("MainMixer"))
                .Set("BGMAudioSource", bgm)
                .Set("SFXAudioSource", sfx);
            // Each list holds the assets carrying one label. A clip without the matching label is
            // left out of its list.
            audio.BackgroundMusicList = Label<MusicClip>("music");
            audio.UISoundEffectsList = Label<SFXClip>("sfx_ui");
            audio.OtherSoundEffectsList = Label<SFXClip>("sfx_other");
            audio.BossSoundEffectsList = Label<SFXClip>("sfx_boss");
            audio.EnemySoundEffectsList = Label<SFXClip>("sfx_enemy");
            audio.WeaponSoundEffectsList = Label<SFXClip>("sfx_weapon");

            var voiceGo = Go("VoiceOverManager", parent);
            var voiceSource = Go("Voice", voiceGo.transform, typeof(AudioSource)).GetComponent<AudioSource>();
            voiceSource.playOnAwake = false;
            // The voice manager gets its own source, separate from SFX and BGM, and one pool per
            // actor.
            voiceGo.AddComponent<VoiceOverManager>()
                .Set("voiceSource", voiceSource)
                .Set("voicePools", VoicePools());
            return sfx;
        }

        /// <summary>A voice pool per voice actor; its lines are the VoiceClip assets labelled voice_&lt;actor&gt;_&lt;category&gt;.</summary>
        public static List<VoicePool> VoicePools()
        {
            // Lines builds the label from the actor's enum name and the category, then lower-cases
            // it. For example, an actor value X with "gameover" looks up "voice_x_gameover".
            List<VoiceClip> Lines(VoiceOverManager.VOICEACTOR actor, string category) => Label<VoiceClip>($"voice_{actor}_{category}".ToLowerInvariant()).ToList();
            // Makes one pool for each VOICEACTOR value, in declaration order. poolName keeps the
            // enum name's case, unlike the labels.
            return System.Enum.GetValues(typeof(VoiceOverManager.VOICEACTOR)).Cast<VoiceOverManager.VOICEACTOR>().Select(actor => new VoicePool
            {
                poolName = actor.ToString(),
                voiceActor = actor,
                unlockClips = Lines(actor, "unlock"),
                gameOverClips = Lines(actor, "gameover"),
                nearDeathClips = Lines(actor, "neardeath"),
                roomClearClips = Lines(actor, "roomclear"),
                levelUpClips = Lines(actor, "levelup"),
                CharSelectClips = Lines(actor, "charselect")
            }).ToList();
        }

        /// <summary>
        /// Builds the splash as a sibling of the screens, with its texts and a Continue button that
        /// hands over to the title screen.
        /// </summary>
        static void BuildSplash(Transform canvas, ScreensManager screensManager)
        {
            var splash = Ui("SplashScreen", canvas);
            // Gives the splash an animator whose controller has one state, "Splash", set up with
            // 2f and false.
            Animator(splash, Controller("Splash", ("Splash", 2f, false)));
            Text(splash.transform, "Logo", "Renfield: Bring Your Own Blood", false);
            var warning = Text(splash.transform, "Warning", "This game contains flashing lights and violence.", false);
            // The text's object is found by its name so the warning component sits beside the text
            // it is given.
            splash.transform.Find("Warning").gameObject.AddComponent<SplashScreenWarningText>().Set("_text", warning);
            var autosave = Text(splash.transform, "Autosave", "This game saves automatically. Do not turn off your device while the autosave icon is shown.", false);
            splash.transform.Find("Autosave").gameObject.AddComponent<SplashScreenAutosaveText>().Set("_text", autosave);
            Text(splash.transform, "PressAnyButton", "Press any button");
            var continueButton = Button(splash.transform, "Continue", null, false);
            // Persistent calls are stored on the button like ones set in the Inspector. On click
            // they activate ScreenID.TitleScreen, then deactivate the splash.
            continueButton.onClick.AddPersistentCall(screensManager, nameof(ScreensManager.ActivateScreen), (int)ScreenID.TitleScreen);
            continueButton.onClick.AddPersistentCall(splash, nameof(GameObject.SetActive), false);
            // SplashScreen is given the same button that carries the two calls above.
            splash.AddComponent<SplashScreen>().continueButton = continueButton;
        }

        static void BuildTitle(GameObject screen, ScreensManager screensManager, AudioSource sfxSource)
        {
            var buttons = Ui("Buttons", screen.transform).transform;
            Button newGame = Button(buttons, "NewGame", "New Game");
            Button shop = Button(buttons, "Shop", "Shop");
            Button achievement = Button(buttons, "Achievements", "Achievements");
            Button compendium = Button(buttons, "Compendium", "Compendium");
            Button options = Button(buttons, "Options", "Options");
            Button tutorial = Button(buttons, "Tutorial", "Tutorial");
            Button credits = Button(buttons, "Credits", "Credits");
            Button exit = Button(buttons, "Quit", "Quit");
            // Vertical receives the eight buttons in their on-screen order, New Game first and
            // Quit last.
            Vertical(newGame, shop, achievement, compendium, options, tutorial, credits, exit);

            var autoSave = Ui("AutosaveIcon", screen.transform);
            // The autosave icon's controller has an "Idle" state and an "Autosave loop" state that
            // is marked to loop. TitleScreenManager holds this animator.
            var autoSaveAnimator = Animator(autoSave, Controller("Autosave", ("Idle", 0f, false), ("Autosave loop", 1f, true)));

            var unlockPrompt = Ui("UnlockPrompt", screen.transform);
            Text(unlockPrompt.transform, "Text", "New items are available in the shop!");
            Button promptButton = Button(unlockPrompt.transform, "PromptOk", "OK");
            // The prompts start hidden. The "New!" indicators are parented under the Shop and
            // Tutorial buttons, so they sit inside those buttons' hierarchy.
            unlockPrompt.SetActive(false);
            var costumePrompt = Ui("CostumeUnlockPrompt", screen.transform);
            Text(costumePrompt.transform, "Text", "New costumes are available!");
            costumePrompt.SetActive(false);
            var shopNew = Ui("ShopNewIndicator", shop.transform);
            var shopNewText = Text(shopNew.transform, "Text", "New!");
            shopNew.SetActive(false);
            var tutorialNew = Ui("TutorialNewIndicator", tutorial.transform);
            var tutorialNewText = Text(tutorialNew.transform, "Text", "New!");
            tutorialNew.SetActive(false);

            var title = screen.AddComponent<TitleScreenManager>();
            // TitleScreenManager and MainMenuUnlockManager point at each other, so both are added
            // before either is wired.
            var unlockManager = screen.AddComponent<MainMenuUnlockManager>();
            unlockManager.titleScreenManager = title;
            unlockManager.unlockPromptObject = unlockPrompt;
            unlockManager.unlockCostumePromptObject = costumePrompt;
            unlockManager.shopNewItemIndicator = shopNew;
            unlockManager.tutorialNewItemIndicator = tutorialNew;
            unlockManager.indicatorText = shopNewText;
            unlockManager.tutorialIndicatorText = tutorialNewText;
            unlockManager.promptButton = promptButton;
            // The unlock manager gets the shop button as well as the shop's indicator and its
            // text.
            unlockManager.shopButton = shop;

            title.scManager = screensManager;
            title.unlockManager = unlockManager;
            title.newGame = newGame;
            title.shop = shop;
            title.achievement = achievement;
            title.compendium = compendium;
            title.options = options;
            title.tutorial = tutorial;
            title.credits = credits;
            title.exit = exit;
            title.compendiumData = Asset<CompendiumData>("Compendium");
            title.autoSaveAnimator = autoSaveAnimator;
            // The SFX source from BuildManagers is set by its serialized name, like the other
            // underscore fields.
            title.Set("_audioSource", sfxSource);
        }

        static void BuildCredits(GameObject screen, ScreensManager screensManager)
        {
            // The bats' intro brings the names' groups in (the screen's OnDisable turns them off).
            var introBats = State("IntroBats", 2f);
            // The credits controller holds the single "IntroBats" state, whose clip is filled per
            // group below.
            Animator(screen, Controller("Credits", introBats));
            Text(screen.transform, "Title", "Credits");
            var names = new List<GameObject>();
            foreach (string section in new[] { "Developed by Calvedex Studios", "Thank you for playing!" })
            {
                // Group numbers come from names.Count before the Add, so the groups are "Group 1"
                // and "Group 2".
                var group = Ui("Group " + (names.Count + 1), screen.transform);
                // The curve path is the group's name, matching a direct child of the animated
                // screen. Playing the intro holds each group active from 0 to 2 seconds.
                introBats.clip.SetCurve(group.name, typeof(GameObject), "m_IsActive", AnimationCurve.Constant(0f, 2f, 1f));
                var entry = Text(group.transform, "Entry", section).gameObject;
                // Each entry starts off inside its group. CreditsScreen receives the entries, not
                // the groups, as creditNames.
                entry.SetActive(false);
                names.Add(entry);
            }
            var creditsScreen = screen.AddComponent<CreditsScreen>();
            creditsScreen.scManager = screensManager;
            creditsScreen.creditNames = names;
        }

        static void BuildLanguageSelect(GameObject screen, ScreensManager screensManager)
        {
            Text(screen.transform, "Title", "Language");
            var content = Ui("Content", screen.transform);
            var panel = screen.AddComponent<LanguagePanel>();
            panel.screensManager = screensManager;
            // LanguagePanel instantiates this prefab's buttons under Content.
            panel.languageButtonPrefab = Prefabs.LanguageButton();
            panel.buttonsContent = content.transform;
            // Resources.Load returns null if no LocalizationAssetBindings asset is named
            // "LocalizationBindings" in a Resources folder.
            panel.bindings = Resources.Load<LocalizationAssetBindings>("LocalizationBindings");
        }
    }
}
