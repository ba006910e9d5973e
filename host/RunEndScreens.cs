// The prefabs UtilityManager (kept from the menu scene through the whole game) spawns at the end of a room or a run, as the
// menu scene's UtilityManager holds them: the "area clear" and "wave clear" banners, the boss camera, the end-of-run screen
// (coins earned and what the run unlocked; its Endless mode twin) and the results screen that leads back to the title, and
// the icons of the unlockables the end-of-run screen can show.
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;
using static Host.StageHud;

namespace Host
{
    public static class RunEndScreens
    {
        public static void Configure(UtilityManager utility)
        {
            utility.areaClearObj = ClearBanner("Area Clear", "Area clear!");
            utility.waveClearObj = ClearBanner("Wave Clear", "Wave clear!");
            utility.bossCam = BossCamera();
            utility.endScreenObject = WinScreen();
            utility.endlessEndScreenObject = EndlessWinScreen();
            utility.resultsScreenObject = ResultsScreen();
            utility.endScreenUnlockables = Unlockables();
        }

        /// <summary>A full-screen canvas prefab, over the HUD.</summary>
        static GameObject Screen(string name, int sortingOrder, params System.Type[] components)
        {
            var go = StandIn.Prefabs.Create(name, new[] { typeof(RectTransform), typeof(Canvas) }.Concat(components).ToArray());
            go.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            go.GetComponent<Canvas>().sortingOrder = sortingOrder;
            return go;
        }

        static TextMeshProUGUI Row(GameObject parent, string label, string value = "")
        {
            var row = Node(parent, label);
            NodeText(row, "Label", label);
            return NodeText(row, "Value", value, false);
        }

        /// <summary>The banner of a cleared room (or Endless wave): its title, and for each voice actor (in the order
        /// AreaClearManager counts them) the caption of each of its room-clear lines, shown with the line; it goes after a while.</summary>
        static GameObject ClearBanner(string name, string title)
        {
            var go = Screen(name, 5, typeof(AreaClearManager), typeof(DelayedDisable));
            go.GetComponent<DelayedDisable>().delay = 3f;
            NodeText(go, "Title", title);
            var items = new List<AreaClearItem>();
            foreach (VoicePool pool in MenuScene.VoicePools().OrderBy(p => (int)p.voiceActor))
            {
                var actor = Node(go, pool.voiceActor.ToString());
                actor.SetActive(false);
                items.Add(new AreaClearItem
                {
                    actorName = pool.poolName,
                    voiceActor = pool.voiceActor,
                    mainObject = actor,
                    messages = pool.roomClearClips.Select(clip =>
                    {
                        var message = NodeText(actor, clip.Name, clip.Name, false).gameObject;
                        message.SetActive(false);
                        return new AreaClearMessage { voiceCip = clip, messageObj = message };
                    }).ToList()
                });
            }
            go.GetComponent<AreaClearManager>().areaClearItems = items;
            return go;
        }

        /// <summary>The camera that looks at a defeated boss for a few seconds (it outranks the follow camera), with the stage
        /// camera's size.</summary>
        static GameObject BossCamera()
        {
            var go = StandIn.Prefabs.Create("Boss Camera", typeof(CinemachineVirtualCamera), typeof(SpawnedBossCam));
            var camera = go.GetComponent<CinemachineVirtualCamera>();
            camera.m_Priority = 100;
            camera.m_Lens.OrthographicSize = StageScene.CameraSize;
            var spawned = go.GetComponent<SpawnedBossCam>();
            spawned.vCam = camera;
            spawned.killSecs = 4;
            return go;
        }

        /// <summary>The end-of-run screen: the coins earned counting up (and the nightmare-mode bonus with its settings when any
        /// is on), what the run unlocked; Submit (or a click) or Return goes to the results.</summary>
        static GameObject WinScreen()
        {
            var go = Screen("Win Screen", 30);
            var win = go.AddComponent<WinScreenManager>();
            NodeText(go, "Title", "Run Over");
            win._coinsText = Row(go, "Coins Earned", "0");
            var bonus = Node(go, "Nightmare Bonus");
            NodeText(bonus, "Label", "Nightmare Mode Bonus");
            win._nightmareCoinText = NodeText(bonus, "Value", "0", false);
            win.nightmareUI = new List<GameObject> { bonus };
            var nightmare = Node(go, "Nightmare Mode");
            NodeText(nightmare, "Label", "Nightmare Mode");
            var icons = Node(nightmare, "Settings");
            win.nightMareObjects = nightmare;
            win.Set("_nightmareModeSettingsIconsDisplay", icons.AddComponent<NightmareModeSettingsIconsDisplay>()
                .Set("_iconPrefab", Prefabs.NightmareIcon())
                .Set("_iconsParentTransform", icons.transform));
            var unlocked = Node(go, "Unlocked");
            NodeText(unlocked, "Label", "Unlocked!");
            win.unlockObject = unlocked;
            win.unlockContent = Node(unlocked, "Items").transform;
            win.unlockPrefab = UnlockableIcon();
            win.moneyCollectSfxClip = Asset<SFXClip>("MoneyCollect");
            return go;
        }

        /// <summary>One thing the run unlocked: its icon and name.</summary>
        static GameObject UnlockableIcon()
        {
            var go = StandIn.Prefabs.Create("Unlockable", typeof(RectTransform));
            var icon = go.AddComponent<UnlockableIcon>();
            icon.icon = NodeImage(go, "Icon");
            icon.nameText = NodeText(go, "Name", "", false);
            return go;
        }

        /// <summary>The end of an Endless run: the character's portrait, then the waves survived, the coins and the enemies
        /// defeated counting up one after the other; Submit (or a click) or Return goes to the results.</summary>
        static GameObject EndlessWinScreen()
        {
            var go = Screen("Endless Win Screen", 30);
            var win = go.AddComponent<WinScreenManager_EndlessMode>();
            NodeText(go, "Title", "Endless Mode");
            win.PortraitImage = NodeImage(go, "Portrait");
            win._waveText = Row(go, "Waves", "0");
            win._coinsText = Row(go, "Coins Earned", "0");
            win._enemyText = Row(go, "Enemies Defeated", "0");
            win.moneyCollectSfxClip = Asset<SFXClip>("MoneyCollect");
            return go;
        }

        /// <summary>The results screen: won or lost, the stage, the character (name, portrait, final stats), and three pages its
        /// animator turns (left and right): the run's numbers with the weapons and talents it ended with, each
        /// weapon's damage, time and DPS, and the victims saved and doomed; the achievements unlocked during the run come up one
        /// by one first. Submit (or a click) plays the outro and goes back to the title.</summary>
        static GameObject ResultsScreen()
        {
            var go = Screen("Results", 30);
            var results = go.AddComponent<ResultsScreenManager>();
            results.gameStatusText = NodeText(go, "Status", "", false);
            results.levelNameText = NodeText(go, "Stage", "", false);
            results.characterNameText = NodeText(go, "Character", "", false);
            Portraits(go, results, nameof(ResultsScreenManager.achievementPrompt), nameof(ResultsScreenManager.weponResultSlotObject));
            CharacterStats(go);

            var summary = Node(go, "Screen 1");
            results.levelReachedText = Row(summary, "Level Reached");
            results.expGainedText = Row(summary, "EXP Gained");
            results.bugsEatenText = Row(summary, "Bugs Eaten");
            results.moneyEarnedText = Row(summary, "Coins Earned");
            results.artifactsTakenText = Row(summary, "Artifacts Taken");
            results.powerupsTakenText = Row(summary, "Power-Ups Taken");
            var rooms = Node(summary, "Rooms");
            results.levelReachedNameText = NodeText(rooms, "Label", "", false);
            results.roomsClearedText = NodeText(rooms, "Value", "", false);
            var time = Node(summary, "Time");
            NodeText(time, "Label", "Time");
            results.minsText = NodeText(time, "Minutes", "", false);
            NodeText(time, "Colon", ":", false);
            results.secsText = NodeText(time, "Seconds", "", false);
            NodeText(time, "Dot", ".", false);
            results.miliSecsText = NodeText(time, "Milliseconds", "", false);
            var weapons = Node(summary, "Weapons");
            NodeText(weapons, "Label", "Weapons");
            results.weaponObttainedResultScreenSpawnRect = Node(weapons, "Slots").transform;
            results.weaponObttainedResultScreenPrefab = WeaponObtained();
            var talents = Node(summary, "Talents");
            NodeText(talents, "Label", "Talents");
            results.talentObtainedSlotSpawnRect = Node(talents, "Slots").transform;
            results.talentObtainedSlotPrefab = TalentObtained();

            var weaponPage = Node(go, "Screen 2");
            var header = Node(weaponPage, "Header");
            foreach (string column in new[] { "Weapon", "Level", "Damage", "Time", "DPS" }) NodeText(header, column, column);
            results.weponResultContent = Node(weaponPage, "Weapons").transform;
            results.weponResultSlotObject = WeaponResult();

            var victims = Node(go, "Screen 3");
            results.totalVictimsSavedText = Row(victims, "Victims Saved");
            results.totalVictimsDoomedText = Row(victims, "Victims Doomed");

            var autosave = Node(go, "Autosave");
            NodeText(autosave, "Saving", "Saving...");
            results.autoSaveAnimator = Animator(autosave, Controller("Autosave",
                Toggles(State("Autosave loop", 2f, next: "Done"), ("Saving", true)),
                Toggles(State("Done"), ("Saving", false))));
            autosave.SetActive(false);
            AchievementPrompt(go, results);

            string[] pages = { "Screen 1", "Screen 2", "Screen 3" };
            AnimatorStateDefinition Page(string page, params string[] enteredBy) => Toggles(State(page, 0.25f, enteredBy: enteredBy), pages, page);
            results.anim = Animator(go, Controller("Results Pages",
                Page("Screen 1", "Screen 3:Next", "Screen 2:Prev"),
                Page("Screen 2", "Screen 1:Next", "Screen 3:Prev"),
                Page("Screen 3", "Screen 2:Next", "Screen 1:Prev"),
                Toggles(State("Outro", 1f, enteredBy: new[] { "Outro" }), pages, null)));
            foreach (string page in pages.Skip(1)) go.transform.Find(page).gameObject.SetActive(false);
            return go;
        }

        /// <summary>The character's stats as the run ended (base plus every modifier).</summary>
        static void CharacterStats(GameObject screen)
        {
            var go = Node(screen, "Character Stats");
            var stats = go.AddComponent<ResultScreenCharacterStats>();
            stats.Set("powerValue", Row(go, "Power"))
                .Set("attackSpeedValue", Row(go, "Attack Speed"))
                .Set("armorValue", Row(go, "Armor"))
                .Set("movementSpeedValue", Row(go, "Movement Speed"))
                .Set("radiusValue", Row(go, "Radius"))
                .Set("criticalValue", Row(go, "Critical Rate"))
                .Set("rangeValue", Row(go, "Range"))
                .Set("maxHealthValue", Row(go, "Max Health"));
        }

        /// <summary>A weapon the run ended with: an empty slot that fills with its icon, name and level (or its crown).</summary>
        static WeaponObttainedResultScreen WeaponObtained()
        {
            var go = StandIn.Prefabs.Create("Weapon Obtained", typeof(RectTransform));
            var slot = Node(go, "Slot");
            var crown = NodeImage(slot, "Crown");
            crown.gameObject.SetActive(false);
            slot.SetActive(false);
            return go.AddComponent<WeaponObttainedResultScreen>()
                .Set("weaponsObtained", slot)
                .Set("weaponsObtainedIcon", NodeImage(slot, "Icon"))
                .Set("weaponsObtainedNamed", NodeText(slot, "Name", "", false))
                .Set("weaponsObtainedLevel", NodeText(slot, "Level", "", false))
                .Set("weaponsCrowned", crown);
        }

        /// <summary>A talent the run ended with: an empty slot that fills with its icon, name and level.</summary>
        static TalentObtainedSlot TalentObtained()
        {
            var go = StandIn.Prefabs.Create("Talent Obtained", typeof(RectTransform));
            var slot = Node(go, "Slot");
            slot.SetActive(false);
            return go.AddComponent<TalentObtainedSlot>()
                .Set("talentsObtained", slot)
                .Set("talentsObtainedIcon", NodeImage(slot, "Icon"))
                .Set("talentsObtainedNamed", NodeText(slot, "Name", "", false))
                .Set("talentsObtainedLevel", NodeText(slot, "Level", "", false));
        }

        /// <summary>A line of the weapons page: icon, name, level (or crown), damage, time held (h:m:s) and average DPS.</summary>
        static GameObject WeaponResult()
        {
            var go = StandIn.Prefabs.Create("Weapon Result", typeof(RectTransform));
            var item = go.AddComponent<ResultsItem>();
            item.icon = NodeImage(go, "Icon");
            item.weaponNameText = NodeText(go, "Name", "", false);
            item.weaponRankText = NodeText(go, "Level", "", false);
            item.crownImg = NodeImage(go, "Crown");
            item.crownImg.gameObject.SetActive(false);
            item.weaponDamageText = NodeText(go, "Damage", "", false);
            item.hoursText = NodeText(go, "Hours", "", false);
            NodeText(go, "Colon", ":", false);
            item.minsText = NodeText(go, "Minutes", "", false);
            NodeText(go, "Colon 2", ":", false);
            item.secsText = NodeText(go, "Seconds", "", false);
            item.dpsText = NodeText(go, "DPS", "", false);
            return go;
        }

        /// <summary>The prompt of an achievement unlocked during the run: it shows, waits for Submit or OK, then hides.</summary>
        static void AchievementPrompt(GameObject screen, ResultsScreenManager results)
        {
            var go = Node(screen, "Achievement");
            NodeText(go, "Header", "Achievement unlocked!");
            results.achievementPrompt = go;
            results.achievementNameText = NodeText(go, "Name", "", false);
            results.achievementDescriptionText = NodeText(go, "Description", "", false);
            results.achievementIcon = NodeImage(go, "Icon");
            results.achievementAnimator = Animator(go, Controller("Achievement", State("Show", 0.5f), State("Hide", 0.5f, enteredBy: new[] { "hide" })));
            Button ok = NodeButton(go, "OK", "OK");
            var pressed = ok.gameObject.AddComponent<AchievementButton>();
            ok.onClick.AddPersistentCall(pressed, nameof(AchievementButton.OnPressed));
            results.achievementButton = ok;
            go.SetActive(false);
        }

        /// <summary>The icon and name the end-of-run screen shows for each thing a run can unlock, by the name the run records.</summary>
        static List<EndScreenUnlockable> Unlockables()
        {
            var list = new List<EndScreenUnlockable>();
            void Add(string name, Sprite icon)
            {
                if (!string.IsNullOrEmpty(name) && list.All(u => u.iconName != name)) list.Add(new EndScreenUnlockable { iconName = name, icon = icon });
            }
            foreach (var weapon in WeaponDataContainer.AllData) Add(weapon.WeaponName, weapon.WeaponIcon);
            foreach (var talent in TalentDataContainer.AllData) Add(talent.TalentName, talent.TalentIcon);
            foreach (var level in LevelDataContainer.AllData) Add(level.LevelName, level.LevelSelectImage);
            foreach (var character in CharacterDataContainer.AllData) Add(character.CharacterName, character.ShopIcon);
            foreach (var costume in CostumeDataContainer.AllData) Add(costume.ShopName, costume.ShopIcon);
            foreach (var partner in PartnerSystemData.Get().AllSettingsData) Add("Partner: " + partner.PartnerName, partner.Icon);
            var coffin = CoffinDataContainer.AllData.FirstOrDefault();
            Add("Coffin", coffin != null ? coffin.ShopIcon : null);
            foreach (string name in new[] { "Costume", "Compendium", "Top Secret File", "Nightmare Mode", "Partner System", "Rare Bug" }) Add(name, null);
            return list;
        }
    }
}
