/*
 * Checks the menus between the title and the stage against a prepared save that owns Rebecca, her
 * costume, the Riverboat stage and Endless, and that has nightmare mode and partners unlocked.
 * ToCharacterSelect writes that save, starts the game with it kept, clicks New Game and returns
 * the character select listing. Each test then steps through the menus with move, press and click
 * commands, and checks both the listing and the state held by GameplayManager, LevelManager and
 * the current-run data.
 */
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Setting up a run from the title: character and costume, stage, nightmare mode, partners, and the stage that starts.</summary>
    public class RunSetupTests
    {
        /// <summary>A player who bought Rebecca and her costume, the Riverboat stage and Endless, finished a stage with Rebecca, and
        /// unlocked nightmare mode and the partners.</summary>
        const string Save = @"{
            ""characterUnlocked"": { ""REBECCAQ"": true },
            ""unlockCostume"": { ""SPECIALAGENTREBECCA"": true },
            ""levelsUnlocked"": { ""LEVEL8"": true, ""ENDLESS"": true },
            ""characterBeatLevel"": { ""REBECCAQ"": { ""LEVEL1"": 1 } },
            ""isNightmareModeUnlocked"": true,
            ""isPartnerSystemUnlocked"": true }";

        static string ToCharacterSelect()
        {
            TestGame.WriteSave(Save);
            TestGame.Start(keepSave: true);
            TestGame.ToTitle();
            // The three-second wait lets character select come up before the listing is taken.
            return TestGame.Run("click NewGame", "wait 3", "screen");
        }

        [Fact]
        public void OnlyOwnedCharactersAreListedAndMovingChoosesOneAndItsCostume()
        {
            string renfield = ToCharacterSelect();
            // Two panels, Renfield and the bought Rebecca. The "100/100" shown for Renfield is not
            // shown once Rebecca is chosen.
            Assert.Equal(2, Object.FindObjectsOfType<CharacterPanelItem>().Length);
            Assert.Contains("\"100/100\"", renfield);

            string rebecca = TestGame.Run("move 1 0", "move 0 0", "screen");
            Assert.Equal(PlayableCharacter.REBECCAQ, GameplayManager.CurrentCharacterData.CharacterID);
            Assert.Contains("\"Rebecca Quincy\"", rebecca);
            Assert.DoesNotContain("\"100/100\"", rebecca);

            // In character select, pressing OpenNightmareMode switches Rebecca to her bought
            // costume: the name line shows it and costumeIndex becomes 1.
            Assert.Contains("\"Rebecca Quincy / [Special Agent Rebecca]\"", TestGame.Run("press OpenNightmareMode", "screen"));
            Assert.Equal(1, GameplayManager.CurrentCharacterData.costumeIndex);

            // Submit moves on to stage select, and Cancel comes back to character select.
            Assert.Contains("\"Choose a stage\"", TestGame.Run("press Submit", "screen"));
            Assert.Contains("\"Choose your character\"", TestGame.Run("press Cancel", "screen"));
        }

        [Fact]
        public void AnOwnedStageLoadsItsSceneTheRiverboatToo()
        {
            ToCharacterSelect();
            TestGame.Run("press Submit");

            // One step right in stage select lands on the Riverboat, the owned LEVEL8.
            string riverboat = TestGame.Run("move 1 0", "move 0 0", "screen");
            Assert.Contains("\"A paddle steamer on the Mississippi, where a vampire hunter has come aboard.\"", riverboat);
            string stage = TestGame.Run("press Submit", "frames 5", "screen");
            Assert.Contains("== scene Level8", stage);
            Assert.Equal(LevelId.LEVEL8, LevelManager.Services.Data.LevelId);
            // The stage starts with Renfield, since this test never moves in character select.
            Assert.Equal(PlayableCharacter.RENFIELD, GameplayManager.Services._baseStatsData.CharacterID);
        }

        [Fact]
        public void NightmareSettingsAndThePartnerChosenApplyToTheRun()
        {
            ToCharacterSelect();
            TestGame.Run("press Submit", "move -1 0", "move 0 0", "press Cancel", "press Submit");
            TestGame.Run("press OpenNightmareMode", "press Submit");
            // Four steps down and one right in the nightmare screen leave HalfHealEffects on and a
            // cooldown addition of 0.2.
            for (int i = 0; i < 4; i++) TestGame.Run("move 0 -1", "move 0 0");
            TestGame.Run("move 1 0", "move 0 0", "press Cancel");
            var nightmare = CurrentRunNightmareModeData.Get();
            Assert.True(nightmare.HalfHealEffects);
            Assert.Equal(0.2f, nightmare.CooldownAddition, 3);

            TestGame.Run("press OpenPartnerScreen");
            // Six steps down in the partner screen reach Rebecca. Submit takes her as the one
            // partner of the run.
            for (int i = 0; i < 6; i++) TestGame.Run("move 0 -1", "move 0 0");
            TestGame.Run("press Submit", "press Cancel");
            Assert.Equal("Rebecca Quincy", CurrentRunPartnerData.Get().PartnerDatas.Single().PartnerName);

            TestGame.Run("press Submit", "frames 5");
            var gameplay = GameplayManager.Services;
            // After the stage starts, the nightmare cooldown addition is found in the run's stat
            // modifiers, and the player projectile speed multiplier reads 0.15.
            Assert.Equal(0.2f, gameplay.GetStatModifierData(CharacterDataType.StatModifierNightmareMode).CooldownAddition, 3);
            Assert.Equal(0.15f, gameplay.PlayerProjectileSpeedMultiplier, 3);
        }
    }
}
