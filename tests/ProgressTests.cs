/*
 * Seeds save.json with chosen JSON, boots to the title and plays through the shop, runs,
 * achievements, the compendium and the tutorials to check how progress changes. ToTitle writes the
 * save and restarts with it, StartRun enters the first stage with Renfield, and DieAndGoToTitle
 * ends a run and returns to the title. Saved() reads the file on disk to show what has been
 * written, while GameplayManager.GetPlayerPersistenceStats() reads the state in memory.
 * RareBugsUnlocked is a JSON fragment spliced into saves that need the rare bug shop items.
 */
using System.IO;
using System.Linq;
using CalveDex.Managers;
using Host;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The player's progress: the shop and the rare bugs, the achievements and unlock conditions, the compendium and the
    /// tutorials.</summary>
    public class ProgressTests
    {
        /// <summary>
        /// Reads the file, not the in-memory stats, so a check shows that the change has been
        /// saved.
        /// </summary>
        static PlayerPersistentProgressionStats Saved() =>
            FileUtils.LoadStringFromFile<PlayerPersistentProgressionStats>(TestGame.SaveFolder, "save.json");

        /// <summary>From a save (or a new one) to the title.</summary>
        static void ToTitle(string save = null)
        {
            // A given save is written first and kept through the start; with none, the start runs
            // without keeping one.
            if (save != null) TestGame.WriteSave(save);
            TestGame.Start(keepSave: save != null);
            TestGame.ToTitle();
        }

        /// <summary>From the title into the first stage with Renfield.</summary>
        static void StartRun() => TestGame.Run("click NewGame", "wait 3", "press Submit", "press Submit", "frames 5");

        /// <summary>Dies, then goes through the end screens back to the title.</summary>
        static string DieAndGoToTitle()
        {
            // 1000 damage kills the character outright.
            CharacterController.Services.TakeDamage(null, 1000f);
            // The screen is captured partway through the end screens, where the achievement notice
            // is shown; the remaining presses lead back to the title.
            string results = TestGame.Run("wait 2.5", "press Submit", "wait 3", "press Submit", "wait 3", "screen");
            TestGame.Run("press Submit", "wait 3", "press Submit", "wait 3", "press Submit");
            return results;
        }

        /// <summary>A save's part where every shop weapon and stat upgrade the rare bugs ask for is bought.</summary>
        const string RareBugsUnlocked = @"""weaponsUnlocked"": { ""ARMCHAKU"": true, ""CENTURYPISTOL"": true, ""DARKAURA"": true,
            ""FORK"": true, ""GREENBAT"": true, ""GUMBO"": true, ""HOLYSHOTGUN"": true, ""LIMBSPEARS"": true, ""MARBLECATSTATUE"": true,
            ""NOSECANDY"": true, ""REDBAT"": true, ""REFECTORYTABLE"": true, ""SEVEREDHEAD"": true, ""STAKECROSSBOW"": true, ""SUNLIGHT"": true,
            ""SYMBOLOFEVIL"": true, ""VOODOODOLL"": true, ""WOLFBITE"": true },
            ""statUpgradeLevels"": { ""MAXHP"": 5, ""POWER"": 5, ""RANGE"": 5, ""RADIUS"": 5, ""ARMOR"": 5, ""MOVEMENTSPEED"": 5, ""ATTACKSPEED"": 5, ""CRIT"": 5 }";

        // ---------------- shop ----------------

        [Fact]
        public void TheShopSellsAStatUpgradeThatIsSavedAtOnceAndShownInCharacterSelect()
        {
            // 700 coins and no upgrades; the shop opens on the stat upgrades with Armor first in
            // focus.
            ToTitle(@"{ ""coinsTotal"": 700 }");
            string shop = TestGame.Run("click Shop", "wait 1", "screen");
            Assert.Contains("\"Stat Upgrades\"", shop);
            Assert.Contains("\"Armor\"", shop);

            string bought = TestGame.Run("press Submit", "wait 1", "screen");

            // Armor costs 400: 700 − 400 leaves 300 coins, level 1 and 400 spent, all already
            // saved to the file while the shop is still open.
            Assert.Contains("\"300\"", bought);
            Assert.Contains("\"Armor +1\"", bought);
            Assert.Equal(300, Saved().coinsTotal);
            Assert.Equal(1, Saved().statUpgradeLevels[StatType.ARMOR]);
            Assert.Equal(400, Saved().totalCoinsSpent);

            string select = TestGame.Run("press Cancel", "wait 1", "click NewGame", "wait 3", "screen");
            // The bought level shows in character select as the Armor value.
            Assert.Equal("1", CharacterSelectArmor(select));
        }

        /// <summary>
        /// Returns the line after the first "Armor" label with its quotes trimmed.
        /// </summary>
        static string CharacterSelectArmor(string screen)
        {
            var lines = screen.Split('\n').Select(l => l.Trim()).ToList();
            return lines[lines.IndexOf("\"Armor\"") + 1].Trim('"');
        }

        [Fact]
        public void APurchaseIsRefusedWithTooFewCoinsOrWhileItsUnlockConditionIsUnmet()
        {
            ToTitle(@"{ ""coinsTotal"": 2500 }");
            // Two steps from the first category land on the characters.
            TestGame.Run("click Shop", "wait 1", "click NextCategory", "wait 0.5", "click NextCategory", "wait 0.5");
            string locked = TestGame.Run("screen");
            Assert.Contains("\"Characters\"", locked);
            Assert.Contains("\"Collect a total of 50 Big Bugs\"", locked);

            // The character is locked until 50 big bugs are collected, so buying is refused and
            // the 2500 coins stay.
            TestGame.Run("press Submit", "wait 1");
            Assert.Equal(2500, GameplayManager.GetPlayerPersistenceStats().coinsTotal);
            Assert.False(GameplayManager.GetPlayerPersistenceStats().GetCharacterUnlockState(PlayableCharacter.BATHEAD));

            ToTitle(@"{ ""coinsTotal"": 250 }");
            // 250 coins are fewer than the 400 the armor upgrade costs, so nothing is bought.
            TestGame.Run("click Shop", "wait 1", "press Submit", "wait 1");
            Assert.Equal(250, GameplayManager.GetPlayerPersistenceStats().coinsTotal);
            Assert.Equal(0, GameplayManager.GetPlayerPersistenceStats().statUpgradeLevels[StatType.ARMOR]);
        }

        // ---------------- rare bugs ----------------

        [Fact]
        public void ABoughtRareBugRaisesOneStatOfItsCharacterAndCharacterSelectShowsIt()
        {
            // Seven steps from the first category reach the rare bugs, with Renfield's offered
            // first.
            ToTitle("{ \"coinsTotal\": 30000, " + RareBugsUnlocked + " }");
            TestGame.Run("click Shop", "wait 1");
            for (int i = 0; i < 7; i++) TestGame.Run("click NextCategory", "wait 0.3");
            string rareBugs = TestGame.Run("screen");
            Assert.Contains("\"Rare Bug\"", rareBugs);
            Assert.Contains("\"Renfield Rare Bug\"", rareBugs);

            // A fixed seed makes the choice of stat repeatable.
            UnityEngine.Random.InitState(3);
            TestGame.Run("press Submit", "wait 1");

            var stats = GameplayManager.GetPlayerPersistenceStats();
            // The purchase takes 25,000 coins: 30,000 − 25,000 = 5,000 remaining.
            Assert.Equal(5000, stats.coinsTotal);
            Assert.Equal(1, stats.GetRareBugCurrentLevel(PlayableCharacter.RENFIELD));
            // Exactly one stat is raised, by 5.
            Assert.Equal(5f, stats.rareBugCharacterStatLevel[PlayableCharacter.RENFIELD].Single(s => s.Value > 0f).Value);
            string select = TestGame.Run("press Cancel", "press Cancel", "wait 1", "click NewGame", "wait 3", "screen");
            // Character select shows max health as 150 with the bonus "(+5%)"; carriage returns
            // are removed so the match works with either line ending.
            Assert.Contains("\"Max Health\"\n  \"150\"\n  \"(+5%)\"", select.Replace("\r", ""));
        }

        [Fact]
        public void ARareBugStatStopsAtItsCap()
        {
            ToTitle();
            var rareBug = RareBugStatUpgradeDataContainer.AllData.First(r => r.CharacterID == PlayableCharacter.RENFIELD);
            // The data comes from the shared AllData list, so it is reset before the test and
            // again after, leaving it as it was found.
            rareBug.ResetRareBugStats();
            // Sixty armor bugs are more than the cap allows, so the bonus must stop at its capped
            // value.
            for (int i = 0; i < 60; i++) rareBug.ObtainRareBug(RareBugStatsID.ARMOR);

            Assert.Equal(rareBug.ArmorBugBonusCapped, rareBug.ArmorBugBonus);
            Assert.True(rareBug.ReachedArmorCapped);
            rareBug.ResetRareBugStats();
        }

        [Fact]
        public void TheRareSkeletonSpawnsOnlyWhenItsRareBugIsUnlockedAndOneAtATime()
        {
            ToTitle("{ " + RareBugsUnlocked + ", \"levelsUnlocked\": { \"ENDLESS\": true } }");
            // With ENDLESS unlocked, one step right in level select picks endless mode.
            TestGame.Run("click NewGame", "wait 3", "press Submit", "move 1 0", "move 0 0", "press Submit", "frames 5");
            Assert.True(LevelManager.Services.EndlessMode);
            Assert.Equal(PlayableCharacter.RENFIELD, GameplayManager.CurrentCharacterData.RareBugData.CharacterID);

            // Spawning is requested up to 1000 times until one skeleton is active.
            for (int i = 0; i < 1000 && !CurrentRunRareBug.Get().HasCurrentlyActiveSkeleton; i++)
                LevelManager.Services.SpawnRareSkeletonEndless(Vector3.zero);
            // Further requests while it is active must not add a second one.
            for (int i = 0; i < 200; i++) LevelManager.Services.SpawnRareSkeletonEndless(Vector3.zero);

            Assert.Single(Object.FindObjectsOfType<RareBugSkeleton>());
            // After two frames the skeleton appears in the screen dump.
            Assert.Contains("* RareSkeleton", TestGame.Run("frames 2", "screen"));
        }

        // ---------------- achievements and unlock conditions ----------------

        [Fact]
        public void DyingReachesTheDeathAchievementsTierPaysItsRewardSavesItAndUnlocksTheCompendium()
        {
            ToTitle();
            Assert.DoesNotContain("[button Compendium]", TestGame.Run("screen"));
            StartRun();

            // The first death of a fresh save reaches the first death tier.
            string results = DieAndGoToTitle();

            Assert.Contains("\"Achievement unlocked!\"", results);
            Assert.Contains("\"The Immortal Vampire\"", results);
            var saved = Saved();
            // After the run the file holds 600 coins and only the first tier is recorded.
            Assert.Equal(600, saved.coinsTotal);
            Assert.True(saved.GetAchievementAchieved("THEIMMORTALVAMPIRE1"));
            Assert.False(saved.GetAchievementAchieved("THEIMMORTALVAMPIRE2"));
            // The first death also unlocks the coffin in the shop (Coffins/Coffin.json: "Die Once").
            string title = TestGame.Run("wait 1", "screen");
            // Back on the title, the recorded death brings in the Compendium button and the shop
            // notice.
            Assert.Contains("[button Compendium]", title);
            Assert.Contains("\"New items are available in the shop!\"", title);
            // The notice has to be dismissed before the title buttons respond.
            TestGame.Run("click PromptOk", "wait 0.5");

            TestGame.Run("click Achievements", "wait 1");
            // Twelve down steps select the death achievement; Submit shows its tiers, with the
            // first met at [1/1] and the next at [1/10].
            for (int i = 0; i < 12; i++) TestGame.Run("move 0 -1", "move 0 0");
            string tiers = TestGame.Run("press Submit", "wait 1", "screen");
            Assert.Contains("\"Die 1 time\"", tiers);
            Assert.Contains("\"[1/1]\"", tiers);
            Assert.Contains("\"[1/10]\"", tiers);
        }

        [Fact]
        public void AGoldTierCanPayACoffinInsteadOfCoins()
        {
            ToTitle(@"{ ""deathCounter"": 49 }");
            StartRun();
            // 49 deaths plus this one make 50, which reaches the gold tier.
            DieAndGoToTitle();

            var saved = Saved();
            // The gold tier pays one coffin; the file also holds 500 coins.
            Assert.Equal(1, saved.coffinsTotal);
            Assert.Equal(500, saved.coinsTotal);
            Assert.True(saved.GetAchievementAchieved("THEIMMORTALVAMPIRE3"));
        }

        [Fact]
        public void EachKindOfConditionCountsItsProgressFromTheSaveAndIsFulfilledAtItsRequirement()
        {
            // The seeded counters meet each achievement's silver requirement exactly but stay
            // below its gold requirement.
            ToTitle(@"{ ""deathCounter"": 10, ""enemiesKilledCount"": { ""BatonThug"": 999, ""Dracula"": 1 }, ""totalDamageDealt"": 1000000,
                ""roomsFinishedUnder20HpCounter"": 25, ""totalBigExpBugsCollected"": 250, ""moneyBagsCollected"": 250,
                ""powerUpsObtainedCounter"": { ""FIREFLY"": 96, ""EGGHEAD"": 1, ""GRASSHOPPER"": 1, ""KISSINGBUG"": 1, ""LADYBUG"": 1 },
                ""highestRoomsClearedConsecutivelyWithoutDamage"": 25, ""victimsSavedCounter"": { ""TOURIST"": 10 },
                ""enemiesDefeatedBySpecialAttack"": 100, ""finishedLevelsWithoutPowerupCounter"": 3, ""totalArtifactsEverCollected"": 50,
                ""highestEggheadsConsumed"": 25 }");

            foreach (var achievement in AchievementDataContainer.AllData)
            {
                // This achievement is the one exception: only its bronze tier is met, so its gold
                // progress is 0 and it stays on tier index 1.
                bool routes = achievement.AchievementUniqueId == "DEFENDYOURSELFAGAINSTANARCISSIST";
                Assert.True(achievement.BronzeTier.Condition.IsFulfilled(), achievement.AchievementUniqueId);
                Assert.Equal(!routes, achievement.SilverTier.Condition.IsFulfilled());
                Assert.False(achievement.GoldTier.Condition.IsFulfilled(), achievement.AchievementUniqueId);
                // For the others, gold progress equals the silver requirement, since the seeded
                // values stop at that point.
                Assert.Equal(routes ? 0 : achievement.SilverTier.Condition.GetRequirementAsInteger(), achievement.GoldTier.Condition.GetProgressAsInteger());
                Assert.Equal(routes ? 1 : 2, achievement.CurrentTierIndex);
            }
        }

        // ---------------- compendium ----------------

        [Fact]
        public void TheCompendiumHidesUndiscoveredEntriesAndItsDescriptionFollowsTheSelectionAcrossTabs()
        {
            ToTitle(@"{ ""deathCounter"": 1, ""encounterEnemies"": { ""BatonThug"": true } }");
            TestGame.Run("click Compendium", "wait 1", "click Enemies", "wait 0.5");
            string enemies = TestGame.Run("screen");
            Assert.Contains("\"Enemies\"", enemies);
            Assert.Contains("\"Baton Thug\"", enemies);
            Assert.Contains("\"A Lobo goon with a baton. It walks up to you and swings.\"", enemies);
            // Only Baton Thug has been met, so every other enemy is listed as "???"; splitting on
            // that marker gives one more piece than there are matches.
            Assert.Equal(EnemyDataContainer.AllData.Count - 1, enemies.Split("\"???\"").Length - 1);

            // Moving to the next entry selects an enemy that has not been met, so its description
            // is replaced by "Undiscovered".
            string hidden = TestGame.Run("move 1 0", "move 0 0", "wait 0.5", "screen");
            Assert.Contains("\"Undiscovered\"", hidden);
            Assert.DoesNotContain("A Lobo goon", hidden);

            // Cycling tabs shows the bosses without the enemies; the Stages tab can also be opened
            // by click.
            string bosses = TestGame.Run("press CycleTabRight", "wait 0.5", "screen");
            Assert.Contains("\"Bosses\"", bosses);
            Assert.DoesNotContain("Baton Thug", bosses);
            string stages = TestGame.Run("click Stages", "wait 0.5", "screen");
            Assert.Contains("\"French Quarter\"", stages);
        }

        // ---------------- tutorials ----------------

        [Fact]
        public void TheMovementTutorialShowsOnTheFirstRunUntilThePlayerMovesThenOnlyInTheArchive()
        {
            ToTitle();
            // Before the first run the tutorial archive has no pages.
            Assert.DoesNotContain("[button TutorialPage]", TestGame.Run("click Tutorial", "wait 1", "screen"));
            TestGame.Run("press Cancel", "wait 1");
            StartRun();

            // On the first run the movement hint appears; once the player moves, it goes away.
            Assert.Contains("\"Move: W A S D\"", TestGame.Run("wait 1.5", "screen"));
            Assert.DoesNotContain("\"Move: W A S D\"", TestGame.Run("move 1 0", "wait 0.3", "move 0 0", "wait 1.5", "screen"));
            DieAndGoToTitle();
            // The finished tutorial is saved, its page appears in the archive, and the hint does
            // not return on later runs.
            Assert.True(Saved().hasDoneMovementControlsTutorial);

            string archive = TestGame.Run("wait 1", "click Tutorial", "wait 1", "click TutorialPage", "wait 0.5", "screen");
            Assert.Contains("\"Move with the movement keys or the left stick. Your weapons attack on their own.\"", archive);

            TestGame.Run("press Cancel", "wait 1");
            StartRun();
            Assert.DoesNotContain("\"Move: W A S D\"", TestGame.Run("wait 1.5", "screen"));
        }

        [Fact]
        public void ATutorialPopupComesOnceAndGoesAfterItsTime()
        {
            // With two coffins, dying on the first run shows the coffin tutorial popup.
            ToTitle(@"{ ""coffinsTotal"": 2 }");
            StartRun();
            CharacterController.Services.TakeDamage(null, 1000f);
            string popup = TestGame.Run("wait 1", "screen");
            Assert.Contains("\"Buy multiple coffins and get another chance at life! Only one coffin is active per run.\"", popup);
            // Six seconds later the popup is gone, and its flag is set so it does not show again.
            Assert.DoesNotContain("Buy multiple coffins", TestGame.Run("wait 6", "screen"));
            Assert.True(GameplayManager.GetPlayerPersistenceStats().hasUsedCoffinTutorial);
        }
    }
}
