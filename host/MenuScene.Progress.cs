// Scene 0, the screens of the player's progress, as the menu scene's file holds them: the shop (its rows, description box,
// unlock requirements and prompt, purchase effects and the rare bug stats), the achievements (the list and each one's three
// tiers), the compendium (bookmarks, the grid of entries, the description box and the stats the Top Secret File reveals) and
// the tutorial archive; and the leaderboard uploader that lives for the whole game.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static Host.SceneKit;

namespace Host
{
    public static partial class MenuScene
    {
        /// <summary>
        /// Each screen is taken from the shared array by its ScreenID value, then the leaderboard
        /// uploader is created at the scene's root with a null parent.
        /// </summary>
        static partial void BuildProgressScreens(GameObject[] screens, ScreensManager screensManager)
        {
            BuildShop(screens[(int)ScreenID.ShopScreen], screensManager);
            BuildAchievements(screens[(int)ScreenID.Achievements], screensManager);
            BuildCompendium(screens[(int)ScreenID.CompendiumScreen], screensManager);
            BuildTutorialArchive(screens[(int)ScreenID.Tutorial], screensManager);
            Go("SteamLeaderboardScoreUploader", null, typeof(SteamLeaderboardScoreUploader));
        }

        // ---------------- shop ----------------

        static void BuildShop(GameObject screen, ScreensManager screensManager)
        {
            // ShopUIManager goes on the screen object. Its public fields are assigned directly
            // further down, and its private ones through the Set chain at the end.
            Text(screen.transform, "Title", "Shop");
            var shop = screen.AddComponent<ShopUIManager>();

            var header = Ui("Category", screen.transform);
            // The two category buttons have null labels. Between them sits the header text, which
            // receives the current category's name.
            Button previous = Button(header.transform, "PreviousCategory", null);
            shop.headerCategoryName = Text(header.transform, "Name", "", false);
            Button next = Button(header.transform, "NextCategory", null);

            // Coins and coffins each get a fixed label and an empty Value text, and ShopUIManager
            // receives each Value text.
            var coins = Ui("Coins", screen.transform);
            Text(coins.transform, "Label", "Coins");
            shop.coinsTotal = Text(coins.transform, "Value", "", false);
            var coffins = Ui("Coffins", screen.transform);
            Text(coffins.transform, "Label", "Coffins");
            shop.coffinsTotal = Text(coffins.transform, "Value", "", false);

            // The item list scrolls vertically only, since horizontal is turned off.
            var scroll = Ui("Items", screen.transform, typeof(ScrollRect));
            var content = Ui("Content", scroll.transform);
            var scrollRect = scroll.GetComponent<ScrollRect>();
            scrollRect.content = content.GetComponent<RectTransform>();
            scrollRect.horizontal = false;
            // ScrollRectPosition's m_templateScrollRect is set to the same ScrollRect that holds
            // the rows.
            scroll.AddComponent<ScrollRectPosition>().m_templateScrollRect = scrollRect;
            var noItems = Text(screen.transform, "NoItems", "No items available").gameObject;
            // The "No items available" text starts hidden. ShopUIManager receives it as
            // noItemsAvailableDisplay.
            noItems.SetActive(false);

            shop.Set("descBox", ShopDescription(screen.transform));
            var requirements = Ui("UnlockProgress", screen.transform);
            // The requirements display gets a Filled image as its bar and an empty text. Its
            // object starts hidden.
            var progress = requirements.AddComponent<ShopUnlockableRequirementsDisplay>()
                .Set("_valueImage", FilledImage(requirements.transform, "Bar"))
                .Set("_progressOverRequirementText", Text(requirements.transform, "Text", "", false));
            requirements.SetActive(false);

            // The confirm hint starts with the text "Confirm", and ShopUIManager holds it as
            // confirmTextBox.
            shop.confirmTextBox = Text(screen.transform, "ConfirmHint", "Confirm");
            Button back = Button(screen.transform, "Back", "Back", false);
            // The shop's Back calls ToTitleScreen on the ShopUIManager.
            back.onClick.AddPersistentCall(shop, nameof(ShopUIManager.ToTitleScreen));

            var autoSave = Ui("AutosaveIcon", screen.transform);
            // The autosave icon's animator gets a controller with two states, Idle and "Autosave
            // loop".
            shop.autoSaveAnimator = Animator(autoSave, Controller("Autosave", ("Idle", 0f, false), ("Autosave loop", 1f, true)));

            shop.screenManager = screensManager;
            shop.categoryContent = content.transform;
            // rowItemPrefab is the ShopItem prefab built below. Its Item child is the actual row.
            shop.rowItemPrefab = ShopRow();
            shop.prevCategory = previous;
            shop.nextCategory = next;
            shop.purchaseEffectManager = PurchaseEffects(screen.transform);
            shop.rareBugStats = RareBugShopStats(screen.transform);
            shop.Set("_unlockableRequirementsDisplay", progress)
                .Set("noItemsAvailableDisplay", noItems)
                .Set("_unlockConditionPrompt", ShopUnlockPrompt(screen.transform));
        }

        /// <summary>
        /// Image.Type.Filled makes the image draw according to its fillAmount, so a value from 0 to
        /// 1 fills the bar that far.
        /// </summary>
        static Image FilledImage(Transform parent, string name)
        {
            var image = Ui(name, parent, typeof(Image)).GetComponent<Image>();
            image.type = Image.Type.Filled;
            return image;
        }

        /// <summary>A row of the shop: its button, name, level, price and level limit, the Buy button, the "new" mark and the padlock
        /// of a locked item. ShopUIManager finds the row in the prefab's children and destroys the prefab's root.</summary>
        static GameObject ShopRow()
        {
            // The prefab root holds only a RectTransform. The row, with its Button, Image and
            // ShopItemSlotRow, is the "Item" child.
            var go = StandIn.Prefabs.Create("ShopItem", typeof(RectTransform));
            var rowGo = StandIn.Prefabs.Child(go, "Item", typeof(RectTransform), typeof(Image), typeof(Button));
            var row = rowGo.AddComponent<ShopItemSlotRow>();
            row.btn = rowGo.GetComponent<Button>();
            row.btn.targetGraphic = rowGo.GetComponent<Image>();
            // This local helper makes a TextMeshProUGUI child under the given object and returns
            // its text component.
            TMP_Text ChildText(GameObject parent, string name) =>
                StandIn.Prefabs.Child(parent, name, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            row.itemName = ChildText(rowGo, "Name");
            row.itemLevel = ChildText(rowGo, "Level");
            row.itemLimit = ChildText(rowGo, "Limit");
            row.itemPrice = ChildText(rowGo, "Price");
            var buy = StandIn.Prefabs.Child(rowGo, "Buy", typeof(RectTransform), typeof(Image), typeof(Button));
            row.secondaryButton = buy.GetComponent<Button>();
            row.secondaryButton.targetGraphic = buy.GetComponent<Image>();
            // Navigation is set to None for the Buy button, so keyboard or controller navigation
            // never lands on it.
            row.secondaryButton.navigation = new Navigation { mode = Navigation.Mode.None };
            row.secondaryButtonText = ChildText(buy, "Label");
            row.newItemIndicator = StandIn.Prefabs.Child(rowGo, "New", typeof(RectTransform));
            LocalizedChildText(row.newItemIndicator, "Text", "New!");
            // Both the "New!" mark and the padlock start hidden.
            row.newItemIndicator.SetActive(false);
            row.lockedItemState = StandIn.Prefabs.Child(rowGo, "Locked", typeof(RectTransform), typeof(Image));
            LocalizedChildText(row.lockedItemState, "Text", "Locked");
            row.lockedItemState.SetActive(false);
            return go;
        }

        /// <summary>A text of a prefab that its LocalizedText translates.</summary>
        static TextMeshProUGUI LocalizedChildText(GameObject parent, string name, string english)
        {
            // The English text is written before LocalizedText is added. LocalizedText then gets
            // the same text component as _text.
            var go = StandIn.Prefabs.Child(parent, name, typeof(RectTransform), typeof(TextMeshProUGUI));
            var text = go.GetComponent<TextMeshProUGUI>();
            text.text = english;
            go.AddComponent<LocalizedText>().Set("_text", text);
            return text;
        }

        /// <summary>The selected item: icon, name, level, description or the bonus bought, its cost, and while it is locked the
        /// padlock with what unlocks it.</summary>
        static ShopDescriptionBox ShopDescription(Transform parent)
        {
            // Each part of the description box is a child of one Description object, and the
            // ShopDescriptionBox on that object holds a reference to each part.
            var go = Ui("Description", parent);
            var box = go.AddComponent<ShopDescriptionBox>();
            box.itemIcon = Ui("Icon", go.transform, typeof(Image)).GetComponent<Image>();
            box.itemName = Text(go.transform, "Name", "", false);
            var level = Ui("Level", go.transform);
            Text(level.transform, "Label", "Level");
            box.itemLevel = Text(level.transform, "Value", "", false);
            box.itemDesc = Text(go.transform, "Text", "", false);
            box.itemAdditionalDesc = Text(go.transform, "Bonus", "", false);
            // The lock image holds its own lockDesc text. The unlock requirement is a separate
            // object with its own text, itemLockDesc.
            box.lockGameObject = Ui("Lock", go.transform, typeof(Image));
            box.lockDesc = Text(box.lockGameObject.transform, "Text", "", false);
            box.itemLockDescGameObject = Ui("Requirement", go.transform);
            box.itemLockDesc = Text(box.itemLockDescGameObject.transform, "Text", "", false);
            var cost = Ui("Cost", go.transform);
            Text(cost.transform, "Label", "Cost");
            box.costTotal = Text(cost.transform, "Value", "", false);
            return box;
        }

        /// <summary>The prompt that lists, with a mark each, the parts of an item's unlock condition (the weapons to max out, the
        /// characters to win with, the levels to save the victim on).</summary>
        static ShopUnlockConditionPrompt ShopUnlockPrompt(Transform parent)
        {
            var go = Ui("UnlockConditions", parent);
            // The prompt gets a checkbox prefab for its conditions, an animator and a description
            // text. It also gets a Conditions parent, under which ShopUnlockConditionPrompt
            // receives the transform for its checkboxes.
            return go.AddComponent<ShopUnlockConditionPrompt>()
                .Set("_conditionCheckboxPrefab", Prefabs.Checkbox<ShopUnlockConditionCheckbox>("_conditionText"))
                .Set("_animator", Animator(go, PromptController()))
                .Set("_unlockConditionDescriptionText", Text(go.transform, "Condition", "", false))
                .Set("_conditionsCheckboxParentTransform", Ui("Conditions", go.transform).transform);
        }

        /// <summary>The purchase effects, one object per effect in the order of ShopPurchaseFeedbackManager.PURCHASE_EFFECT (no art:
        /// each is on for its time), and the icon a weapon or talent purchase shows.</summary>
        static ShopPurchaseFeedbackManager PurchaseEffects(Transform parent)
        {
            var go = Ui("PurchaseEffects", parent);
            var effects = new List<GameObject>();
            // Enum.GetNames returns the names sorted by value. Effect i in the list is therefore
            // the i-th smallest member of PURCHASE_EFFECT, which matches its value when the values
            // run 0, 1, 2 and so on.
            foreach (string effect in System.Enum.GetNames(typeof(ShopPurchaseFeedbackManager.PURCHASE_EFFECT)))
            {
                var effectGo = Ui(effect, go.transform, typeof(Image));
                // Each effect object starts inactive and has only an Image.
                effectGo.SetActive(false);
                effects.Add(effectGo);
            }
            return go.AddComponent<ShopPurchaseFeedbackManager>()
                .Set("purchaseEffects", effects)
                .Set("unlockableIcon", Ui("UnlockedIcon", go.transform, typeof(Image)).GetComponent<Image>());
        }

        /// <summary>The panel of a rare bug row: what the character's rare bugs add to each stat.</summary>
        static CharacterRareBugShopStats RareBugShopStats(Transform parent)
        {
            var go = Ui("RareBugStats", parent);
            var stats = go.AddComponent<CharacterRareBugShopStats>();
            stats.rareBugTitle = Text(go.transform, "Title", "", false);
            // This local Row takes only a label. It hides the class's three-argument Row within
            // this method, builds a row under the panel, and returns the row's empty Value text.
            TMP_Text Row(string label)
            {
                var row = Ui(label, go.transform);
                Text(row.transform, "Label", label);
                return Text(row.transform, "Value", "", false);
            }
            stats.rarePowerValue = Row("Power");
            stats.rareAttackSpeedValue = Row("Attack Speed");
            stats.rareArmorValue = Row("Armor");
            stats.rareMovementSpeedValue = Row("Movement Speed");
            stats.rareRadiusValue = Row("Radius");
            stats.rareCriticalValue = Row("Critical Rate");
            stats.rareRangeValue = Row("Projectile Speed");
            stats.rareMaxHealthValue = Row("Max Health");
            // The rare bug panel starts hidden. ShopUIManager gets the CharacterRareBugShopStats
            // as rareBugShopStats.
            go.SetActive(false);
            return stats;
        }

        // ---------------- achievements ----------------

        static void BuildAchievements(GameObject screen, ScreensManager screensManager)
        {
            Text(screen.transform, "Title", "Achievements");
            // AchievementsScreenManager sits on the screen. The list's Content receives one item
            // per achievement, and the Tiers object receives one tier per requirement.
            var manager = screen.AddComponent<AchievementsScreenManager>();
            var list = Ui("List", screen.transform, typeof(ScrollRect));
            var listContent = Ui("Content", list.transform);
            list.GetComponent<ScrollRect>().content = listContent.GetComponent<RectTransform>();

            var details = Ui("Selected", screen.transform);
            manager.achievementImage = Ui("Image", details.transform, typeof(Image)).GetComponent<Image>();
            manager.achievementNameText = Text(details.transform, "Name", "", false);
            var tiers = Ui("Tiers", details.transform);
            // The Reward group has its own Image. Its object is handed over as rewardsG, apart
            // from its Value text.
            var rewards = Ui("Reward", details.transform, typeof(Image));
            Text(rewards.transform, "Label", "Reward");
            manager.rewardsText = Text(rewards.transform, "Value", "", false);
            Button back = Button(screen.transform, "Back", "Back", false);
            // The achievements screen's Back calls ExitCharacterSelect on the manager.
            back.onClick.AddPersistentCall(manager, nameof(AchievementsScreenManager.ExitCharacterSelect));

            manager.screenManager = screensManager;
            manager.achievementItemObj = AchievementItem();
            manager.achievementItemContent = listContent.transform;
            manager.achievementRequirementItemObj = AchievementTier();
            manager.achievementRequirementContent = tiers.transform;
            // Both lists start empty. The manager is given no items or tiers up front.
            manager.achievementItemList = new List<AchievementsScreenItem>();
            manager.achievementRequirementList = new List<AchievementsScreenRequirement>();
            manager.rewardsG = rewards;
            // The coin sprite comes from the project's assets and is stored as coinLogo.
            manager.coinLogo = Asset<Sprite>("Coin");
        }

        /// <summary>An achievement of the list: a button with its name that shows its tiers.</summary>
        static GameObject AchievementItem()
        {
            // The prefab root carries the Button, its Image as target graphic, and the
            // AchievementsScreenItem, with the name as a child text.
            var go = StandIn.Prefabs.Create("Achievement", typeof(RectTransform), typeof(Image), typeof(Button));
            var button = go.GetComponent<Button>();
            button.targetGraphic = go.GetComponent<Image>();
            var item = go.AddComponent<AchievementsScreenItem>();
            item.achievementNameText = StandIn.Prefabs.Child(go, "Name", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            // Clicking an item calls AchievementsScreenItem.OnClick. PlayButtonSFX is added to the
            // same object.
            button.onClick.AddPersistentCall(item, nameof(AchievementsScreenItem.OnClick));
            go.AddComponent<PlayButtonSFX>();
            return go;
        }

        /// <summary>A tier of the selected achievement: its condition, the progress bar and count, the mark once achieved, the
        /// tier's icon and its reward's icon; clicking it shows the reward.</summary>
        static GameObject AchievementTier()
        {
            var go = StandIn.Prefabs.Create("Tier", typeof(RectTransform), typeof(Image), typeof(Button));
            var button = go.GetComponent<Button>();
            button.targetGraphic = go.GetComponent<Image>();
            var tier = go.AddComponent<AchievementsScreenRequirement>();
            TextMeshProUGUI ChildText(string name) =>
                StandIn.Prefabs.Child(go, name, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            // Each part of a tier is its own child of the prefab root, and
            // AchievementsScreenRequirement keeps a reference to each one.
            tier.tierIcon = StandIn.Prefabs.Child(go, "TierIcon", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            tier.descriptionText = ChildText("Condition");
            tier.progressImage = StandIn.Prefabs.Child(go, "Progress", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            // The progress image is Filled, so its fillAmount sets how much of the bar is drawn.
            tier.progressImage.type = Image.Type.Filled;
            tier.progressText = ChildText("Count");
            tier.rewardText = ChildText("Reward");
            tier.checkbox = StandIn.Prefabs.Child(go, "Check", typeof(RectTransform));
            // The check mark and the Complete panel each get a translated text. The "[x]" is the
            // mark's English text.
            LocalizedChildText(tier.checkbox, "Text", "[x]");
            tier.completePanel = StandIn.Prefabs.Child(go, "Complete", typeof(RectTransform));
            LocalizedChildText(tier.completePanel, "Text", "Complete");
            tier.notAvailable = StandIn.Prefabs.Child(go, "NotAvailable", typeof(RectTransform));
            // Only the NotAvailable object is hidden up front; the check and Complete objects are
            // left as built.
            tier.notAvailable.SetActive(false);
            tier.iconContent = StandIn.Prefabs.Child(go, "RewardIcon", typeof(RectTransform)).transform;
            // unlockableIcon is a separate prefab, the one UnlockableIcon builds, not a child of
            // the tier.
            tier.unlockableIcon = UnlockableIcon();
            button.onClick.AddPersistentCall(tier, nameof(AchievementsScreenRequirement.OnClick));
            return go;
        }

        static GameObject UnlockableIcon()
        {
            var go = StandIn.Prefabs.Create("Unlockable", typeof(RectTransform), typeof(Image));
            var icon = go.AddComponent<UnlockableIcon>();
            // The root's own Image is the icon, and the name is a child text.
            icon.icon = go.GetComponent<Image>();
            icon.nameText = StandIn.Prefabs.Child(go, "Name", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            return go;
        }

        // ---------------- compendium ----------------

        /// <summary>The bookmarks in the order of CompendiumScreen's categories (the last, Nightmare, goes while nightmare mode is locked).</summary>
        static readonly (CompendiumCategories category, string label)[] Bookmarks =
        {
            (CompendiumCategories.Weapons, "Weapons"), (CompendiumCategories.Talents, "Talents"), (CompendiumCategories.Powerups, "Powerups"),
            (CompendiumCategories.Enemies, "Enemies"), (CompendiumCategories.Bosses, "Bosses"), (CompendiumCategories.Characters, "Characters"),
            (CompendiumCategories.Victims, "Victims"), (CompendiumCategories.Stages, "Stages"), (CompendiumCategories.Familiars, "Familiars"),
            (CompendiumCategories.Nightmare, "Nightmare Mode")
        };

        static void BuildCompendium(GameObject screen, ScreensManager screensManager)
        {
            var compendium = screen.AddComponent<CompendiumScreen>();
            var group = Ui("Book", screen.transform);
            var header = Text(group.transform, "Category", "", false);

            var bookmarksGo = Ui("Bookmarks", group.transform);
            // A single controller is built once and shared by every bookmark's Animator, with the
            // states Normal, Selected and Highlighted.
            var bookmarkStates = Controller("Bookmark", ("Normal", 0f, false), ("Selected", 0f, false), ("Highlighted", 0f, false));
            var bookmarks = new List<Animator>();
            for (int i = 0; i < Bookmarks.Length; i++)
            {
                // Spaces are removed from the label to make the object name, so "Nightmare Mode"
                // becomes "NightmareMode". The label keeps its spaces.
                Button bookmark = Button(bookmarksGo.transform, Bookmarks[i].label.Replace(" ", ""), Bookmarks[i].label);
                var column = bookmark.gameObject.AddComponent<CompendiumBookmarkColumn>();
                column.btn = bookmark;
                // Each bookmark stores its category and its index i in Bookmarks. The Animators
                // are added to bookmarks in the same loop, so bookmarkObj[i] belongs to the
                // bookmark with index i.
                column.Set("compendiumCategories", Bookmarks[i].category).Set("index", i);
                // Clicking a bookmark calls SetCatCompendium on its own CompendiumBookmarkColumn.
                bookmark.onClick.AddPersistentCall(column, nameof(CompendiumBookmarkColumn.SetCatCompendium));
                bookmarks.Add(Animator(bookmark.gameObject, bookmarkStates));
            }

            var grid = Ui("Entries", group.transform, typeof(ScrollRect));
            var content = Ui("Content", grid.transform);
            // The grid's ScrollRect scrolls the Content child, and CompendiumScreen receives that
            // child as categoryContent.
            grid.GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();

            var description = Ui("Description", group.transform);
            var box = description.AddComponent<CompendiumDescription>();
            box.itemIcon = Ui("Icon", description.transform, typeof(Image)).GetComponent<Image>();
            box.itemName = Text(description.transform, "Name", "", false);
            box.itemDesc = Text(description.transform, "Text", "", false);
            box.lockGameObject = Ui("Lock", description.transform);
            // The lock group's text reads "Undiscovered". CompendiumDescription gets the group
            // itself as lockGameObject.
            Text(box.lockGameObject.transform, "Text", "Undiscovered");
            box.itemLevel = Text(description.transform, "Level", "", false);
            box.costTotal = Text(description.transform, "Cost", "", false);
            box.topsecretFile = Text(description.transform, "TopSecretFile", "", false);

            // The costume button calls SetCostume. CompendiumScreen gets the button's GameObject,
            // not the Button, as costumeButton.
            Button costume = Button(group.transform, "Costume", "Change costume");
            costume.onClick.AddPersistentCall(compendium, nameof(CompendiumScreen.SetCostume));
            // Back is a child of the screen, not of the Book group, so it stays outside
            // compendiumGroup.
            Button back = Button(screen.transform, "Back", "Back", false);
            back.onClick.AddPersistentCall(compendium, nameof(CompendiumScreen.OnBackButtonPressed));

            compendium.categoryContent = content.transform;
            compendium.rowItemPrefab = CompendiumEntry();
            compendium.scrollRect = grid.GetComponent<ScrollRect>();
            compendium.headerText = header;
            compendium.compendiumGroup = group;
            compendium.compendiumDescription = box;
            // statReveal is the panel list from CompendiumStats, nine panels in a fixed order.
            compendium.statReveal = CompendiumStats(description.transform);
            // The fade controller has a Hidden state and a 0.3 s Shown state. Shown is entered by
            // the Play trigger.
            compendium.Set("screenManager", screensManager)
                .Set("bookmarkObj", bookmarks)
                .Set("fadeInAnimator", Animator(screen, Controller("Compendium", State("Hidden"), State("Shown", 0.3f, enteredBy: new[] { "Play" }))))
                .Set("costumeButton", costume.gameObject);
        }

        /// <summary>An entry of the compendium's grid: its icon, the padlock of an undiscovered entry, the border of what is equipped.</summary>
        static GameObject CompendiumEntry()
        {
            // The entry has a controller with Normal and Equipped states, and Equipped is entered
            // by the "EquippedButton" trigger.
            var go = StandIn.Prefabs.Create("Entry", typeof(RectTransform), typeof(Image), typeof(Button), typeof(Animator));
            var button = go.GetComponent<Button>();
            button.targetGraphic = go.GetComponent<Image>();
            Animator(go, Controller("Entry", State("Normal"), State("Equipped", 0f, enteredBy: new[] { "EquippedButton" })));
            var entry = go.AddComponent<CompendiumItemSlotRow>();
            entry.btn = button;
            entry.itemImage = StandIn.Prefabs.Child(go, "Icon", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            entry.border = StandIn.Prefabs.Child(go, "Border", typeof(RectTransform), typeof(Image));
            // The border and the locked overlay start hidden. The locked overlay's translated text
            // is "???".
            entry.border.SetActive(false);
            entry.lockEnable = StandIn.Prefabs.Child(go, "Locked", typeof(RectTransform));
            LocalizedChildText(entry.lockEnable, "Text", "???");
            entry.lockEnable.SetActive(false);
            return go;
        }

        /// <summary>The stats the Top Secret File reveals, in CompendiumScreen's order: weapon, power-up, enemy and boss, character,
        /// talent, evolution, familiar, nightmare setting, victim.</summary>
        static List<GameObject> CompendiumStats(Transform parent)
        {
            // Panel adds each panel to stats in the order it is called. The list runs weapon 0,
            // power-up 1, enemy and boss 2, character 3, talent 4, evolution 5, familiar 6,
            // nightmare 7, victim 8. Every panel starts inactive.
            var stats = new List<GameObject>();
            GameObject Panel(string name)
            {
                var go = Ui(name, parent);
                go.SetActive(false);
                stats.Add(go);
                return go;
            }
            // Stat puts a row under the given panel with a fixed label, and returns the row's
            // empty Value text for the stats component to fill.
            TMP_Text Stat(GameObject panel, string label)
            {
                var row = Ui(label, panel.transform);
                Text(row.transform, "Label", label);
                return Text(row.transform, "Value", "", false);
            }

            // The weapon panel has nine stat rows, in this order.
            var weapon = Panel("WeaponStats").AddComponent<CompendiumWeaponStats>();
            weapon.damageValue = Stat(weapon.gameObject, "Damage");
            weapon.criticalValue = Stat(weapon.gameObject, "Critical Rate");
            weapon.cooldownValue = Stat(weapon.gameObject, "Cooldown");
            weapon.rangeValue = Stat(weapon.gameObject, "Range");
            weapon.radiusValue = Stat(weapon.gameObject, "Radius");
            weapon.projectileSpeedValue = Stat(weapon.gameObject, "Projectile Speed");
            weapon.projectileCountValue = Stat(weapon.gameObject, "Projectiles");
            weapon.pierceValue = Stat(weapon.gameObject, "Pierce");
            weapon.knockbackValue = Stat(weapon.gameObject, "Knockback");

            var powerUp = Panel("PowerUpStats").AddComponent<CompendiumPowerupStats>();
            powerUp.compendiumDescription = Text(powerUp.transform, "Text", "", false);

            var enemyPanel = Panel("EnemyStats");
            var enemy = enemyPanel.AddComponent<CompendiumEnemyStats>();
            enemy.hpValue = Stat(enemyPanel, "HP");
            enemy.damageValue = Stat(enemyPanel, "Damage");
            // The boss stats go on the enemy's panel, so one panel holds both components. Location
            // and times defeated each get their own group, which CompendiumBossStats receives.
            var boss = enemyPanel.AddComponent<CompendiumBossStats>();
            boss.locationGroup = Ui("Location", enemyPanel.transform);
            Text(boss.locationGroup.transform, "Label", "Location");
            boss.bossLocation = Text(boss.locationGroup.transform, "Value", "", false);
            boss.deafeatedGroup = Ui("Defeated", enemyPanel.transform);
            Text(boss.deafeatedGroup.transform, "Label", "Times defeated");
            boss.timesDefeated = Text(boss.deafeatedGroup.transform, "Value", "", false);

            var characterPanel = Panel("CharacterStats");
            // The character panel has two components: one for the special attack text and one for
            // the victims saved and killed.
            characterPanel.AddComponent<CompendiumSpecialAttackStats>().compendiumDescription = Text(characterPanel.transform, "SpecialAttack", "", false);
            var characterVictims = characterPanel.AddComponent<CompendiumTotalVictimStats>();
            characterVictims.saveValue = Stat(characterPanel, "Victims saved");
            characterVictims.sacrificeValue = Stat(characterPanel, "Victims killed");

            var talent = Panel("TalentStats").AddComponent<CompendiumTalentStats>();
            talent.compendiumDescription = Text(talent.transform, "Text", "", false);

            var evolve = Panel("EvolutionStats").AddComponent<CompendiumEvolveStats>();
            evolve.weaponIcon = Ui("WeaponIcon", evolve.transform, typeof(Image)).GetComponent<Image>();
            evolve.weaponName = Text(evolve.transform, "Weapon", "", false);
            evolve.talentIcon = Ui("TalentIcon", evolve.transform, typeof(Image)).GetComponent<Image>();
            evolve.talentName = Text(evolve.transform, "Talent", "", false);

            var familiarPanel = Panel("FamiliarStats");
            var familiar = familiarPanel.AddComponent<CompendiumFamiliarStats>();
            familiar.powerValue = Stat(familiarPanel, "Power");
            familiar.criticalValue = Stat(familiarPanel, "Critical Rate");
            familiar.cooldownValue = Stat(familiarPanel, "Cooldown");
            familiar.rangeValue = Stat(familiarPanel, "Range");
            familiar.radiusValue = Stat(familiarPanel, "Radius");
            familiar.armorValue = Stat(familiarPanel, "Armor");
            familiar.hpValue = Stat(familiarPanel, "HP");
            familiar.passiveText = Text(familiarPanel.transform, "Passive", "", false);

            var nightmarePanel = Panel("NightmareStats");
            // The nightmare panel's only row is "Times played", handed over as _timesPlayedText.
            nightmarePanel.AddComponent<CompendiumNightmareModeStats>().Set("_timesPlayedText", Stat(nightmarePanel, "Times played"));

            var victimPanel = Panel("VictimStats");
            // The victim panel has two rows, times saved and times killed, filled through
            // CompendiumVictimStats.
            var victim = victimPanel.AddComponent<CompendiumVictimStats>();
            victim.saveValue = Stat(victimPanel, "Times saved");
            victim.sacrificeValue = Stat(victimPanel, "Times killed");
            return stats;
        }

        // ---------------- tutorial archive ----------------

        static void BuildTutorialArchive(GameObject screen, ScreensManager screensManager)
        {
            Text(screen.transform, "Title", "Tutorial");
            // TutorialScreen sits on the screen. The page list and the page itself are separate
            // children.
            var tutorials = screen.AddComponent<TutorialScreen>();
            var list = Ui("Pages", screen.transform, typeof(ScrollRect));
            var content = Ui("Content", list.transform);
            list.GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();

            var page = Ui("Page", screen.transform);
            tutorials.tutorialNameText = Text(page.transform, "Name", "", false);
            tutorials.tutorialDescriptionText = Text(page.transform, "Text", "", false);
            tutorials.tutorialIcon = Ui("Icon", page.transform, typeof(Image)).GetComponent<Image>();
            // The icon, the movement keys and the special attack keys all start hidden.
            tutorials.tutorialIcon.gameObject.SetActive(false);
            tutorials.movementKeybindings = Ui("MovementKeys", page.transform);
            Text(tutorials.movementKeybindings.transform, "Text", "Move");
            tutorials.movementKeybindings.SetActive(false);
            tutorials.specialAttackKeybindings = Ui("SpecialAttackKeys", page.transform);
            Text(tutorials.specialAttackKeybindings.transform, "Text", "Special Attack");
            tutorials.specialAttackKeybindings.SetActive(false);
            Button back = Button(screen.transform, "Back", "Back", false);
            // The archive's Back calls ToTitle on the TutorialScreen.
            back.onClick.AddPersistentCall(tutorials, nameof(TutorialScreen.ToTitle));

            tutorials.screenManager = screensManager;
            tutorials.tutorialItemObj = TutorialPage();
            tutorials.tutorialItemContent = content.transform;
            // The list starts empty. tutorialItemObj is the page prefab from TutorialPage.
            tutorials.tutorialItemList = new List<TutorialScreenItem>();
            // The VideoPlayer is made with Go, not Ui, as a child of the page.
            tutorials.Set("videoplayer", Go("Video", page.transform, typeof(VideoPlayer)).GetComponent<VideoPlayer>())
                .Set("fadeInAnimator", Animator(screen, Controller("Tutorial", State("Hidden"), State("Shown", 0.3f, enteredBy: new[] { "Play" }))));
        }

        /// <summary>A page of the tutorial archive: a button with its name; selecting it shows the page.</summary>
        static GameObject TutorialPage()
        {
            var go = StandIn.Prefabs.Create("TutorialPage", typeof(RectTransform), typeof(Image), typeof(Button));
            go.GetComponent<Button>().targetGraphic = go.GetComponent<Image>();
            // The page's name text goes into the TutorialScreenItem field named
            // achievementNameText. PlayButtonSFX is added to the same object.
            go.AddComponent<TutorialScreenItem>().achievementNameText =
                StandIn.Prefabs.Child(go, "Name", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            go.AddComponent<PlayButtonSFX>();
            return go;
        }
    }
}
