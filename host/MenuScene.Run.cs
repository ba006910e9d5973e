// Scene 0, the screens that set up a run: character select (with costumes), level select, nightmare mode and partners,
// with the objects and references their code expects; their buttons call the screens' methods as the scene wires them.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class MenuScene
    {
        /// <summary>
        /// Builds the character select screen on the given object. It makes a horizontal scroll
        /// list whose Content transform becomes the manager's characterContainer for instances of
        /// the character item prefab. The arrow, costume, confirm and back buttons are wired to the
        /// CharacterSelectManager added here. The manager's references are assigned near the end,
        /// after every object they point at exists.
        /// </summary>
        static void BuildCharacterSelect(GameObject screen, ScreensManager screensManager)
        {
            Text(screen.transform, "Title", "Choose your character");
            var scroll = Ui("Characters", screen.transform, typeof(ScrollRect));
            var content = Ui("Content", scroll.transform);
            // The Content child is set as the ScrollRect's content, and the same transform is
            // later given to the manager as characterContainer.
            scroll.GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
            scroll.GetComponent<ScrollRect>().horizontal = true;
            // The auto-scroll component is given both its direction and the ScrollRect it works
            // on. This same instance is later stored on the manager as scrollRectAutoScroll.
            var autoScroll = scroll.AddComponent<ScrollRectAutoScroll>().Set("_scrollDirection", ScrollDirection.Horizontal);
            autoScroll.Set("_scrollRect", scroll.GetComponent<ScrollRect>());

            var manager = screen.AddComponent<CharacterSelectManager>();
            var arrows = Ui("Arrows", screen.transform);
            // Both arrow buttons pass null as their label; they act only through the calls added
            // to onClick below.
            Button left = Button(arrows.transform, "LeftArrow", null);
            Button right = Button(arrows.transform, "RightArrow", null);
            // Each button's handler is named with nameof, so renaming a manager method breaks the
            // build instead of silently dropping the call.
            left.onClick.AddPersistentCall(manager, nameof(CharacterSelectManager.OnLeftArrowClicked));
            right.onClick.AddPersistentCall(manager, nameof(CharacterSelectManager.OnRightArrowClicked));
            // The arrow controller has an Idle state and a 0.2 second Pressed state that returns
            // to Idle. It is built once and shared by the left and right arrow animators set on
            // the manager below.
            var pressed = Controller("Arrow", State("Idle"), State("Pressed", 0.2f, next: "Idle", enteredBy: new[] { "Pressed" }));
            // CharacterSelectArrows holds both arrow objects, and the manager reaches the same
            // component through characterSelectArrows.
            arrows.AddComponent<CharacterSelectArrows>().Set("_leftArrowGameObject", left.gameObject).Set("_rightArrowGameObject", right.gameObject);

            // The costume button is wired to SwitchCostume, and its game object is also handed to
            // the manager as costumeButton.
            Button costume = Button(screen.transform, "Costume", "Change costume");
            costume.onClick.AddPersistentCall(manager, nameof(CharacterSelectManager.SwitchCostume));
            Button confirm = Button(screen.transform, "Confirm", "Confirm");
            confirm.onClick.AddPersistentCall(manager, nameof(CharacterSelectManager.EnterCharacter));
            Button back = Button(screen.transform, "Back", "Back", false);
            back.onClick.AddPersistentCall(manager, nameof(CharacterSelectManager.ExitCharacterSelect));

            // The manager is given the ScreensManager passed in, so the same screens manager is
            // shared by every screen built with it.
            manager.scManager = screensManager;
            manager.characterPrefab = Prefabs.CharacterItem();
            manager.characterContainer = content.transform;
            // The details panel is created under this screen, not under the scroll list, so it
            // does not move with the scrolled characters.
            manager.characterDetailsPanel = CharacterDetails(screen.transform);
            manager.scrollRectAutoScroll = autoScroll;
            manager.characterSelectArrows = arrows.GetComponent<CharacterSelectArrows>();
            // The navigation animator goes on the Arrows container with a single Normal state.
            // Each arrow button gets its own animator from the shared pressed controller.
            // costumeButton receives the GameObject, not the Button component.
            manager.Set("navigationAnimator", Animator(arrows, Controller("Navigation", ("Normal", 0f, false))))
                .Set("leftArrowAnimator", Animator(left.gameObject, pressed))
                .Set("rightArrowAnimator", Animator(right.gameObject, pressed))
                .Set("costumeButton", costume.gameObject);
        }

        /// <summary>The character's name and stats, each stat with the bonus its rare bug gives.</summary>
        static CharacterDetailsPanel CharacterDetails(Transform parent)
        {
            var panelGo = Ui("Details", parent);
            var panel = panelGo.AddComponent<CharacterDetailsPanel>();
            // The name, costume name and passive texts start empty, because the selected
            // character's data is not known yet.
            panel.nameField = Text(panelGo.transform, "Name", "", false);
            panel.nameWithSkinField = Text(panelGo.transform, "NameWithCostume", "", false);
            panel.specialEffectsTxt = Text(panelGo.transform, "Passive", "", false);

            (TMP_Text value, TMP_Text rare, Image icon) Row(string label)
            {
                // Each row is named after its label and shows that label. It returns the value
                // text, the rare-bug bonus text and the icon in that order, which matches the
                // tuple assignments below.
                var row = Ui(label, panelGo.transform);
                Text(row.transform, "Label", label);
                var value = Text(row.transform, "Value", "", false);
                var icon = Ui("RareBugIcon", row.transform, typeof(Image)).GetComponent<Image>();
                return (value, Text(row.transform, "RareBugBonus", "", false), icon);
            }

            // Only the HP value text is kept; its row still creates a bonus text and an icon that
            // no panel field references.
            panel.hpValue = Row("HP").value;
            (panel.powerValue, panel.rarePowerValue, panel.rarePowerIcon) = Row("Power");
            (panel.attackSpeedValue, panel.rareAttackSpeedValue, panel.rareAttackSpeedIcon) = Row("Attack Speed");
            (panel.armorValue, panel.rareArmorValue, panel.rareArmorIcon) = Row("Armor");
            (panel.movementSpeedValue, panel.rareMovementSpeedValue, panel.rareMovementSpeedIcon) = Row("Movement Speed");
            (panel.radiusValue, panel.rareRadiusValue, panel.rareRadiusIcon) = Row("Radius");
            (panel.criticalValue, panel.rareCriticalValue, panel.rareCriticalRateIcon) = Row("Critical Rate");
            (panel.rangeValue, panel.rareRangeValue, panel.rareRangeIcon) = Row("Projectile Speed");
            (panel.maxHealthValue, panel.rareMaxHealthValue, panel.rareMaxHealthIcon) = Row("Max Health");
            return panel;
        }

        /// <summary>
        /// Builds the stage select screen. It creates one hidden page and one page dot for each
        /// entry in LevelDataContainer.AllData, plus a description panel, navigation arrows, and
        /// the nightmare, partners, start and back buttons wired to the LevelSelectScreen. The two
        /// unlock-condition prompts are also built here and stored on the screen.
        /// </summary>
        static void BuildLevelSelect(GameObject screen, ScreensManager screensManager)
        {
            Text(screen.transform, "Title", "Choose a stage");
            var levelSelect = screen.AddComponent<LevelSelectScreen>();

            var pages = Ui("Stages", screen.transform);
            var panels = new List<SelectedLevelPanel>();
            var pageDots = new List<GameObject>();
            var dots = Ui("Pages", screen.transform);
            // The page count follows AllData.Count. With three levels this makes Stage 1 to Stage
            // 3 and Page 1 to Page 3. With none it makes no pages, and the panel and dot lists
            // stay empty.
            for (int i = 0; i < LevelDataContainer.AllData.Count; i++)
            {
                var page = Ui("Stage " + (i + 1), pages.transform);
                var image = Ui("Picture", page.transform, typeof(Image)).GetComponent<Image>();
                var name = Text(page.transform, "Name", "", false);
                var locked = Ui("Locked", page.transform);
                Text(locked.transform, "Text", "Locked");
                // Panels are added in loop order, so panel i, dot i and level i share the same
                // index.
                panels.Add(page.AddComponent<SelectedLevelPanel>().Set("_levelImage", image).Set("_levelNameText", name).Set("_lockedDisplay", locked));
                // Every stage page starts inactive.
                page.SetActive(false);
                pageDots.Add(Ui("Page " + (i + 1), dots.transform, typeof(Image)));
            }

            var description = Ui("Description", screen.transform);
            // The Endless text is the only one created with a fixed string, and only its
            // GameObject is stored.
            description.AddComponent<LevelSelectDescriptionPanel>()
                .Set("_levelNameText", Text(description.transform, "Name", "", false))
                .Set("_levelDescriptionText", Text(description.transform, "Text", "", false))
                .Set("_runTimeText", Text(description.transform, "RunTime", "", false))
                .Set("_endlessDisplay", Text(description.transform, "Endless", "Endless").gameObject);

            var arrows = Ui("Arrows", screen.transform);
            Button left = Button(arrows.transform, "LeftArrow", null);
            Button right = Button(arrows.transform, "RightArrow", null);
            // This screen builds its own pressed controller and attaches arrow animators without
            // keeping them. Instead, the screen stores the Button components as leftArrow and
            // rightArrow.
            var pressed = Controller("Arrow", State("Idle"), State("Pressed", 0.2f, next: "Idle", enteredBy: new[] { "Pressed" }));
            Animator(left.gameObject, pressed);
            Animator(right.gameObject, pressed);
            // The level screen reuses the CharacterSelectArrows component to hold its two arrow
            // objects.
            arrows.AddComponent<CharacterSelectArrows>().Set("_leftArrowGameObject", left.gameObject).Set("_rightArrowGameObject", right.gameObject);

            Button nightmare = Button(screen.transform, "NightmareMode", "Nightmare Mode");
            nightmare.onClick.AddPersistentCall(levelSelect, nameof(LevelSelectScreen.OpenNightmareMode));
            Button partners = Button(screen.transform, "Partners", "Partners");
            partners.onClick.AddPersistentCall(levelSelect, nameof(LevelSelectScreen.OpenPartnerMode));
            Button start = Button(screen.transform, "Start", "Start");
            start.onClick.AddPersistentCall(levelSelect, nameof(LevelSelectScreen.EnterLevelSelect));
            Button back = Button(screen.transform, "Back", "Back", false);
            back.onClick.AddPersistentCall(levelSelect, nameof(LevelSelectScreen.ExitLevelSelect));

            levelSelect.scManager = screensManager;
            levelSelect.descriptionPanel = description.GetComponent<LevelSelectDescriptionPanel>();
            levelSelect.leftArrow = left;
            levelSelect.rightArrow = right;
            levelSelect.selectArrows = arrows.GetComponent<CharacterSelectArrows>();
            // levelAnim drives the Stages container and pageAnim drives the Pages container, each
            // with a single-state controller.
            levelSelect.levelAnim = Animator(pages, Controller("Stages", ("Stage", 0f, false)));
            levelSelect.pageAnim = Animator(dots, Controller("Pages", ("Page", 0f, false)));
            // Both prompts are created inside this chain, so they are children of this screen.
            levelSelect.Set("_selectedLevelPanels", panels)
                .Set("_nightmareModeButton", nightmare)
                .Set("_partnerSystemButton", partners)
                .Set("_nightmareModeUnlockConditionPrompt", NightmareUnlockPrompt(screen.transform))
                .Set("_partnerSystemUnlockConditionPrompt", PartnerUnlockPrompt(screen.transform))
                .Set("navigationAnimator", Animator(arrows, Controller("Navigation", ("Normal", 0f, false))))
                .Set("pageButtonsController", dots.AddComponent<PageButtonsController>().Set("_pageButtons", pageDots));
        }

        /// <summary>A prompt's animator: it comes in, and goes out then tells its script to hide it.</summary>
        static RuntimeAnimatorController PromptController() =>
            Controller("Prompt", State("IntroPrompt", 0.3f), State("OutroPrompt", 0.3f, events: ("OnHideAnimationFinished", 0.3f)));

        /// <summary>
        /// Builds the nightmare lock prompt. The prompt is given a boss checkbox prefab whose name
        /// field is _bossNameText, an animator using a new PromptController, a condition text, and
        /// a Bosses transform as the parent for checkboxes.
        /// </summary>
        static NightmareModeUnlockConditionPrompt NightmareUnlockPrompt(Transform parent)
        {
            var go = Ui("NightmareModeLocked", parent);
            var prompt = go.AddComponent<NightmareModeUnlockConditionPrompt>();
            prompt.Set("_bossCheckboxPrefab", Prefabs.Checkbox<NightmareModeUnlockConditionBossCheckbox>("_bossNameText"))
                .Set("_animator", Animator(go, PromptController()))
                .Set("_unlockConditionDescriptionText", Text(go.transform, "Condition", "", false))
                .Set("_bossesToFinishCheckboxParentTransform", Ui("Bosses", go.transform).transform);
            return prompt;
        }

        /// <summary>
        /// Builds the partner lock prompt with the same layout as the nightmare prompt. The
        /// difference is a character checkbox prefab keyed on _characterNameText and a Characters
        /// parent transform.
        /// </summary>
        static PartnerSystemUnlockConditionPrompt PartnerUnlockPrompt(Transform parent)
        {
            var go = Ui("PartnersLocked", parent);
            var prompt = go.AddComponent<PartnerSystemUnlockConditionPrompt>();
            prompt.Set("_characterCheckboxPrefab", Prefabs.Checkbox<PartnerSystemUnlockConditionCharacterCheckbox>("_characterNameText"))
                .Set("_animator", Animator(go, PromptController()))
                .Set("_unlockConditionDescriptionText", Text(go.transform, "Condition", "", false))
                .Set("_characterUnlockCheckboxParentTransform", Ui("Characters", go.transform).transform);
            return prompt;
        }

        /// <summary>
        /// Builds the nightmare mode screen. A side display shows the selected setting's icon,
        /// name, description and three rank blocks. Settings items come from the toggle and rank
        /// prefabs under a Settings parent. Back is wired to GoBackToPreviousScreen.
        /// </summary>
        static void BuildNightmareMode(GameObject screen, ScreensManager screensManager)
        {
            Text(screen.transform, "Title", "Nightmare Mode");
            var nightmare = screen.AddComponent<NightmareModeScreen>();
            var side = Ui("Selected", screen.transform);
            var sideDisplay = side.AddComponent<NightmareModeSideDisplay>()
                .Set("_iconImage", Ui("Icon", side.transform, typeof(Image)).GetComponent<Image>())
                .Set("_ameText", Text(side.transform, "Name", "", false))
                .Set("_descriptionText", Text(side.transform, "Description", "", false));
            // Field names are built from the loop index; for example, rank 2 sets
            // _rank2GameObject, _rank2HeaderText and _rank2Text. Changing the bound needs matching
            // fields on NightmareModeSideDisplay.
            for (int rank = 1; rank <= 3; rank++)
            {
                var rankGo = Ui("Rank " + rank, side.transform);
                sideDisplay.Set($"_rank{rank}GameObject", rankGo)
                    .Set($"_rank{rank}HeaderText", Text(rankGo.transform, "Header", "", false))
                    .Set($"_rank{rank}Text", Text(rankGo.transform, "Text", "", false));
            }
            Button back = Button(screen.transform, "Back", "Back", false);
            back.onClick.AddPersistentCall(nightmare, nameof(NightmareModeScreen.GoBackToPreviousScreen));

            // The screen receives the shared ScreensManager and an animator on the screen object
            // itself with a single Shown state.
            nightmare.Set("_screensManager", screensManager)
                .Set("_settingsItemToggleDisplayPrefab", Prefabs.NightmareToggleItem())
                .Set("_settingsItemRankDisplayPrefab", Prefabs.NightmareRankItem())
                .Set("_sideDisplay", sideDisplay)
                .Set("_settingsItemParentTransform", Ui("Settings", screen.transform).transform)
                .Set("_animator", Animator(screen, Controller("NightmareMode", ("Shown", 0f, false))));
        }

        /// <summary>
        /// Builds the partners screen. A side display shows the selected partner's icon, name,
        /// description and a progress bar with its text, plus three equipped slots. Items come from
        /// the partner item prefab under a Partners parent. Back is wired to
        /// GoBackToPreviousScreen.
        /// </summary>
        static void BuildPartners(GameObject screen, ScreensManager screensManager)
        {
            Text(screen.transform, "Title", "Partners");
            var partners = screen.AddComponent<PartnerSystemScreen>();
            var side = Ui("Selected", screen.transform);
            var progress = Ui("Progress", side.transform);
            var equipped = new List<PartnerSystemSideDisplay.PartnerDisplayObject>();
            var slots = Ui("Equipped", side.transform);
            // Slots are numbered 1 to 3, and each slot's name text is parented to Equipped rather
            // than to the slot. This makes every slot add two siblings there: Partner i and
            // Partner i Name.
            for (int i = 1; i <= 3; i++)
            {
                var slot = Ui("Partner " + i, slots.transform, typeof(Image));
                equipped.Add(new PartnerSystemSideDisplay.PartnerDisplayObject
                {
                    Image = slot.GetComponent<Image>(),
                    NameText = Text(slots.transform, "Partner " + i + " Name", "", false)
                });
            }
            // _partnerObjects takes the slot list in order 1 to 3, each entry pairing a slot image
            // with its name text.
            var sideDisplay = side.AddComponent<PartnerSystemSideDisplay>()
                .Set("_iconImage", Ui("Icon", side.transform, typeof(Image)).GetComponent<Image>())
                .Set("_nameText", Text(side.transform, "Name", "", false))
                .Set("_descriptionText", Text(side.transform, "Description", "", false))
                .Set("_progressImage", Ui("Bar", progress.transform, typeof(Image)).GetComponent<Image>())
                .Set("_progressText", Text(progress.transform, "Text", "", false))
                .Set("_partnerObjects", equipped);
            Button back = Button(screen.transform, "Back", "Back", false);
            back.onClick.AddPersistentCall(partners, nameof(PartnerSystemScreen.GoBackToPreviousScreen));

            // As on the nightmare screen, the animator sits on the screen object with a single
            // Shown state.
            partners.Set("_screensManager", screensManager)
                .Set("_itemDisplayPrefab", Prefabs.PartnerItem())
                .Set("_sideDisplay", sideDisplay)
                .Set("_settingsItemParentTransform", Ui("Partners", screen.transform).transform)
                .Set("_animator", Animator(screen, Controller("Partners", ("Shown", 0f, false))));
        }
    }
}
