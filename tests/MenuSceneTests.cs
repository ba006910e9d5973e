/*
 * Boots the game through TestGame and Commands and checks the menu scene the player meets: the
 * splash, the title, the credits, the language choice, gamepad and mouse input, and the title's
 * music and button sounds. Each step is a command string passed to TestGame.Run, and each check
 * reads the text dump that the "screen" command returns. In that dump, labels appear in quotes,
 * buttons as "[button Name]", the focused control as "<selected>", and sounds as "~ SFX plays" or
 * "~ BGM plays" lines. A test that needs what an earlier start wrote calls
 * TestGame.Start(keepSave: true), so the second boot reads the same save folder.
 */
using System.IO;
using System.Linq;
using CalveDex.Managers;
using Host;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Tests
{
    /// <summary>The program's start in the menu scene: boot, splash, title, credits, save and load, localization, input, audio.</summary>
    public class MenuSceneTests
    {
        /// <summary>
        /// The progress file in TestGame.SaveFolder; the tests read it, overwrite it with bad data
        /// or delete it between starts.
        /// </summary>
        static string SaveFile => Path.Combine(TestGame.SaveFolder, "save.json");

        [Fact]
        public void BootLoadsTheDataAndTheSaveThenAnyButtonLeavesTheSplashForTheTitle()
        {
            // A fresh start with no save: after three seconds the splash prompt shows, and
            // Renfield is already the current character before any selection.
            TestGame.Start();
            string splash = TestGame.Run("wait 3", "screen");
            Assert.Contains("\"Press any button\"", splash);
            Assert.Equal(PlayableCharacter.RENFIELD, GameplayManager.CurrentCharacterData.CharacterID);

            // Submit stands in for "any button"; it takes the splash away and shows the title.
            string title = TestGame.Run("press Submit", "screen");

            Assert.DoesNotContain("Press any button", title);
            Assert.Contains("[button NewGame]", title);
            // With a fresh save the Compendium button is hidden; the persistence test below shows
            // that one recorded death makes it appear.
            Assert.DoesNotContain("[button Compendium]", title);
            // Both the progress and settings files exist by the time the title shows, so a first
            // boot writes them without any action from the player.
            Assert.True(File.Exists(SaveFile));
            Assert.True(File.Exists(Path.Combine(TestGame.SaveFolder, "settings.json")));
        }

        [Fact]
        public void CreditsOpenOnClickWithTheirNamesOnEveryVisitAndCancelGoesBackToTheTitle()
        {
            TestGame.Start();
            TestGame.ToTitle();

            // Opening the credits by mouse replaces the title buttons with the credits text.
            string credits = TestGame.Run("click Credits", "screen");
            Assert.Contains("\"Developed by Calvedex Studios\"", credits);
            Assert.DoesNotContain("[button NewGame]", credits);

            string back = TestGame.Run("press Cancel", "screen");
            Assert.Contains("[button NewGame]", back);
            // Cancel returns to the title and plays the "Back" sound.
            Assert.Contains("~ SFX plays \"Back\"", back);
            // A second visit must still show the names, so they are not filled in only on the
            // first opening.
            Assert.Contains("\"Developed by Calvedex Studios\"", TestGame.Run("click Credits", "screen"));
        }

        [Fact]
        public void ProgressSavedInOneStartIsReadBackInTheNext()
        {
            TestGame.Start();
            TestGame.ToTitle();
            // The change is saved explicitly, so the next start has to read it from the file on
            // disk.
            GameplayManager.GetPlayerPersistenceStats().IncrementDeathCounter();
            SaveSystem.SaveProgression();

            TestGame.Start(keepSave: true);
            string title = TestGame.ToTitle();

            // One death read back from the save is also what brings the Compendium button onto the
            // title.
            Assert.Equal(1, GameplayManager.GetPlayerPersistenceStats().GetDeathCounter());
            Assert.Contains("[button Compendium]", title);
        }

        [Fact]
        public void ACorruptSaveIsReplacedByANewOneAndAnOldPlaceSaveMovesToTheNewPlace()
        {
            TestGame.Start();
            TestGame.ToTitle();
            // Invalid JSON in place of the save; the next start must not keep it.
            File.WriteAllText(SaveFile, "{ this is not json");

            TestGame.Start(keepSave: true);
            TestGame.ToTitle();
            // The unreadable save gives fresh stats with zero deaths, and the file is rewritten
            // with JSON that parses back into stats.
            Assert.Equal(0, GameplayManager.GetPlayerPersistenceStats().GetDeathCounter());
            Assert.NotNull(FileUtils.JSONToObject<PlayerPersistentProgressionStats>(File.ReadAllText(SaveFile)));

            // A save under Saves/Renfield/0 below the persistent root, holding two deaths; the new
            // save is deleted so only this one can be found.
            var oldFolder = Path.Combine(TestGame.PersistentRoot, "Saves", "Renfield", "0");
            Directory.CreateDirectory(oldFolder);
            File.WriteAllText(Path.Combine(oldFolder, "save.json"), "{ \"deathCounter\": 2 }");
            File.Delete(SaveFile);

            TestGame.Start(keepSave: true);
            TestGame.ToTitle();
            // The count of 2 comes from the old file, which is then left only as save_backup.json.
            Assert.Equal(2, GameplayManager.GetPlayerPersistenceStats().GetDeathCounter());
            Assert.True(File.Exists(Path.Combine(oldFolder, "save_backup.json")));
            Assert.False(File.Exists(Path.Combine(oldFolder, "save.json")));
        }

        [Fact]
        public void ChoosingALanguageTranslatesTheMenusAndIsKeptForTheNextStart()
        {
            TestGame.Start();
            TestGame.ToTitle();
            var screens = Object.FindObjectOfType<ScreensManager>();
            screens.ActivateScreen(ScreenID.LanguageSelectScreen);
            // The French button is found by its label while the menus are still in English.
            var french = Object.FindObjectsOfType<LanguageSelectionButton>().Single(b => b.txt.text == "French");

            Commands.Click(french.btn);
            // One frame lets the buttons rewrite their labels in the new language.
            StandIn.Player.Frames(1);

            var names = Object.FindObjectsOfType<LanguageSelectionButton>().Select(b => b.txt.text).ToList();
            // The language names are translated too: English is listed as "Anglais".
            Assert.Contains("Anglais", names);
            Assert.Contains("Français", names);
            screens.ActivateScreen(ScreenID.TitleScreen);
            Assert.Contains("\"Nouvelle partie\"", TestGame.Run("screen"));

            // Restarting with the same save folder keeps French, so the choice is stored there.
            TestGame.Start(keepSave: true);
            Assert.Contains("\"Nouvelle partie\"", TestGame.ToTitle());
        }

        [Fact]
        public void AGamepadSelectsAndNavigatesTheTitleAndTheMouseBringsTheCursorBack()
        {
            TestGame.Start();
            TestGame.ToTitle();
            // A gamepad button switches the input device to Controller, hides the cursor and
            // selects the first title button.
            string title = TestGame.Run("press JoystickButton3", "screen");
            Assert.Equal(ControlDevice.Controller, InputManager.Instance.CurrentDevice);
            Assert.Contains("cursor hidden", title);
            Assert.Contains("[button NewGame] <selected>", title);

            // Each down move is followed by a release, so every step moves the selection once;
            // five steps lead from NewGame to Credits.
            for (int i = 0; i < 5; i++) TestGame.Run("move 0 -1", "move 0 0");
            Assert.Contains("[button Credits] <selected>", TestGame.Run("screen"));
            Assert.Contains("\"Developed by Calvedex Studios\"", TestGame.Run("press Submit", "screen"));

            // Leaving the credits and then clicking with the mouse switches the device back to
            // Keyboard and shows the cursor again.
            string mouse = TestGame.Run("press Cancel", "click Shop", "screen");
            Assert.Equal(ControlDevice.Keyboard, InputManager.Instance.CurrentDevice);
            Assert.Contains("cursor shown", mouse);
        }

        [Fact]
        public void TheTitlePlaysItsMusicAtTheSavedVolumeAndButtonsTheirSound()
        {
            TestGame.Start();
            Directory.CreateDirectory(TestGame.SaveFolder);
            // The settings are written between two starts so that the second boot reads a music
            // volume of 0.5.
            File.WriteAllText(Path.Combine(TestGame.SaveFolder, "settings.json"), "{ \"bgmVolume\": 0.5, \"hasCopiedSettingsPlayerPrefs\": true }");
            TestGame.Start(keepSave: true);

            string title = TestGame.ToTitle();
            Assert.Contains("~ BGM plays \"Renfield - Main Theme\" (loop)", title);
            var mixer = (AudioMixer)StandIn.Assets.LoadAddress("MainMixer", typeof(AudioMixer));
            Assert.True(mixer.GetFloat("MusicVolume", out float music));
            // The linear volume goes to the mixer in decibels: 20 × log10(0.5) ≈ −6.021, compared
            // to three decimal places.
            Assert.Equal(20 * Mathf.Log10(0.5f), music, 3);

            // Clicking a title button plays the "Confirm" sound.
            Assert.Contains("~ SFX plays \"Confirm\"", TestGame.Run("click Credits", "screen"));
        }
    }
}
