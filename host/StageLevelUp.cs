// The level-up screen of the stage's HUD, as the scene holds it: LevelUpManager and what its fields point at: three cards
// (LevelUpItem: category, icon, name, description, "New!", crown cost, the stat lines of the upgrade, the illegal-banish
// popup) and the three evolve cards that take their place, the reroll and banish prompts, the banish confirmation, the
// icons of what was banished, the weapon and talent slots an evolve pulses, and the animators whose clips the code plays.
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.SceneKit;
using static Host.StageHud;

namespace Host
{
    public static class StageLevelUp
    {
        /// <summary>The cards' names, which `click` takes.</summary>
        const string Card = "Card", EvolveCard = "EvolveCard";

        public static GameObject Build(Transform canvas)
        {
            var levelUp = Ui("LevelUp", canvas, typeof(Animator));
            Text(levelUp.transform, "Title", "Level Up!");
            var manager = levelUp.AddComponent<LevelUpManager>();
            var animator = UnscaledAnimator(levelUp, Controller("Level Up Screen",
                State("LevelUpScreenIntro", 0.3f), State("BanishScreen", 0.2f), State("BanishOut", 0.2f)));

            var cards = Ui("Cards", levelUp.transform, typeof(HorizontalLayoutGroup)).transform;
            var items = Enumerable.Range(1, 3).Select(i => Item(cards, Card + i, i - 1, manager)).ToList();
            var evolveItems = Enumerable.Range(1, 3).Select(i => Item(cards, EvolveCard + i, i - 1, manager)).ToList();
            foreach (var evolve in evolveItems) evolve.gameObject.SetActive(false);

            var reroll = Ui("Reroll", levelUp.transform, typeof(HorizontalLayoutGroup), typeof(ContentSizeFitter));
            var rerollButton = reroll.AddComponent<RerollButton>();
            rerollButton.rerollsAvailableText = Text(reroll.transform, "Text", "", false);
            rerollButton.layoutToUpdate = reroll.GetComponent<HorizontalLayoutGroup>();
            Text(reroll.transform, "Key", "[R]", false);

            var banish = Ui("Banish", levelUp.transform, typeof(CanvasGroup), typeof(HorizontalLayoutGroup), typeof(ContentSizeFitter));
            var banishButton = banish.AddComponent<BanishButton>();
            banishButton.layoutToUpdate = banish.GetComponent<HorizontalLayoutGroup>();
            banishButton.Set("_levelUpManager", manager)
                .Set("_canvasGroup", banish.GetComponent<CanvasGroup>())
                .Set("_banishText", Text(banish.transform, "Text", "", false));
            Text(banish.transform, "Key", "[B]", false);

            var banishedWeapons = Ui("Banished Weapons", levelUp.transform, typeof(HorizontalLayoutGroup));
            var banishedTalents = Ui("Banished Talents", levelUp.transform, typeof(HorizontalLayoutGroup));
            var banishedIcon = StandIn.Prefabs.Create("Banished Icon", typeof(RectTransform), typeof(Image));

            manager.Set("_levelUpItemsList", items)
                .Set("CacheLevelUpItemsList", items.Select(i => i.gameObject).ToList())
                .Set("_evolveLevelUpItemList", evolveItems)
                .Set("_banishedItemIconPrefab", banishedIcon.GetComponent<Image>())
                .Set("_banishConfirmationPrompt", BanishPrompt(levelUp.transform, manager))
                .Set("_animator", animator)
                .Set("_banishedWeaponsParentTransform", banishedWeapons.transform)
                .Set("_banishedTalentsParentTransform", banishedTalents.transform)
                .Set("_levelUpEvolveUI", EvolveUI(levelUp.transform));
            levelUp.SetActive(false);
            return levelUp;
        }

        /// <summary>An animator that plays while the game is paused for the level-up (time scale 0).</summary>
        static Animator UnscaledAnimator(GameObject go, RuntimeAnimatorController controller)
        {
            var animator = Animator(go, controller);
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            return animator;
        }

        /// <summary>A card at its place in the row: a button that the pointer selects by entering it (the mouse's left button is
        /// Submit, which confirms the selected card; a click confirms it too), its animator (normal, selected, banished, invalid:
        /// the banished and invalid clips tell the card when they end), the category, icon, name, description and "New!" texts,
        /// the crown cost, the scrolled list of stat lines, and the popup that says why a banish was refused.</summary>
        static LevelUpItem Item(Transform parent, string name, int index, LevelUpManager manager)
        {
            var go = Ui(name, parent, typeof(Image), typeof(Button), typeof(Animator), typeof(EventTrigger));
            var button = go.GetComponent<Button>();
            button.targetGraphic = go.GetComponent<Image>();
            button.transition = Selectable.Transition.ColorTint;
            button.onClick.AddPersistentCall(manager, nameof(LevelUpManager.ClickButton));
            var hover = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
            hover.callback.AddPersistentCall(manager, nameof(LevelUpManager.SetInputDirection), index);
            go.GetComponent<EventTrigger>().triggers.Add(hover);
            go.AddComponent<PlayButtonSFX>();
            var animator = UnscaledAnimator(go, Controller("Level Up Item",
                State("Normal", 0f, true, enteredBy: new[] { "Normal" }),
                State("Selected", 0f, true, enteredBy: new[] { "Selected" }),
                State("Banished", 0.5f, next: "Normal", enteredBy: new[] { "Banished" }, events: (nameof(LevelUpItem.OnBanishedAnimationFinished), 0.5f)),
                State("Invalid", 0.5f, next: "Selected", enteredBy: new[] { "Invalid" }, events: (nameof(LevelUpItem.OnIllegalBanishAnimationFinished), 0.5f))));

            var category = Text(go.transform, "Category", "", false);
            var icon = Ui("Icon", go.transform, typeof(Image)).GetComponent<Image>();
            var itemName = Text(go.transform, "Name", "", false);
            var description = Text(go.transform, "Description", "", false);
            var newText = Text(go.transform, "New", "New!");

            var crowns = Ui("Crowns", go.transform);
            Text(crowns.transform, "Label", "Crowns");
            var crownIndicator = crowns.AddComponent<LevelUpItemCrownIndicator>()
                .Set("_crownsCostText", Text(crowns.transform, "Cost", "", false))
                .Set("_crownsOwnedText", Text(crowns.transform, "Owned", "", false));
            crowns.SetActive(false);

            var scroll = Ui("Stats", go.transform, typeof(ScrollRect));
            var content = Ui("Content", scroll.transform, typeof(VerticalLayoutGroup));
            scroll.GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();

            var popup = Ui("Illegal Banish", go.transform, typeof(Animator));
            var popupText = Text(popup.transform, "Message", "", false);
            popupText.gameObject.SetActive(false);
            var popupAnimator = UnscaledAnimator(popup, Controller("Illegal Banish Popup",
                Toggles(State("Hidden"), ("Message", false)),
                Toggles(State("PopIn", 1.5f, next: "Hidden"), ("Message", true))));

            var item = go.AddComponent<LevelUpItem>()
                .Set("LevelUpItemStatUpgradeTextPrefab", StatUpgradeText())
                .Set("_animator", animator)
                .Set("_illegalBanishPopup", popup.AddComponent<LevelUpItemIllegalBanishPopup>().Set("_animator", popupAnimator).Set("_text", popupText))
                .Set("Icon", icon)
                .Set("ItemName", itemName)
                .Set("ItemDescription", description)
                .Set("NewText", newText)
                .Set("BlueNewText", Font("Blue New Text"))
                .Set("RedNewText", Font("Red New Text"))
                .Set("WhiteNewText", Font("White New Text"))
                .Set("CrownsIndicator", crownIndicator)
                .Set("StatUpgradesParentTransform", content.GetComponent<RectTransform>())
                .Set("ScrollRect", scroll.GetComponent<ScrollRect>());
            item.LevelUpCategoryText = category;
            return item;
        }

        static TMP_FontAsset Font(string name)
        {
            var font = ScriptableObject.CreateInstance<TMP_FontAsset>();
            font.name = name;
            return font;
        }

        /// <summary>A stat line of a card: what the upgrade adds and the value it reaches, or (for a talent without modifiers) the
        /// one text.</summary>
        static LevelUpItemStatUpgradeText StatUpgradeText()
        {
            var go = StandIn.Prefabs.Create("Stat Upgrade", typeof(RectTransform));
            var withModifiers = Node(go, "Has Modifiers", typeof(HorizontalLayoutGroup));
            var withoutModifiers = Node(go, "Has No Modifiers");
            return go.AddComponent<LevelUpItemStatUpgradeText>()
                .Set("_hasModifiersStatGroup", withModifiers)
                .Set("_growthEffectText", NodeText(withModifiers, "Growth", "", false))
                .Set("_newValueText", NodeText(withModifiers, "New Value", "", false))
                .Set("_hasNoModifiersStatGroup", withoutModifiers)
                .Set("_hasNoModifiersGrowthEffectText", NodeText(withoutModifiers, "Growth", "", false));
        }

        /// <summary>The banish confirmation: its question and the buttons that confirm (as Submit does) or cancel (as Cancel
        /// does); its outro clip hides it when it ends.</summary>
        static BanishConfirmationPrompt BanishPrompt(Transform parent, LevelUpManager manager)
        {
            var go = Ui("Banish Prompt", parent, typeof(Animator));
            Text(go.transform, "Question", "Banish this item for the rest of the run?");
            NodeButton(go, "Confirm", "Banish").onClick.AddPersistentCall(manager, nameof(LevelUpManager.OnBanishRequestConfirmed));
            NodeButton(go, "Cancel", "Cancel").onClick.AddPersistentCall(manager, nameof(LevelUpManager.OnBanishRequestCanceled));
            var prompt = go.AddComponent<BanishConfirmationPrompt>();
            prompt.Set("_animator", UnscaledAnimator(go, Controller("Banish Prompt",
                State("Idle"), State("IntroPrompt", 0.2f),
                State("OutroPrompt", 0.2f, next: "Idle", events: (nameof(BanishConfirmationPrompt.OnHideAnimationFinished), 0.2f)))));
            go.SetActive(false);
            return prompt;
        }

        /// <summary>The slots of the equipped weapons and talents, whose pulse shows which of them an offered evolve takes.</summary>
        static LevelUpEvolveUI EvolveUI(Transform parent)
        {
            var go = Ui("Evolve", parent);
            var evolve = go.AddComponent<LevelUpEvolveUI>();
            evolve.weaponUI = Ui("Weapon Slots", go.transform).AddComponent<LevelUpWeaponUI>().Set("_evolvePulses", Pulses(evolve.transform.Find("Weapon Slots"), 12));
            evolve.talentUI = Ui("Talent Slots", go.transform).AddComponent<LevelUpTalentUI>().Set("_evolvePulses", Pulses(evolve.transform.Find("Talent Slots"), 6));
            return evolve;
        }

        static List<GameObject> Pulses(Transform parent, int count) => Enumerable.Range(1, count).Select(i =>
        {
            var slot = Ui("Slot " + i, parent);
            var pulse = Ui("Pulse", slot.transform);
            Text(pulse.transform, "Text", "Evolve!");
            pulse.SetActive(false);
            return pulse;
        }).ToList();
    }
}
