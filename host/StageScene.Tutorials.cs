// The stage's tutorial canvas, as a stage's .unity file holds it: TutorialCanvas with its popup list (the objective and tutorial
// popups that fade in and out), the special attack panel, the victim panels (step one on the first cleared room of the victim
// area, step two when the victim is taken: the run waits for Submit), and the movement keys shown over the player at the start
// of a run. Each shows until the player has seen it once (the save remembers it): none is set to show every run.
using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class StageScene
    {
        static partial void BuildTutorials(GameplayUIManager hud, Transform managers)
        {
            Canvas canvas = Canvas("TutorialCanvas", 50);
            var popups = Ui("Popups", canvas.transform);
            var popupManager = popups.AddComponent<TutorialPopupDisplayManager>()
                .Set("_objectiveTutorialPopupDisplayPrefab", TutorialPopup())
                .Set("_popupListTransform", popups.transform);

            var specialAttack = Ui("SpecialAttackTutorial", canvas.transform);
            var specialPanel = Panel(specialAttack.transform, "Panel", "Your special attack is ready! Press the special attack button to unleash it.");
            var show = State("Show", 5f, next: "Hidden");
            show.clip.SetCurve(specialPanel.name, typeof(GameObject), "m_IsActive", On());
            Animator(specialAttack, Controller("SpecialAttackTutorial", State("Hidden"), show));

            var victim = Ui("VictimTutorial", canvas.transform);
            var stepOne = Panel(victim.transform, "StepOne", "There is a victim here somewhere! Search the area until you find them. But what will you do with them when you do?");
            var stepTwo = Panel(victim.transform, "StepTwo", "Take the victim to the Save exit to spare them, or to the Kill exit to feed on them.");
            Text(stepTwo.transform, "Confirm", "Press Confirm to continue");
            var one = State("StepOne", 0f, enteredBy: new[] { "ShowStepOne" });
            one.clip.SetCurve(stepOne.name, typeof(GameObject), "m_IsActive", On());
            var two = State("StepTwo", 0f, enteredBy: new[] { "ShowStepTwo" });
            two.clip.SetCurve(stepTwo.name, typeof(GameObject), "m_IsActive", On());
            Animator(victim, Controller("VictimTutorial", State("Hidden", 0f, enteredBy: new[] { "Hide" }), one, two));

            var tutorials = canvas.gameObject.AddComponent<TutorialCanvas>();
            tutorials.specialAttackTutorial = specialAttack.GetComponent<Animator>();
            tutorials.victimTutorial = victim.GetComponent<Animator>();
            tutorials.layoutGroupsToRefresh = new LayoutGroup[0];
            tutorials.Set("_tutorialPopupDisplayManager", popupManager)
                .Set("_tutorialMovementControlsDisplayPrefab", MovementControls())
                .Set("_alwaysShowMovementControlsTutorial", false)
                .Set("_alwaysShowFirstRunObjectiveTutorial", false)
                .Set("_alwaysShowSpecialAttackFillToShowGainValueTutorial", false)
                .Set("_alwaysShowSpecialAttackFillToShowReduceValueTutorial", false)
                .Set("_alwaysShowApproachVictimPrompt", false);
        }

        /// <summary>A curve that keeps an object on for the whole clip.</summary>
        static AnimationCurve On() => new AnimationCurve(new Keyframe(0f, 1f));

        /// <summary>A panel with its text, off until its clip turns it on.</summary>
        static GameObject Panel(Transform parent, string name, string english)
        {
            var panel = Ui(name, parent, typeof(Image));
            Text(panel.transform, "Text", english);
            panel.SetActive(false);
            return panel;
        }

        /// <summary>A popup of the list: its title and text; it fades in, stays its lifetime, fades out and goes.</summary>
        static ObjectiveTutorialPopupDisplay TutorialPopup()
        {
            var go = StandIn.Prefabs.Create("TutorialPopup", typeof(RectTransform), typeof(Image));
            var animator = Animator(go, Controller("TutorialPopup", State("FadeIn", 0.5f), State("FadeOut", 1f)));
            TextMeshProUGUI ChildText(string name) =>
                StandIn.Prefabs.Child(go, name, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            return go.AddComponent<ObjectiveTutorialPopupDisplay>()
                .Set("_animator", animator)
                .Set("_titleText", ChildText("Title"))
                .Set("_descriptionText", ChildText("Description"));
        }

        /// <summary>The movement keys (or the stick) shown over the player until the player moves; they fade out then go.</summary>
        static TutorialMovementControlsDisplay MovementControls()
        {
            var go = StandIn.Prefabs.Create("MovementControls");
            go.transform.localPosition = new Vector3(0f, 1.5f, 0f);
            TextMeshPro Keys(string name, string english)
            {
                var child = StandIn.Prefabs.Child(go, name, typeof(TextMeshPro));
                var text = child.GetComponent<TextMeshPro>();
                text.text = english;
                child.AddComponent<LocalizedText>().Set("_text", text);
                return text;
            }
            var keyboard = Keys("Keyboard", "Move: W A S D");
            var controller = Keys("Controller", "Move: left stick");
            var fade = go.AddComponent<FadeInOutController>().Set("_texts", new TMP_Text[] { keyboard, controller });
            return go.AddComponent<TutorialMovementControlsDisplay>()
                .Set("_fadeInOutController", fade)
                .Set("_keyboardControlsGameObject", keyboard.gameObject)
                .Set("_controllerControlsGameObject", controller.gameObject);
        }
    }
}
