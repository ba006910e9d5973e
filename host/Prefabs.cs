// The prefabs the scenes point at, as the project's .prefab files would hold them: built from the game's own components,
// with their serialized fields set; the game's code instantiates them.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static class Prefabs
    {
        /// <summary>The services that live for the whole game, which the game's bootstrap loads from Resources: the achievements
        /// manager, with the canvas its popups go on, and the progression manager (its Start readies the data once, at the
        /// start; in a stage it would run after LevelManager's and take the starting weapons back to level 0).</summary>
        public static GameObject PersistentServices()
        {
            var go = StandIn.Prefabs.Create("PersistentServices", typeof(AchievementsManager), typeof(ProgressionManager));
            go.GetComponent<ProgressionManager>()
                .Set("_coffinData", SceneKit.Asset<CalveDex.Managers.CoffinData>("Coffin"))
                .Set("_compendiumData", SceneKit.Asset<CompendiumData>("Compendium"))
                .Set("_topSecretFileData", SceneKit.Asset<TopSecretFileData>("Top Secret File"));
            var canvas = StandIn.Prefabs.Child(go, "PopupCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.GetComponent<Canvas>().sortingOrder = 100;
            var content = StandIn.Prefabs.Child(canvas, "AchievementPopups", typeof(RectTransform));
            go.GetComponent<AchievementsManager>()
                .Set("_achievementTriggerItemPrefab", AchievementPopup())
                .Set("achievementTriggerContent", content.transform);
            return go;
        }

        /// <summary>The achievement popup: its name and description texts; it goes by itself after a few seconds.</summary>
        public static AchievementTriggerItem AchievementPopup()
        {
            var go = StandIn.Prefabs.Create("AchievementPopup", typeof(RectTransform), typeof(Image));
            var item = go.AddComponent<AchievementTriggerItem>();
            item.achievementNameText = StandIn.Prefabs.Child(go, "Name", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            item.achievementDescriptionText = StandIn.Prefabs.Child(go, "Description", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            go.AddComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.OnStart).Set("_delay", 3f);
            return item;
        }

        /// <summary>A button of the language list: the button, its label (LanguagePanel names the language), the hover event.</summary>
        public static GameObject LanguageButton()
        {
            var go = StandIn.Prefabs.Create("LanguageButton", typeof(RectTransform), typeof(Image), typeof(Button));
            var button = go.GetComponent<Button>();
            button.targetGraphic = go.GetComponent<Image>();
            go.AddComponent<PlayButtonSFX>();
            var language = go.AddComponent<LanguageSelectionButton>();
            language.btn = button;
            language.txt = StandIn.Prefabs.Child(go, "Label", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            return go;
        }

        /// <summary>A character of the character select: its button, animated portrait and name.</summary>
        public static GameObject CharacterItem()
        {
            var go = StandIn.Prefabs.Create("Character", typeof(RectTransform), typeof(Image), typeof(Button), typeof(Animator));
            var item = go.AddComponent<CharacterPanelItem>();
            item.btn = go.GetComponent<Button>();
            item.btn.targetGraphic = go.GetComponent<Image>();
            item.animator = go.GetComponent<Animator>();
            item.name = StandIn.Prefabs.Child(go, "Name", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            return go;
        }

        /// <summary>A line of an unlock prompt: a name (localized) and the mark shown once it is done.</summary>
        public static T Checkbox<T>(string nameField) where T : MonoBehaviour
        {
            var go = StandIn.Prefabs.Create(typeof(T).Name, typeof(RectTransform));
            var text = StandIn.Prefabs.Child(go, "Name", typeof(RectTransform), typeof(TextMeshProUGUI));
            var localized = text.AddComponent<LocalizedText>().Set("_text", text.GetComponent<TextMeshProUGUI>());
            var done = StandIn.Prefabs.Child(go, "Done", typeof(RectTransform), typeof(TextMeshProUGUI));
            done.GetComponent<TextMeshProUGUI>().text = "[x]";
            return go.AddComponent<T>().Set(nameField, localized).Set("_isFinishedDisplay", done);
        }

        /// <summary>A nightmare-mode setting that is on or off: a toggle that tells its display when it changes.</summary>
        public static NightmareModeSettingsItemToggleDisplay NightmareToggleItem()
        {
            var go = StandIn.Prefabs.Create("Setting", typeof(RectTransform), typeof(Image), typeof(Toggle));
            var toggle = go.GetComponent<Toggle>();
            toggle.targetGraphic = go.GetComponent<Image>();
            toggle.navigation = new Navigation { mode = Navigation.Mode.Explicit };
            var display = go.AddComponent<NightmareModeSettingsItemToggleDisplay>()
                .Set("_toggle", toggle)
                .Set("_itemNameText", StandIn.Prefabs.Child(go, "Name", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("_interactableSelectable", toggle);
            toggle.onValueChanged.AddPersistentCall(display, nameof(NightmareModeSettingsItemToggleDisplay.OnToggleValueChanged));
            return display;
        }

        /// <summary>A nightmare-mode setting with ranks: left and right change the rank while it is selected.</summary>
        public static NightmareModeSettingsItemRankDisplay NightmareRankItem()
        {
            var go = StandIn.Prefabs.Create("RankedSetting", typeof(RectTransform), typeof(Image), typeof(Button));
            var button = go.GetComponent<Button>();
            button.targetGraphic = go.GetComponent<Image>();
            button.navigation = new Navigation { mode = Navigation.Mode.Explicit };
            var display = go.AddComponent<NightmareModeSettingsItemRankDisplay>()
                .Set("_itemNameText", StandIn.Prefabs.Child(go, "Name", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("_rankText", StandIn.Prefabs.Child(go, "Rank", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("_selectable", button)
                .Set("_interactableSelectable", button);
            var lower = StandIn.Prefabs.Child(go, "RankDown", typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            var higher = StandIn.Prefabs.Child(go, "RankUp", typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            lower.navigation = higher.navigation = new Navigation { mode = Navigation.Mode.None };
            lower.onClick.AddPersistentCall(display, nameof(NightmareModeSettingsItemRankDisplay.MoveLeft));
            higher.onClick.AddPersistentCall(display, nameof(NightmareModeSettingsItemRankDisplay.MoveRight));
            return display;
        }

        /// <summary>A partner of the partner screen: a toggle that equips it, its name, and the note shown for the character in play.</summary>
        public static PartnerSystemItemDisplay PartnerItem()
        {
            var go = StandIn.Prefabs.Create("Partner", typeof(RectTransform), typeof(Image), typeof(Toggle));
            var toggle = go.GetComponent<Toggle>();
            toggle.targetGraphic = go.GetComponent<Image>();
            toggle.navigation = new Navigation { mode = Navigation.Mode.Explicit };
            var check = StandIn.Prefabs.Child(go, "Check", typeof(RectTransform), typeof(Image));
            var info = StandIn.Prefabs.Child(go, "Info", typeof(RectTransform));
            var infoText = StandIn.Prefabs.Child(info, "Text", typeof(RectTransform), typeof(TextMeshProUGUI));
            infoText.GetComponent<TextMeshProUGUI>().text = "Playing";
            infoText.AddComponent<LocalizedText>().Set("_text", infoText.GetComponent<TextMeshProUGUI>());
            var display = go.AddComponent<PartnerSystemItemDisplay>()
                .Set("<ToggleImage>k__BackingField", check.GetComponent<Image>())
                .Set("<ItemInfoText>k__BackingField", infoText.GetComponent<TextMeshProUGUI>())
                .Set("_toggle", toggle)
                .Set("_itemNameText", StandIn.Prefabs.Child(go, "Name", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            toggle.onValueChanged.AddPersistentCall(display, nameof(PartnerSystemItemDisplay.OnToggleValueChanged));
            return display;
        }

        /// <summary>A short-lived text (an EXP gain, a Muxy line): a holder whose first child is the text.</summary>
        public static GameObject FloatingText(string name)
        {
            var go = StandIn.Prefabs.Create(name, typeof(RectTransform));
            StandIn.Prefabs.Child(go, "Text", typeof(RectTransform), typeof(TextMeshProUGUI));
            go.AddComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.OnStart).Set("_delay", 1f);
            return go;
        }

        static Image ChildImage(GameObject parent, string name, bool filled = false)
        {
            var image = StandIn.Prefabs.Child(parent, name, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            if (filled) image.type = Image.Type.Filled;
            return image;
        }

        public static StatusEffectIcon StatusEffectIcon()
        {
            var go = StandIn.Prefabs.Create("Status Effect", typeof(RectTransform));
            return go.AddComponent<StatusEffectIcon>().Set("_icon", ChildImage(go, "Icon")).Set("_radialFill", ChildImage(go, "Time Left", true));
        }

        /// <summary>An equipped weapon or talent: icon, level, cooldown, disabled cover and crown.</summary>
        public static EquipIcon EquipIcon()
        {
            var go = StandIn.Prefabs.Create("Equipped", typeof(RectTransform));
            var icon = go.AddComponent<EquipIcon>()
                .Set("_iconImage", ChildImage(go, "Icon"))
                .Set("_cooldownImage", ChildImage(go, "Cooldown", true))
                .Set("_disabledImage", ChildImage(go, "Disabled"));
            icon._crownImage = ChildImage(go, "Crown");
            icon._crownImage.gameObject.SetActive(false);
            icon.text = StandIn.Prefabs.Child(go, "Level", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            return icon;
        }

        public static NightmareModeSettingsIcon NightmareIcon()
        {
            var go = StandIn.Prefabs.Create("Nightmare Setting", typeof(RectTransform));
            var tiers = new System.Collections.Generic.List<Image>();
            for (int i = 1; i <= 3; i++)
            {
                var tier = ChildImage(go, "Rank " + i);
                tier.gameObject.SetActive(false);
                tiers.Add(tier);
            }
            return go.AddComponent<NightmareModeSettingsIcon>().Set("_iconForegroundImage", ChildImage(go, "Icon")).Set("tierLevel", tiers);
        }

        /// <summary>The pause menu's stats screen.</summary>
        public static GameObject StatsMenu()
        {
            var go = StandIn.Prefabs.Create("Stats", typeof(RectTransform), typeof(Animator));
            var menu = go.AddComponent<StatsMenu>();
            menu.anim = go.GetComponent<Animator>();
            menu.Set("fadeInAnimator", go.GetComponent<Animator>());
            foreach (var field in typeof(StatsMenu).GetFields())
            {
                if (field.FieldType == typeof(TextMeshProUGUI))
                    field.SetValue(menu, StandIn.Prefabs.Child(go, field.Name, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
                else if (field.FieldType == typeof(GameObject) && field.Name.EndsWith("Sprite"))
                {
                    var portrait = StandIn.Prefabs.Child(go, field.Name, typeof(RectTransform), typeof(Image));
                    portrait.SetActive(false);
                    field.SetValue(menu, portrait);
                }
            }
            menu.routeIcon = ChildImage(go, "Route Icon");
            return go;
        }
    }
}
