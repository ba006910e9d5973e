// The stage's HUD canvas, as the stage scene holds it: GameplayUIManager and what its fields point at (the HP, EXP and
// special-attack bars, level, coins, coffins, crowns, kills, the room gauge, the extraction and speedrun timers, the danger
// message, status icons, the wave counter, the DPS chart of weapons and talents, the Muxy history), and the menus of a run:
// pause (its character board, the stats screen it opens, the in-run options, compendium and tutorial screens) and game over.
// Also the pieces the end-of-run screens share with it: objects made the same way in a scene or in a prefab, and animator
// states whose clips turn child objects on and off.
using System;
using System.Linq;
using System.Reflection;
using CalveDex.Managers;
using NayaSoft.NoxCodex;
using NayaSoft.NoxCodex.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;
using Object = UnityEngine.Object;

namespace Host
{
    public static class StageHud
    {
        /// <summary>The HP bar's animator (its heal effect), which the scene's GameplayManager points at.</summary>
        public static Animator HealthBarAnimator { get; private set; }

        public static GameplayUIManager Build()
        {
            Canvas canvas = Canvas("HUD");
            var hudGo = Ui("Hud", canvas.transform, typeof(CanvasGroup));
            var hud = hudGo.transform;
            var ui = canvas.gameObject.AddComponent<GameplayUIManager>();

            var hpBar = Bar(hud, "HP", 1f);
            var hpAnimator = Animator(hpBar.gameObject, Controller("Health Bar", State("Idle"), State("HealEffect", 0.3f, next: "Idle")));
            var exp = Bar(hud, "EXP");
            var special = Bar(hud, "Special Attack");
            var specialGlow = Ui("Ready", special.transform);
            Text(specialGlow.transform, "Text", "Ready!");
            specialGlow.SetActive(false);
            var level = Text(hud, "Level", "", false);

            var coins = Row(hud, "Coins");
            var crowns = Row(hud, "Crowns");
            var coffins = Ui("Coffins", hud);
            Text(coffins.transform, "Label", "Coffins");
            var coffinText = Text(coffins.transform, "Value", "", false);
            var kills = Row(hud, "Kills");
            var gauge = Bar(hud, "Room Progress", 1f);
            var roomGauge = gauge.gameObject.AddComponent<CalveDex.Pawns.Player.UI.RoomProgressGauge>().Set("_image", gauge);

            var timerGo = Ui("Extraction Timer", hud);
            var timerText = Text(timerGo.transform, "Time", "", false);
            var timerAnimator = Animator(timerGo, IntroOutro("Extraction Timer", "Time"));
            var danger = Ui("Danger Message", hud);
            var dangerContent = Ui("Message", danger.transform);
            var dangerHeader = Text(dangerContent.transform, "Header", "", false);
            var dangerDescription = Text(dangerContent.transform, "Description", "", false);
            var dangerAnimator = Animator(danger, IntroOutro("Danger Message", "Message"));

            var speedrunGo = Ui("Speedrun Timer", hud);
            var speedrun = speedrunGo.AddComponent<SpeedrunTimerTextDisplay>().Set("_text", Text(speedrunGo.transform, "Time", "", false));
            var statusIcons = Ui("Status Effects", hud);
            var waveCounter = Ui("Wave Counter", hud);
            Text(waveCounter.transform, "Label", "Wave");
            var waveText = Text(waveCounter.transform, "Value", "", false);
            var expGains = Ui("EXP Gains", hud);

            var levelUp = StageLevelUp.Build(canvas.transform);

            ui.Set("_expFill", exp.gameObject.AddComponent<WobblyFillController>().Set("_fillImage", exp))
                .Set("_specialAttackGlowGameObject", specialGlow)
                .Set("_specialAttackFill", special)
                .Set("_hpFill", hpBar)
                .Set("_expNumber", Prefabs.FloatingText("EXP Gain"))
                .Set("_expGainContainer", expGains.transform)
                .Set("_characterLevel", level)
                .Set("_extractionTimer", timerText)
                .Set("_coinsText", coins)
                .Set("_crownsOwnedText", crowns)
                .Set("_coffinDisplayGameObject", coffins)
                .Set("_coffinText", coffinText)
                .Set("_enemiesKilledText", kills)
                .Set("_roomProgressGauge", roomGauge)
                .Set("_extractionTimerAnim", timerAnimator)
                .Set("_dangerMessageAnim", dangerAnimator)
                .Set("_dangerMessageHeader", dangerHeader)
                .Set("_dangerMessageDescription", dangerDescription)
                .Set("_dangerMessageHeaderAsNormalColor", new Color(1f, 0.2f, 0.2f))
                .Set("_dangerMessageHeaderAsWarningColor", new Color(1f, 0.8f, 0.1f))
                .Set("_dangerMessageHeaderAsCongratulationColor", new Color(0.3f, 1f, 0.3f))
                .Set("_speedrunTimerTextDisplay", speedrun)
                .Set("hudCanvasGroup", hudGo.GetComponent<CanvasGroup>())
                .Set("_backAdditionalHudElementUi", Ui("Back Elements", hud).GetComponent<RectTransform>())
                .Set("_frontAdditionalHudElementUi", Ui("Front Elements", hud).GetComponent<RectTransform>())
                .Set("levelColorText", (Color32)new Color(1f, 0.85f, 0.2f))
                .Set("_statusEffectsDisplay", statusIcons.transform)
                .Set("_statusEffectIconPrefab", Prefabs.StatusEffectIcon())
                .Set("_waveCounterDisplay", waveCounter)
                .Set("_waveCounterText", waveText)
                .Set("_LevelUpCanvas", levelUp)
                .Set("_gameOverMenu", GameOver(canvas.transform))
                .Set("_pauseMenu", Pause(canvas.transform))
                .Set("_dpsChart", DpsChart(hud))
                .Set("_muxyHistory", MuxyHistory(hud));

            HealthBarAnimator = hpAnimator;
            return ui;
        }

        /// <summary>A filled bar: the HUD prints its fill.</summary>
        static Image Bar(Transform parent, string name, float fill = 0f)
        {
            var image = Ui(name, parent, typeof(Image)).GetComponent<Image>();
            image.type = Image.Type.Filled;
            image.fillAmount = fill;
            return image;
        }

        static TextMeshProUGUI Row(Transform parent, string label)
        {
            var row = Ui(label, parent);
            Text(row.transform, "Label", label);
            return Text(row.transform, "Value", "", false);
        }

        /// <summary>The animator of a HUD element that slides in and out: "Default" keeps its content hidden, "Intro" shows it,
        /// "Outro" shows it until its end and goes back to "Default".</summary>
        static RuntimeAnimatorController IntroOutro(string name, string content) => Controller(name,
            Toggles(State("Default"), (content, false)),
            Toggles(State("Intro", 0.3f), (content, true)),
            Toggles(State("Outro", 0.3f, next: "Default"), (content, true)));

        /// <summary>The Game Over canvas: fades in after the death animation; Continue leads to the end-of-run screens.</summary>
        static GameOverMenu GameOver(Transform parent)
        {
            var go = Ui("Game Over", parent, typeof(CanvasGroup));
            Text(go.transform, "Title", "Game Over");
            var menu = go.AddComponent<GameOverMenu>()
                .Set("_canvasGroup", go.GetComponent<CanvasGroup>())
                .Set("_continueButton", Button(go.transform, "Continue", "Continue"));
            go.SetActive(false);
            return menu;
        }

        /// <summary>The pause menu: its buttons (each selected when the pointer enters it), the character's name, the active
        /// nightmare-mode settings, the character board, and the screens its buttons open.</summary>
        static PauseMenu Pause(Transform parent)
        {
            var go = Ui("Pause", parent, typeof(CanvasGroup));
            Text(go.transform, "Title", "Paused");
            var menu = go.AddComponent<PauseMenu>();
            var buttons = Ui("Buttons", go.transform).transform;
            Button resume = PauseButton(buttons, "Resume", "Resume");
            resume.onClick.AddPersistentCall(menu, nameof(PauseMenu.OnResumeButtonClicked));
            Button stats = PauseButton(buttons, "Stats", "Stats");
            Button options = PauseButton(buttons, "Options", "Options");
            Button compendium = PauseButton(buttons, "Compendium", "Compendium");
            Button tutorial = PauseButton(buttons, "Tutorial", "Tutorial");
            Button quit = PauseButton(buttons, "Quit", "Quit");
            quit.onClick.AddPersistentCall(menu, nameof(PauseMenu.OnQuitButtonClicked));
            Vertical(resume, stats, options, compendium, tutorial, quit);

            options.onClick.AddPersistentCall(InRunScreen(parent, "Options Screen", "Options", menu), nameof(GameObject.SetActive), true);
            compendium.onClick.AddPersistentCall(InRunScreen(parent, "Compendium Screen", "Compendium", menu), nameof(GameObject.SetActive), true);

            var icons = Ui("Nightmare Mode", go.transform);
            CharacterBoard(go.transform);
            menu.continues = resume;
            menu.stats = stats;
            menu.options = options;
            menu.compendium = compendium;
            menu.tutorial = tutorial;
            menu.exits = quit;
            menu.compendiumData = Asset<CompendiumData>("Compendium");
            menu.statsScreen = StatsScreen();
            menu.tutorialScreen = TutorialScreen();
            menu.Set("_defaultSelected", resume.gameObject)
                .Set("_nightmareModeSettingsIconsDisplay", icons.AddComponent<NightmareModeSettingsIconsDisplay>()
                    .Set("_iconPrefab", Prefabs.NightmareIcon())
                    .Set("_iconsParentTransform", icons.transform))
                .Set("_canvasGroup", go.GetComponent<CanvasGroup>())
                .Set("_characterName", Text(go.transform, "Character", "", false));
            go.SetActive(false);
            return menu;
        }

        static Button PauseButton(Transform parent, string name, string label)
        {
            Button button = Button(parent, name, label);
            button.gameObject.AddComponent<MouseNavigationPause>();
            return button;
        }

        /// <summary>The character board of the pause menu: portrait, name, passive, level, HP and EXP, the stats with what the
        /// run's talents, upgrades and rooms add to them, the coins owned, and the equipped weapons and talents.</summary>
        static void CharacterBoard(Transform parent)
        {
            var go = Ui("Character Board", parent);
            var board = go.AddComponent<ClipBoardInfoPauseMenu>();
            var modifiers = go.AddComponent<StatsLevelPause>();
            board.chcPortrait = Ui("Portrait", go.transform, typeof(Image)).GetComponent<Image>();
            board.nameField = Text(go.transform, "Name", "", false);
            board.specialEffectsTxt = Text(go.transform, "Passive", "", false);
            board.levelText = Text(go.transform, "Level", "", false);
            var hp = Ui("HP", go.transform);
            Text(hp.transform, "Label", "HP");
            board.hpText = Text(hp.transform, "Value", "", false);
            board.hpFillImage = Bar(hp.transform, "Bar");
            var exp = Ui("EXP", go.transform);
            Text(exp.transform, "Label", "EXP");
            board.expToLevelUp = Text(exp.transform, "Value", "", false);
            board.expFillImage = Bar(exp.transform, "Bar");

            (TMP_Text value, TMP_Text modifier) Stat(string label)
            {
                var row = Ui(label, go.transform);
                Text(row.transform, "Label", label);
                return (Text(row.transform, "Value", "", false), Text(row.transform, "Modifier", "", false));
            }
            (board.powerValue, modifiers.powerModifiers) = Stat("Power");
            (board.attackSpeedValue, modifiers.attackSpeedModifiers) = Stat("Attack Speed");
            (board.armorValue, modifiers.armorModifiers) = Stat("Armor");
            (board.movementSpeedValue, modifiers.movementSpeedModifiers) = Stat("Movement Speed");
            (board.radiusValue, modifiers.radiusModifiers) = Stat("Radius");
            (board.criticalValue, modifiers.criticalModifiers) = Stat("Critical Rate");
            (board.rangeValue, modifiers.rangeModifiers) = Stat("Range");
            (board.maxHealthValue, modifiers.maxHealthModifiers) = Stat("Max Health");
            var gold = Ui("Gold", go.transform);
            Text(gold.transform, "Label", "Gold");
            board.goldValue = Text(gold.transform, "Value", "", false);

            var weapons = Ui("Weapons", go.transform);
            Text(weapons.transform, "Label", "Weapons");
            var talents = Ui("Talents", go.transform);
            Text(talents.transform, "Label", "Talents");
            board.iconContainer = Ui("Icons", weapons.transform).transform;
            board.talentIconContainer = Ui("Icons", talents.transform).transform;
            board.iconPrefab = Prefabs.EquipIcon();
            board.talentIconPrefab = TalentIcon();
            board.equippedImageUI = new System.Collections.Generic.List<EquipIcon>();
            board.equippedTalentUI = new System.Collections.Generic.List<TalentIcon>();
        }

        /// <summary>A talent on the character board: icon, cooldown and level.</summary>
        static TalentIcon TalentIcon()
        {
            var go = StandIn.Prefabs.Create("Talent", typeof(RectTransform));
            var icon = go.AddComponent<TalentIcon>()
                .Set("_iconImage", NodeImage(go, "Icon"))
                .Set("_cooldownImage", NodeImage(go, "Cooldown", true));
            icon.text = NodeText(go, "Level", "", false);
            return icon;
        }

        /// <summary>A screen the pause menu opens over itself (options, compendium) while its own job's content is still to come:
        /// its title and a Back button that gives the control back to the pause menu, as the screen's back does in a run.</summary>
        static GameObject InRunScreen(Transform parent, string name, string title, PauseMenu menu)
        {
            var go = Ui(name, parent);
            Text(go.transform, "Title", title);
            Button back = Button(go.transform, "Back", "Back");
            back.onClick.AddPersistentCall(menu, nameof(PauseMenu.SetIsControllable), true);
            back.onClick.AddPersistentCall(menu, nameof(PauseMenu.SetDefaultSelected));
            back.onClick.AddPersistentCall(go, nameof(GameObject.SetActive), false);
            go.SetActive(false);
            return go;
        }

        /// <summary>The pause menu's tutorial screen (its pages are the tutorial job's): a title and a Back button that closes it.</summary>
        static GameObject TutorialScreen()
        {
            var go = StandIn.Prefabs.Create("Tutorial", typeof(RectTransform), typeof(Canvas));
            go.GetComponent<Canvas>().sortingOrder = 20;
            NodeText(go, "Title", "Tutorial");
            Button back = NodeButton(go, "Back", "Back");
            back.onClick.AddPersistentCall(go, nameof(GameObject.SetActive), false);
            go.SetActive(false);
            return go;
        }

        /// <summary>The stats screen the pause menu opens: the character's portrait and name, and two pages its animator
        /// switches by the "index" the screen sets (left and right, or the arrows): this run's stats, and the totals of every
        /// run; each page's clip shows it and fills it (OpenCurrentStats, AllStats) as it starts.</summary>
        static GameObject StatsScreen()
        {
            var go = StandIn.Prefabs.Create("Stats", typeof(RectTransform), typeof(Canvas));
            go.GetComponent<Canvas>().sortingOrder = 20;
            var menu = go.AddComponent<StatsMenu>();
            menu.sectionText = NodeText(go, "Section", "", false);
            menu.characterNameText = NodeText(go, "Character", "", false);
            Portraits(go, menu);

            var current = Node(go, "Current Stats");
            var route = Node(current, "Route");
            NodeText(route, "Label", "Route");
            menu.routeText = NodeText(route, "Value", "", false);
            menu.routeIcon = NodeImage(route, "Icon");
            menu.currentTotalVictimsSavedText = StatRow(current, "Victims Saved");
            menu.currentTotalVictimsSacrificedText = StatRow(current, "Victims Sacrificed");
            menu.currentTotalDamageDealtText = StatRow(current, "Damage Dealt");
            menu.currentTotalDamageByWeaponText = StatRow(current, "Weapon Damage");
            menu.currentTotalDamageBySpecialAttackText = StatRow(current, "Special Attack Damage");
            menu.currentTotalDamageTakenText = StatRow(current, "Damage Taken");
            menu.currentTotalEnemiesDefeatedByWeaponText = StatRow(current, "Enemies Defeated by Weapons");
            menu.currentTotalEnemiesDefeatedBySpecialAttackText = StatRow(current, "Enemies Defeated by Special Attack");
            menu.currentEggHeadText = StatRow(current, "Egghead");
            menu.currentKissingBugText = StatRow(current, "Kissing Bug");
            menu.currentFireflyText = StatRow(current, "Firefly");
            menu.currentGrassHopperText = StatRow(current, "Grasshopper");
            menu.currentBlackButterflyText = StatRow(current, "Black Butterfly");
            menu.currentLadyBugText = StatRow(current, "Ladybug");
            menu.currentRareBugText = StatRow(current, "Rare Bug");

            var all = Node(go, "All Stats");
            menu.allTotalVictimsSavedText = StatRow(all, "Victims Saved");
            menu.allTotalVictimsSacrificedText = StatRow(all, "Victims Sacrificed");
            menu.allTotalDamageDealtText = StatRow(all, "Damage Dealt");
            menu.allTotalDamageByWeaponText = StatRow(all, "Weapon Damage");
            menu.allTotalDamageBySpecialAttackText = StatRow(all, "Special Attack Damage");
            menu.allTotalDamageTakenText = StatRow(all, "Damage Taken");
            menu.allTotalEnemiesDefeatedByWeaponText = StatRow(all, "Enemies Defeated by Weapons");
            menu.allTotalEnemiesDefeatedBySpecialAttackText = StatRow(all, "Enemies Defeated by Special Attack");
            menu.allEggHeadText = StatRow(all, "Egghead");
            menu.allKissingBugText = StatRow(all, "Kissing Bug");
            menu.allFireflyText = StatRow(all, "Firefly");
            menu.allGrassHopperText = StatRow(all, "Grasshopper");
            menu.allBlackButterflyText = StatRow(all, "Black Butterfly");
            menu.allLadyBugText = StatRow(all, "Ladybug");
            menu.allRareBugText = StatRow(all, "Rare Bug");

            NodeButton(go, "Previous", "Previous").onClick.AddPersistentCall(menu, nameof(StatsMenu.PreviousButton));
            NodeButton(go, "Next", "Next").onClick.AddPersistentCall(menu, nameof(StatsMenu.NextButton));
            NodeButton(go, "Back", "Back").onClick.AddPersistentCall(menu, nameof(StatsMenu.Hide));

            string[] pages = { "Current Stats", "All Stats" };
            menu.anim = Animator(go, Controller("Stats Pages",
                Toggles(State("Current Stats", 0.25f, enteredBy: new[] { "index=0" }, events: (nameof(StatsMenu.OpenCurrentStats), 0f)), pages, "Current Stats"),
                Toggles(State("All Stats", 0.25f, enteredBy: new[] { "index=1" }, events: (nameof(StatsMenu.AllStats), 0f)), pages, "All Stats")));
            menu.anim.updateMode = AnimatorUpdateMode.UnscaledTime;
            var fade = Animator(Node(go, "Fade"), Controller("Fade In", State("Idle"), State("Fade In", 0.25f, next: "Idle", enteredBy: new[] { "Play" })));
            fade.updateMode = AnimatorUpdateMode.UnscaledTime;
            menu.Set("fadeInAnimator", fade);
            go.SetActive(false);
            return go;
        }

        static TextMeshProUGUI StatRow(GameObject page, string label)
        {
            var row = Node(page, label);
            NodeText(row, "Label", label);
            return NodeText(row, "Value", "", false);
        }

        /// <summary>The portraits a screen turns on for the character (or costume) in play: one hidden image for each of its
        /// GameObject fields but those named.</summary>
        public static void Portraits(GameObject screen, MonoBehaviour component, params string[] notPortraits)
        {
            var portraits = Node(screen, "Portraits");
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.FieldType != typeof(GameObject) || notPortraits.Contains(field.Name)) continue;
                var portrait = Node(portraits, field.Name, typeof(Image));
                portrait.SetActive(false);
                field.SetValue(component, portrait);
            }
        }

        /// <summary>The HUD's chart of the equipped weapons (with their cooldowns) and talents: hidden until the DPS chart button
        /// shows it, and shown on the level-up screen.</summary>
        static DpsChart DpsChart(Transform parent)
        {
            var go = Ui("DPS Chart", parent);
            var chart = go.AddComponent<DpsChart>();
            var weaponsGo = Ui("Weapons", go.transform);
            var talentsGo = Ui("Talents", go.transform);
            var weapons = weaponsGo.AddComponent<ActiveWeapons>()
                .Set("iconPrefab", Prefabs.EquipIcon())
                .Set("iconContainer", weaponsGo.transform)
                .Set("notMaxLevel", (Color32)Color.white)
                .Set("maxLevel", (Color32)new Color(1f, 0.85f, 0.2f))
                .Set("evolveLevel", (Color32)new Color(1f, 0.3f, 0.3f))
                .Set("dpsChart", chart);
            var talents = talentsGo.AddComponent<ActiveTalent>()
                .Set("iconPrefab", Prefabs.EquipIcon())
                .Set("iconContainer", talentsGo.transform)
                .Set("dpsChart", chart);
            return chart.Set("_activeWeapons", weapons).Set("_activeTalent", talents);
        }

        /// <summary>What the stream's viewers did: a group of lines, shown while it holds one.</summary>
        static GatewayActionHistory MuxyHistory(Transform parent)
        {
            var go = Ui("Muxy", parent);
            var group = Ui("History", go.transform);
            group.SetActive(false);
            var entry = StandIn.Prefabs.Create("Muxy Entry", typeof(RectTransform), typeof(TextMeshProUGUI));
            return go.AddComponent<GatewayActionHistory>()
                .Set("_historyGroup", group)
                .Set("_entriesContainer", group.transform)
                .Set("_entryPrefab", entry.GetComponent<TextMeshProUGUI>());
        }

        // ---- pieces made the same way in a scene or in a prefab ----

        /// <summary>A UI object under a parent: a prefab's child if the parent is a prefab's, else a scene object.</summary>
        public static GameObject Node(GameObject parent, string name, params Type[] components) =>
            StandIn.Prefabs.IsPrefab(parent)
                ? StandIn.Prefabs.Child(parent, name, new[] { typeof(RectTransform) }.Concat(components).ToArray())
                : Ui(name, parent.transform, components);

        /// <summary>A text (localized from its English key unless told otherwise) under a scene or prefab object.</summary>
        public static TextMeshProUGUI NodeText(GameObject parent, string name, string english, bool localized = true)
        {
            var go = Node(parent, name, typeof(TextMeshProUGUI));
            var text = go.GetComponent<TextMeshProUGUI>();
            text.text = english;
            if (localized) go.AddComponent<LocalizedText>().Set("_text", text);
            return text;
        }

        /// <summary>A button with a localized label and the game's button sound, under a scene or prefab object.</summary>
        public static Button NodeButton(GameObject parent, string name, string label)
        {
            var go = Node(parent, name, typeof(Image), typeof(Button));
            var button = go.GetComponent<Button>();
            button.targetGraphic = go.GetComponent<Image>();
            button.transition = Selectable.Transition.ColorTint;
            if (label != null) NodeText(go, "Label", label);
            go.AddComponent<PlayButtonSFX>();
            return button;
        }

        public static Image NodeImage(GameObject parent, string name, bool filled = false)
        {
            var image = Node(parent, name, typeof(Image)).GetComponent<Image>();
            if (filled) image.type = Image.Type.Filled;
            return image;
        }

        /// <summary>Gives a state's clip curves that set the objects at these paths (under the Animator) on or off while it plays.</summary>
        public static AnimatorStateDefinition Toggles(AnimatorStateDefinition state, params (string path, bool active)[] objects)
        {
            float end = Mathf.Max(state.clip.length, 0.01f);
            foreach (var (path, active) in objects)
                state.clip.SetCurve(path, typeof(GameObject), "m_IsActive", AnimationCurve.Constant(0f, end, active ? 1f : 0f));
            return state;
        }

        /// <summary>Gives a state's clip curves that show the one page of these it names and hide the others.</summary>
        public static AnimatorStateDefinition Toggles(AnimatorStateDefinition state, string[] pages, string shown) =>
            Toggles(state, pages.Select(p => (p, p == shown)).ToArray());
    }
}
