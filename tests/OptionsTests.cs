/*
 * Reaches the options the way a player does, from the title, and checks that each setting takes
 * effect and that a second start keeps it. A check of what is kept restarts with keepSave: true
 * and goes back into the options, or through OptionsToRun into a run on the first stage. The same
 * route leads to runs that test pooled effects, the boss camera, Muxy viewer actions and the F1
 * debug panel. The helpers read the mixer, the raw settings file, or poll the game in half-second
 * steps. Input is always paired with a release ("move -1 0", "move 0 0"), so each pair counts as
 * one step.
 */
using System;
using System.IO;
using System.Linq;
using CalveDex.Enemies;
using CalveDex.Managers;
using CalveDex.Weapons;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Options (volumes, language, rebinding, colour-blind filter), the effects and the boss camera, Muxy's viewers,
    /// and the debug panel, from the title as the player reaches them.</summary>
    public class OptionsTests
    {
        /// <summary>
        /// keepSave is passed on, so a second call can return to options using the settings the
        /// first call's test changed.
        /// </summary>
        static void ToTitleThenOptions(bool keepSave = false)
        {
            TestGame.Start(keepSave);
            TestGame.ToTitle();
            TestGame.Run("click Options", "wait 0.5");
        }

        /// <summary>From the options back to the title, then into a run on the first stage with Renfield.</summary>
        static void OptionsToRun() => TestGame.Run("press Cancel", "wait 0.5", "press Cancel", "wait 0.5",
            "click NewGame", "wait 3", "press Submit", "press Submit", "wait 1");

        /// <summary>
        /// Checks the condition, then waits half a second while it is false and less than `seconds`
        /// has passed; the last check is returned, so a condition that turns true on the final wait
        /// still counts. With 20 seconds there are at most 40 waits.
        /// </summary>
        static bool WaitFor(Func<bool> condition, float seconds)
        {
            for (float t = 0f; t < seconds && !condition(); t += 0.5f) TestGame.Run("wait 0.5");
            return condition();
        }

        /// <summary>
        /// Loads the main mixer by its address and fails the test if the exposed parameter is
        /// missing, rather than returning a default.
        /// </summary>
        static float MixerDecibels(string parameter)
        {
            var mixer = (AudioMixer)StandIn.Assets.LoadAddress("MainMixer", typeof(AudioMixer));
            Assert.True(mixer.GetFloat(parameter, out float value));
            return value;
        }

        /// <summary>
        /// Raw text of settings.json, so tests can check that a key or a binding path is present or
        /// has been removed.
        /// </summary>
        static string Settings => File.ReadAllText(Path.Combine(TestGame.SaveFolder, "settings.json"));

        [Fact]
        public void TheVolumeGoesToTheMixerInDecibelsAndTheNextStartKeepsItTheTimerAndTheLanguage()
        {
            ToTitleThenOptions();
            // Two left steps on the focused master slider bring it to 0.8.
            TestGame.Run("move -1 0", "move 0 0", "move -1 0", "move 0 0");
            // The mixer receives 20 × log10(0.8) ≈ −1.938 dB.
            Assert.Equal(20f * Mathf.Log10(0.8f), MixerDecibels("MasterVolume"), 3);
            // The speedrun toggle is selected directly, and Return switches it on.
            EventSystem.current.SetSelectedGameObject(GameObject.Find("SpeedrunTimer"));
            TestGame.Run("press Return");
            // Picks the next language in the list; the options label then reads "Langue".
            TestGame.Run("click Language", "wait 0.3", "move 0 -1", "move 0 0", "press Submit", "wait 0.3", "press Cancel", "wait 0.3");
            Assert.Contains("\"Langue\"", TestGame.Run("screen"));

            ToTitleThenOptions(keepSave: true);
            string options = TestGame.Run("screen");
            // After the restart the slider still shows 0.8 and is the focused control.
            Assert.Contains("[slider MasterVolume = 0.8] <selected>", options);
            Assert.Contains("[toggle SpeedrunTimer = on]", options);
            Assert.Contains("\"Langue\"", options);
            // The mixer is set at boot from the saved value, not only when the slider moves.
            Assert.Equal(20f * Mathf.Log10(0.8f), MixerDecibels("MasterVolume"), 3);
        }

        [Fact]
        public void AKeyReboundInOptionsPausesTheRunsOfTheNextStart()
        {
            ToTitleThenOptions();
            // Pause is rebound to K.
            TestGame.Run("click Controls", "wait 0.3", "click RebindPause", "bind <Keyboard>/k", "wait 0.3");

            ToTitleThenOptions(keepSave: true);
            OptionsToRun();
            // After the restart Escape no longer pauses the run; K does, and shows the pause
            // screen's Resume button.
            TestGame.Run("press Escape", "wait 0.5");
            Assert.Equal(GameplayManager.GameplayState.Playing, GameplayManager.Services.GameState);
            Assert.Contains("[button Resume]", TestGame.Run("press K", "wait 0.5", "screen"));
            Assert.Equal(GameplayManager.GameplayState.Paused, GameplayManager.Services.GameState);
        }

        [Fact]
        public void ASavedBindStaysInTheSettingsUntilResetControlsRemovesIt()
        {
            ToTitleThenOptions();
            // The action is fetched before rebinding, so the checks below see the same action
            // change.
            var specialAttack = InputManager.GetInputAction(WhatButton.CHARACTER_SPECIAL_ATTACK);
            TestGame.Run("click Controls", "wait 0.3", "click RebindSpecialAttack", "bind <Keyboard>/k", "wait 0.3");
            Assert.Equal("<Keyboard>/k", specialAttack.bindings[0].effectivePath);
            // The override is saved in settings.json under a key built from the action name,
            // together with the new path.
            Assert.Contains("INPUT_SAVED_KEY_Character_SpecialAttack", Settings);
            Assert.Contains("<Keyboard>/k", Settings);

            // Resetting controls restores the default Space binding and removes the saved override
            // from the file.
            TestGame.Run("click ResetControls", "wait 1");
            Assert.Equal("<Keyboard>/space", specialAttack.bindings[0].effectivePath);
            Assert.DoesNotContain("<Keyboard>/k", Settings);
        }

        [Fact]
        public void TheColourBlindModePickedInOptionsSetsTheFilterAndTheNextRunStartsWithIt()
        {
            ToTitleThenOptions();
            // The filter material is looked up by name.
            var filter = Host.SceneKit.Asset<Material>("ColorBlind");
            EventSystem.current.SetSelectedGameObject(GameObject.Find("ColorblindMode"));
            // Return opens the dropdown, two down steps move to Deuteranopia, and Return confirms
            // it.
            TestGame.Run("press Return", "move 0 -1", "move 0 0", "move 0 -1", "move 0 0", "press Return");
            Assert.Contains("[dropdown ColorblindMode = Deuteranopia]", TestGame.Run("screen"));
            // Only the chosen mode's property is 1; the other two are 0.
            Assert.Equal((0f, 1f, 0f), (filter.GetFloat("_Protanopia"), filter.GetFloat("_Deuteranopia"), filter.GetFloat("_Tritanopia")));

            ToTitleThenOptions(keepSave: true);
            OptionsToRun();
            // After the restart the material is fetched again, and the saved mode is already set
            // at the start of the run.
            filter = Host.SceneKit.Asset<Material>("ColorBlind");
            Assert.Equal(1f, filter.GetFloat("_Deuteranopia"));
        }

        [Fact]
        public void PooledEffectsAndTheBossCameraGoAfterTheirTime()
        {
            ToTitleThenOptions();
            OptionsToRun();
            // A spawned effect is active at the requested position.
            var effect = VisualEffectsManager.Services.SpawnVisualEffect("EnemyDeath", Vector3.one, Quaternion.identity, Vector3.one);
            Assert.True(effect.activeSelf);
            Assert.Equal(Vector3.one, effect.transform.position);
            TestGame.Run("wait 0.7");
            // After 0.7 seconds the effect is inactive, and the next request for the same effect
            // returns that same object, so spent effects are reused.
            Assert.False(effect.activeSelf);
            Assert.Same(effect, VisualEffectsManager.Services.SpawnVisualEffect("EnemyDeath", Vector3.zero, Quaternion.identity, Vector3.one));

            // The player stands in as the boss, so the spawned camera must follow the player's
            // transform.
            UtilityManager.Services.bossTransform = CharacterController.Services.transform;
            UtilityManager.Services.SpawnBossCam();
            var bossCamera = Object.FindObjectOfType<SpawnedBossCam>();
            Assert.Same(CharacterController.Services.transform, bossCamera.vCam.m_Follow);
            // Waiting half a second past killSecs is enough for the camera object to be gone.
            TestGame.Run($"wait {bossCamera.killSecs + 0.5f}");
            Assert.Null(Object.FindObjectOfType<SpawnedBossCam>());
        }

        /// <summary>In the options, the streamer links Muxy with the PIN its extension showed.</summary>
        static void LinkMuxy()
        {
            TestGame.Run("click Muxy", "wait 0.3", "muxy 4321", "move 0 1", "move 0 0", "type 4321", "click MuxyLink", "wait 0.3");
        }

        [Fact]
        public void ViewersOfALinkedStreamDropAMoneyBagAndNameAnEnemy()
        {
            ToTitleThenOptions();
            LinkMuxy();
            Assert.Contains("\"Linked to Muxy!\"", TestGame.Run("screen"));
            OptionsToRun();
            // Once the run starts, the game has published the current character to the viewers'
            // panel.
            Assert.Contains(StandIn.MuxyViewer.GameTexts, t => t.Label == "Character" && t.Value == "Renfield");

            int bags = Object.FindObjectsOfType<MoneyBags>().Length;
            // A viewer's spawnMoney is accepted, adds exactly one money bag to those already
            // present and shows a notice naming the viewer.
            Assert.Contains("alice's spawnMoney accepted", TestGame.Run("viewer spawnMoney alice"));
            Assert.Equal(bags + 1, Object.FindObjectsOfType<MoneyBags>().Length);
            Assert.Contains("\"alice spawned a money bag!\"", TestGame.Run("screen"));

            TestGame.Run("viewer nameEnemy bob");
            // Naming works on an enemy that spawns later, so the test polls for up to 20 seconds
            // for an enemy with a GatewayText child and then reads its label.
            Assert.True(WaitFor(() => EnemyManager.Services.EnemiesAlive.Any(e => e.GetComponentInChildren<GatewayText>() != null), 20f));
            var named = EnemyManager.Services.EnemiesAlive.First(e => e.GetComponentInChildren<GatewayText>() != null);
            Assert.Equal("bob", named.GetComponentInChildren<TMPro.TMP_Text>().text);
        }

        [Fact]
        public void AViewersActionIsRefundedWhenNothingCanSpawn()
        {
            ToTitleThenOptions();
            LinkMuxy();
            OptionsToRun();
            // With no spawn points and a 200 × 200 wall on the Environment layer, the bag has
            // nowhere to go.
            LevelManager.Services.CurrentRoom.SpawnPoints.Clear();
            var wall = new GameObject("Wall", typeof(BoxCollider2D)) { layer = LayerMask.NameToLayer("Environment") };
            wall.GetComponent<BoxCollider2D>().size = new Vector2(200f, 200f);

            int bags = Object.FindObjectsOfType<MoneyBags>().Length;
            // The viewer's action is refunded with a reason, and no bag is added.
            Assert.Contains("alice's spawnMoney refunded: Unable to spawn moneybag", TestGame.Run("viewer spawnMoney alice"));
            Assert.Equal(bags, Object.FindObjectsOfType<MoneyBags>().Length);
        }

        [Fact]
        public void F1ShowsTheDebugPanelWhoseButtonsActThroughTheRunsManagers()
        {
            ToTitleThenOptions();
            OptionsToRun();
            Assert.DoesNotContain("\"Cheats\"", TestGame.Run("screen"));
            // F1 opens the panel titled "Cheats".
            Assert.Contains("\"Cheats\"", TestGame.Run("press F1", "wait 0.1", "screen"));

            var shadowClaw = WeaponDataContainer.AllData.Single(w => w.WeaponName == "Shadow Claw");
            int level = shadowClaw.Level;
            // Clicking a weapon's label raises that weapon's level by one, updates the label and
            // equips the weapon.
            string panel = TestGame.Run("clicklabel Shadow Claw", "wait 0.1", "screen");
            Assert.Equal(level + 1, shadowClaw.Level);
            Assert.Contains($"\"Shadow Claw (Lv. {level + 1})\"", panel);
            Assert.Contains(WeaponManager.Services.EquippedWeapons, w => w.Data == shadowClaw);

            int coffins = GameplayManager.Services.CoffinCount;
            // The Add Coffin button's label shows the count after the click, one more than before.
            Assert.Contains($"\"Add Coffin ({coffins + 1})\"", TestGame.Run("click DebugAddCoffin", "wait 0.1", "screen"));
            // A second F1 hides the panel.
            Assert.DoesNotContain("\"Cheats\"", TestGame.Run("press F1", "wait 0.1", "screen"));
        }
    }
}
