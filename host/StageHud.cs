// The stage's HUD canvas, as the stage scene holds it: GameplayUIManager and what its fields point at (the HP, EXP and
// special-attack bars, level, coins, coffins, crowns, kills, the room gauge, timers, danger message, status icons, the DPS
// chart of weapons and talents, the Muxy history), and the menus of a run: pause (with the stats menu), game over.
using CalveDex.Managers;
using NayaSoft.NoxCodex;
using NayaSoft.NoxCodex.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static class StageHud
    {
        public static GameplayUIManager Build()
        {
            Canvas canvas = Canvas("HUD");
            var hudGo = Ui("Hud", canvas.transform, typeof(CanvasGroup));
            var hud = hudGo.transform;
            var ui = canvas.gameObject.AddComponent<GameplayUIManager>();

            var hpBar = Bar(hud, "HP", 1f);
            var exp = Bar(hud, "EXP");
            var special = Bar(hud, "Special Attack");
            var specialGlow = Ui("Ready", special.transform);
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
            var timerAnimator = Animator(timerGo, Controller("Timer", ("Default", 0f, false), ("Intro", 0.3f, false), ("Outro", 0.3f, false)));
            var danger = Ui("Danger Message", hud);
            var dangerAnimator = Animator(danger, Controller("Danger", ("Default", 0f, false), ("Intro", 0.3f, false), ("Outro", 0.3f, false)));
            var dangerHeader = Text(danger.transform, "Header", "", false);
            var dangerDescription = Text(danger.transform, "Description", "", false);

            var speedrunGo = Ui("Speedrun Timer", hud);
            var speedrun = speedrunGo.AddComponent<SpeedrunTimerTextDisplay>().Set("_text", Text(speedrunGo.transform, "Time", "", false));
            var statusIcons = Ui("Status Effects", hud);
            var waveCounter = Ui("Wave Counter", hud);
            Text(waveCounter.transform, "Label", "Wave");
            var waveText = Text(waveCounter.transform, "Value", "", false);
            var expGains = Ui("EXP Gains", hud);

            var levelUp = Ui("LevelUp", canvas.transform, typeof(LevelUpManager));
            levelUp.SetActive(false);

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

        static PauseMenu Pause(Transform parent)
        {
            var go = Ui("Pause", parent, typeof(CanvasGroup));
            Text(go.transform, "Title", "Paused");
            var menu = go.AddComponent<PauseMenu>();
            Button resume = Button(go.transform, "Resume", "Resume");
            resume.onClick.AddPersistentCall(menu, nameof(PauseMenu.OnResumeButtonClicked));
            Button stats = Button(go.transform, "Stats", "Stats");
            Button options = Button(go.transform, "Options", "Options");
            Button compendium = Button(go.transform, "Compendium", "Compendium");
            Button tutorial = Button(go.transform, "Tutorial", "Tutorial");
            Button quit = Button(go.transform, "Quit", "Quit");
            quit.onClick.AddPersistentCall(menu, nameof(PauseMenu.OnQuitButtonClicked));
            Vertical(resume, stats, options, compendium, tutorial, quit);
            var icons = Ui("Nightmare Mode", go.transform);
            menu.continues = resume;
            menu.stats = stats;
            menu.options = options;
            menu.compendium = compendium;
            menu.tutorial = tutorial;
            menu.exits = quit;
            menu.compendiumData = Asset<CompendiumData>("Compendium");
            menu.statsScreen = Prefabs.StatsMenu();
            menu.tutorialScreen = StandIn.Prefabs.Create("Tutorial", typeof(RectTransform));
            menu.Set("_defaultSelected", resume.gameObject)
                .Set("_nightmareModeSettingsIconsDisplay", icons.AddComponent<NightmareModeSettingsIconsDisplay>()
                    .Set("_iconPrefab", Prefabs.NightmareIcon())
                    .Set("_iconsParentTransform", icons.transform))
                .Set("_canvasGroup", go.GetComponent<CanvasGroup>())
                .Set("_characterName", Text(go.transform, "Character", "", false));
            go.SetActive(false);
            return menu;
        }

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

        static GatewayActionHistory MuxyHistory(Transform parent)
        {
            var go = Ui("Muxy", parent);
            var group = Ui("History", go.transform);
            group.SetActive(false);
            return go.AddComponent<GatewayActionHistory>()
                .Set("_historyGroup", group)
                .Set("_entriesContainer", group.transform)
                .Set("_entryPrefab", Prefabs.FloatingText("Muxy Entry").transform.GetChild(0).GetComponent<TextMeshProUGUI>());
        }
    }
}
