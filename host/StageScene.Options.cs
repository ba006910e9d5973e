// The stage scene's options and debug pieces: the pause menu's Options screen filled with the options (and the Language
// screen they open in a run), the debug panel PerformanceMetrics shows on F1 (stats, the cheat buttons, and the Debug*Button
// prefabs it fills with a button per weapon, talent, achievement, familiar, power-up and room), and what the
// GatewayManager (Muxy) puts above an enemy a viewer names.
using CalveDex.Enemies;
using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class StageScene
    {
        /// <summary>
        /// Builds the Options and Language screens first, then the debug canvas, and then equips
        /// the gateway; the gateway steps need the managers tree to hold a GatewayManager.
        /// </summary>
        static partial void BuildOptionsAndDebug(GameplayUIManager hud, Transform managers)
        {
            InRunOptions(hud);
            DebugPanel();
            // GetComponentInChildren looks at managers itself and its active descendants and takes
            // the first GatewayManager it finds; if there is none it returns null, and the
            // assignment below throws.
            var gateway = managers.GetComponentInChildren<GatewayManager>();
            gateway.EnemyNamePrefab = ViewerName();
            gateway.GameLogo = Asset<Texture2D>("Renfield Logo");
        }

        /// <summary>The pause menu's Options screen: the options, whose Back (or Cancel) closes it and gives the control back to
        /// the pause menu; its Language button opens the run's Language screen, whose Back comes back to the options.</summary>
        static void InRunOptions(GameplayUIManager hud)
        {
            var screen = hud.transform.Find("Options Screen").gameObject;
            var pause = hud.PauseMenu;
            // Back comes from the existing Options screen rather than being built here, so that
            // screen must already have a child named "Back" with a Button.
            Button back = screen.transform.Find("Back").GetComponent<Button>();
            // A fresh ButtonClickedEvent drops every listener the Back button carried, so it
            // reaches MenuScene.Options with an empty click event.
            back.onClick = new Button.ButtonClickedEvent();
            var options = MenuScene.Options(screen, null, back);

            // These calls are added in this order: hide the Options screen, make the pause menu
            // controllable again, then select its default.
            var onExit = new UnityEvent();
            onExit.AddPersistentCall(screen, nameof(GameObject.SetActive), false);
            onExit.AddPersistentCall(pause, nameof(PauseMenu.SetIsControllable), true);
            onExit.AddPersistentCall(pause, nameof(PauseMenu.SetDefaultSelected));

            // The Language screen is a sibling of the Options screen under the HUD, not its child,
            // so turning the Options screen off leaves the Language screen free to show.
            var language = Ui("Language Screen", hud.transform);
            Text(language.transform, "Title", "Language");
            var panel = language.AddComponent<LanguagePanel>();
            panel.languageButtonPrefab = Prefabs.LanguageButton();
            panel.buttonsContent = Ui("Content", language.transform).transform;
            // Resources.Load returns null when no LocalizationAssetBindings named
            // "LocalizationBindings" sits in a Resources folder, and the panel then gets null
            // bindings.
            panel.bindings = Resources.Load<LocalizationAssetBindings>("LocalizationBindings");
            var backToOptions = new UnityEvent();
            backToOptions.AddPersistentCall(language, nameof(GameObject.SetActive), false);
            backToOptions.AddPersistentCall(screen, nameof(GameObject.SetActive), true);
            panel.Set("onExit", backToOptions);
            // It is turned off only after its title, content and exit event are in place, and it
            // stays off until onOpenLanguage turns it on.
            language.SetActive(false);

            // This event and backToOptions mirror each other: one turns Options off and Language
            // on, the other does the reverse, so exactly one of the two screens is active at a
            // time.
            var onOpenLanguage = new UnityEvent();
            onOpenLanguage.AddPersistentCall(screen, nameof(GameObject.SetActive), false);
            onOpenLanguage.AddPersistentCall(language, nameof(GameObject.SetActive), true);
            options.Set("onExit", onExit).Set("onOpenLanguageSelect", onOpenLanguage);
        }

        /// <summary>The debug canvas: PerformanceMetrics and the panel it toggles with F1.</summary>
        static void DebugPanel()
        {
            Canvas canvas = Canvas("Debug", 30);
            // Every cheat button below targets this PerformanceMetrics, and it receives the panel
            // and its parts by field name at the end.
            var metrics = canvas.gameObject.AddComponent<PerformanceMetrics>();
            var panel = Ui("Debug Panel", canvas.transform).transform;

            // Each group is a titled child of the panel; the panel's children are made in call
            // order, so the list runs Cheats, Stats, Weapons, Talents, Familiars, Power-Ups,
            // Rooms, Achievements, Other, then Stat Modifiers.
            Transform Group(string title)
            {
                var group = Ui(title, panel).transform;
                Text(group, "Title", title, false);
                return group;
            }

            // Makes a button named "Debug" plus name whose click calls the named
            // PerformanceMetrics method, and returns its label so callers can hand that text to
            // metrics.
            TextMeshProUGUI Cheat(Transform parent, string name, string label, string method, object argument = null)
            {
                var button = Button(parent, "Debug" + name, null, false);
                // The argument is passed only when it is not null. AddExp's boxed 100 makes a
                // click call AddExp(100), and a 0 would still be passed, but a null argument
                // always selects the call with no argument.
                if (argument == null) button.onClick.AddPersistentCall(metrics, method);
                else button.onClick.AddPersistentCall(metrics, method, argument);
                return Text(button.transform, "Label", label, false);
            }

            var cheats = Group("Cheats");
            Cheat(cheats, "AddExp", "Add 100 EXP", nameof(PerformanceMetrics.AddExp), 100);
            Cheat(cheats, "FillSpecial", "Fill Special Attack", nameof(PerformanceMetrics.FillSpecialAttack));
            Cheat(cheats, "ReleaseSpecial", "Release Special Attack", nameof(PerformanceMetrics.ReleaseSpecialAttack));
            Cheat(cheats, "FastForward", "Fast Forward", nameof(PerformanceMetrics.FastForward));
            Cheat(cheats, "SlowDown", "Slow Down", nameof(PerformanceMetrics.SlowDown));
            Cheat(cheats, "HPTo1", "Set HP to 1", nameof(PerformanceMetrics.SetHPTo1));
            // These five labels are kept because metrics receives them below as its crown, coffin,
            // invincibility, can-die and level-up texts; their starting words are the labels shown
            // here.
            var crowns = Cheat(cheats, "AddCrown", "Add Crown", nameof(PerformanceMetrics.AddCrown));
            var coffins = Cheat(cheats, "AddCoffin", "Add Coffin", nameof(PerformanceMetrics.AddCoffin));
            var invincibility = Cheat(cheats, "Invincibility", "Invincibility On", nameof(PerformanceMetrics.ToggleInvincibility));
            var canDie = Cheat(cheats, "CanDie", "Can Die On", nameof(PerformanceMetrics.ToggleCanDie));
            var levelUp = Cheat(cheats, "LevelUp", "Disable Level Up", nameof(PerformanceMetrics.ToggleLevelUp));
            Cheat(cheats, "Spawning", "Toggle Spawning", nameof(PerformanceMetrics.ToggleSpawning));
            Cheat(cheats, "EndWave", "End Wave", nameof(PerformanceMetrics.EndWave));
            Cheat(cheats, "ScalingWave", "Skip to Scaling Wave", nameof(PerformanceMetrics.EndlessWave_SkipToScalingWave));
            Cheat(cheats, "SkipToExtraction", "Skip to Extraction", nameof(PerformanceMetrics.SkipToExtraction));
            Cheat(cheats, "SkipToBoss", "Skip to Boss", nameof(PerformanceMetrics.SkipToBoss));
            Cheat(cheats, "SpawnBoss", "Spawn Boss", nameof(PerformanceMetrics.SpawnBoss));
            Cheat(cheats, "ResetWeapons", "Reset All Weapons", nameof(PerformanceMetrics.ResetAllWeapon));
            Cheat(cheats, "ResetTalents", "Reset All Talents", nameof(PerformanceMetrics.ResetAllTalent));
            Cheat(cheats, "ResetFamiliars", "Reset All Familiars", nameof(PerformanceMetrics.ResetAllFamiliars));
            Cheat(cheats, "ResetGold", "Reset Gold", nameof(PerformanceMetrics.ResetGold));
            Cheat(cheats, "ResetAchievements", "Reset Achievements", nameof(PerformanceMetrics.ResetAchievement));
            Cheat(cheats, "WeaponVisuals", "Toggle Weapon Debug Visuals", nameof(PerformanceMetrics.ToggleWeaponDebugVisuals));
            // The "Current Room" button's label also serves as _roomSegmentsText.
            var room = Cheat(cheats, "RoomName", "Current Room", nameof(PerformanceMetrics.UpdateRoomSegmentText));

            // Each Set returns the component, so the calls chain. The button prefabs are built
            // first and sit outside the panel; the Stats text and the groups are made under the
            // panel as their arguments are evaluated.
            metrics.Set("_debugWeaponButtonPrefab", DebugButtonPrefab<DebugWeaponButton>("Weapon Button"))
                .Set("_debugTalentButtonPrefab", DebugButtonPrefab<DebugTalentButton>("Talent Button"))
                .Set("debugAchievementButtonPrefab", DebugButtonPrefab<DebugAchievementButton>("Achievement Button"))
                .Set("_debugRoomButtonPrefab", DebugButtonPrefab<DebugRoomButton>("Room Button"))
                .Set("_debugFamiliarButtonPrefab", DebugButtonPrefab<DebugFamiliarButton>("Familiar Button"))
                .Set("_debugPowerUpButtonPrefab", DebugButtonPrefab<DebugPowerUpButton>("Power-Up Button"))
                .Set("_debugButtonPrefab", DebugButtonPrefab<DebugButton>("Debug Button"))
                .Set("_panel", panel.gameObject)
                .Set("_statsText", Text(panel, "Stats", "", false))
                .Set("_roomSegmentsText", room)
                .Set("_invincibilityText", invincibility)
                .Set("_canDieText", canDie)
                .Set("_debugCrownAdderButtonText", crowns)
                .Set("_debugCoffinAdderButtonText", coffins)
                .Set("_levelUpEnableText", levelUp)
                .Set("_debugWeaponButtonsTransform", Group("Weapons"))
                .Set("_debugTalentButtonTransform", Group("Talents"))
                .Set("_debugFamiliarButtonTransform", Group("Familiars"))
                .Set("_debugPowerUpButtonTransform", Group("Power-Ups"))
                .Set("_debugRoomButtonTransform", Group("Rooms"))
                .Set("_debugAchievementButtonTransform", Group("Achievements"))
                .Set("_debugOtherButtonsTransform", Group("Other"))
                .Set("_statModifiersDisplayText", Text(panel, "Stat Modifiers", "", false));
        }

        /// <summary>A button of the debug panel: the button and its label, with the Debug*Button component of its kind.</summary>
        static T DebugButtonPrefab<T>(string name) where T : DebugButton
        {
            // The prefab root carries a RectTransform, an Image and a Button. Setting
            // targetGraphic to the Image lets the button's colour transitions tint that Image.
            var go = StandIn.Prefabs.Create(name, typeof(RectTransform), typeof(Image), typeof(Button));
            var button = go.GetComponent<Button>();
            button.targetGraphic = go.GetComponent<Image>();
            var label = StandIn.Prefabs.Child(go, "Label", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            // T is limited to DebugButton, so every kind gets its _button and _text set the same
            // way; this includes the plain DebugButton used for _debugButtonPrefab.
            return go.AddComponent<T>().Set("_button", button).Set("_text", label);
        }

        /// <summary>The name a viewer gives an enemy: a world text above it.</summary>
        static GameObject ViewerName()
        {
            // TextMeshPro is the world-space mesh text rather than the canvas TextMeshProUGUI, so
            // the name can sit in the scene above an enemy. GatewayText is pointed at that same
            // text component.
            var go = StandIn.Prefabs.Create("Viewer Name", typeof(TextMeshPro));
            go.AddComponent<GatewayText>().Set("_nameText", go.GetComponent<TextMeshPro>());
            return go;
        }
    }
}
