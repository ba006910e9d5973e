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
        /// manager, with the canvas its popups go on.</summary>
        public static GameObject PersistentServices()
        {
            var go = StandIn.Prefabs.Create("PersistentServices", typeof(AchievementsManager));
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
    }
}
