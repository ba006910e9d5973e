/*
 * Checks a run in the stage scene from the player's side. StartRun reaches a stage, optionally
 * from a given save and a stage further right. Tests then hit the player through TakeDamage, spawn
 * pickups through CollectiblesManager, steer with WalkTo and poll with WaitFor. Checks read
 * manager state, the current-run data and the "screen" listing. One test borrows
 * FamiliarTests.QuietRoomWith to place an enemy next to the player.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Tests
{
    /// <summary>A run in the stage scene: the player's HP, damage, death and the coffin, the enemies' waves, pickups, pause,
    /// and the end of the run.</summary>
    public class RunTests
    {
        /// <summary>From the title to a stage (the first, or the one that many pages to the right) with Renfield, as the player
        /// gets there.</summary>
        static void StartRun(string save = null, int stagePage = 0)
        {
            if (save != null)
            {
                TestGame.WriteSave(save);
            }
            // The save is kept only when one was written.
            TestGame.Start(keepSave: save != null);
            TestGame.ToTitle();
            TestGame.Run("click NewGame", "wait 3", "press Submit");
            // Each step right in stage select moves one stage further before Submit starts it.
            for (int i = 0; i < stagePage; i++) TestGame.Run("move 1 0", "move 0 0");
            TestGame.Run("press Submit", "frames 5");
        }

        [Fact]
        public void HitsLowerTheHpExceptDuringIFramesAndInvincibility()
        {
            StartRun();
            var player = CharacterController.Services;
            var gameplay = GameplayManager.Services;

            // TakeDamage returns the damage dealt. The first 30 takes HP from 100 to 70, and a
            // second hit at once deals 0.
            Assert.Equal(30f, player.TakeDamage(null, 30f), 3);
            Assert.Equal(70f, gameplay.CurrentHP, 3);
            Assert.Equal(0f, player.TakeDamage(null, 30f));

            // After 0.6 s the next hit counts again, but the invincibility counter blocks it until
            // it is decremented.
            TestGame.Run("wait 0.6");
            gameplay.IncrementInvincibilityCounter();
            Assert.Equal(0f, player.TakeDamage(null, 30f));
            gameplay.DecrementInvincibilityCounter();
            Assert.Equal(30f, player.TakeDamage(null, 30f), 3);
            // Two hits of 30 leave 40 of 100, shown on the bar after a second.
            Assert.Contains("[bar HP = 40%]", TestGame.Run("wait 1", "screen"));

            gameplay.GetStatModifierData(CharacterDataType.StatModifierTalent).Armor += 120f;
            // With 120 more armor, a hit of 30 deals 15.
            Assert.Equal(15f, player.TakeDamage(null, 30f), 3);
        }

        [Fact]
        public void ALethalHitEndsTheRunUnlessACoffinRevivesThePlayerOnce()
        {
            // A save with one coffin. The 500-damage hit then leaves the player alive at 50 HP
            // with no coffin left.
            StartRun(@"{ ""coffinsTotal"": 1 }");
            var player = CharacterController.Services;
            var gameplay = GameplayManager.Services;
            Assert.Equal(1, gameplay.CoffinCount);

            player.TakeDamage(null, 500f);
            Assert.True(gameplay.IsAlive);
            Assert.Equal(50f, gameplay.CurrentHP, 3);
            Assert.Equal(0, gameplay.CoffinCount);

            // A second later, a second lethal hit ends the run, since no coffin is left.
            TestGame.Run("wait 1");
            player.TakeDamage(null, 500f);
            Assert.False(gameplay.IsAlive);
            Assert.Equal(GameplayManager.GameplayState.GameOver, gameplay.GameState);
        }

        /// <summary>Walks the player, by the stick, onto a point.</summary>
        static void WalkTo(Vector2 target)
        {
            // Steps one frame per stick command, up to 300, and stops within 0.2 of the target.
            // Five frames after release let any pickup register.
            for (int i = 0; i < 300; i++)
            {
                Vector2 offset = target - (Vector2)CharacterController.Services.transform.position;
                if (offset.magnitude < 0.2f) break;
                Vector2 direction = offset.normalized;
                TestGame.Run(FormattableString.Invariant($"move {direction.x} {direction.y}"), "frames 1");
            }
            TestGame.Run("move 0 0", "frames 5");
        }

        /// <summary>Runs the game half a second at a time until the condition holds (or time is up).</summary>
        static bool WaitFor(System.Func<bool> condition, float seconds = 30f)
        {
            // Polls every half second, by default for up to 30 s (60 steps). The final check is
            // returned so a late success counts.
            for (float t = 0f; t < seconds && !condition(); t += 0.5f) TestGame.Run("wait 0.5");
            return condition();
        }

        [Fact]
        public void EnemiesOfTwoKindsComeAtThePlayerAndTheirContactLowersTheHud()
        {
            StartRun();
            var kinds = new HashSet<string>();
            Assert.True(WaitFor(() =>
            {
                // Enemy kinds are gathered across polls by their data name, so the two kinds need
                // not be alive at the same time.
                kinds.UnionWith(EnemyManager.Services.EnemiesAlive.Select(e => e.Data.name));
                return GameplayManager.Services.CurrentHP < 100f && kinds.Count >= 2;
            }, 60f));
            Assert.DoesNotContain("[bar HP = 100%]", TestGame.Run("wait 0.6", "screen"));
        }

        [Fact]
        public void AnEnemyPooledWhileTouchingThePlayerHurtsThemAgainOnceItIsBack()
        {
            StartRun();
            var gameplay = GameplayManager.Services;
            // QuietRoomWith places an enemy half a unit above the player, close enough for contact
            // damage within 3 s.
            var thug = FamiliarTests.QuietRoomWith(new Vector2(0f, 0.5f))[0];
            Assert.True(WaitFor(() => gameplay.CurrentHP < 100f, 3f));
            EnemyManager.Services.RemoveEnemy(thug, true);
            // The enemy is removed and pooled while it still touches the player. Placing it again
            // returns the same instance, which must hurt again within 3 s of the HP taken
            // beforehand.
            EnemyManager.Services.ReturnToPool(thug);
            TestGame.Run("wait 1");
            float hp = gameplay.CurrentHP;
            Assert.Same(thug, FamiliarTests.QuietRoomWith(new Vector2(0f, 0.5f))[0]);
            Assert.True(WaitFor(() => gameplay.CurrentHP < hp, 3f));
        }

        [Fact]
        public void AWaveSpawnsAtItsHpRateUntilItsPoolIsSpentAndTheClearedRoomDrawsTheBugsToThePlayer()
        {
            StartRun();
            var enemies = EnemyManager.Services;
            float pool = enemies.OriginalTotalSpawnHpPool;
            // The first room's pool starts at 120. After 3 s, between 1 and 48 (3 × 10 + 18) of it
            // has been spent.
            Assert.Equal(120f, pool, 1);
            TestGame.Run("wait 3");
            Assert.InRange(pool - enemies.RemainingTotalSpawnHpPool, 1f, 3f * 10f + 18f);

            Assert.True(WaitFor(() =>
            {
                // Deals 1000 to every live enemy on each poll until the room clears, so spawns
                // arriving between polls are caught too.
                foreach (var enemy in enemies.EnemiesAlive.ToList()) enemy.TakeDamage(1000f);
                return LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.Cleared;
            }, 60f));
            Assert.True(enemies.RemainingTotalSpawnHpPool <= 0f);
            int kills = CurrentRunTransientData.Get().enemiesKilledCount.Values.Sum();
            // The Kills line equals the sum of the per-kind kill counts.
            Assert.Contains($"\"Kills\"\n  \"{kills}\"", TestGame.Run("screen").Replace("\r", ""));
            // After the clear, every ExpBugs object is gone within 5 s and some EXP has been
            // gained.
            Assert.True(WaitFor(() => Object.FindObjectOfType<ExpBugs>() == null, 5f));
            Assert.True(CurrentRunTransientData.Get().expGained > 0f);
        }

        [Fact]
        public void AnExpBugIsEatenWhenThePlayerWalksOverItItsGainShowsOverThePlayerAndAMoneyBagAddsItsCoins()
        {
            StartRun();
            // Standing still, the player would die before the first kill drops its bug, and the dead pick nothing up.
            GameplayManager.Services.IncrementInvincibilityCounter();
            Assert.True(WaitFor(() => Object.FindObjectOfType<ExpBugs>() != null, 60f));
            var run = CurrentRunTransientData.Get();
            float exp = run.expGained;
            WalkTo(Object.FindObjectOfType<ExpBugs>().transform.position);
            Assert.True(run.expGained > exp);
            string eaten = TestGame.Run("wait 1", "screen");
            Assert.DoesNotContain("[bar EXP = 0%]", eaten);
            // The gain text ends in xp, with a closing quote in the listing.
            Assert.Contains("xp\"", eaten);

            // No other EXP or coins meanwhile: no more enemies to kill, and no other bug or bag about.
            EnemyManager.Services.ToggleSpawning(false);
            foreach (var enemy in EnemyManager.Services.EnemiesAlive.ToList()) enemy.Die(false);
            foreach (var bag in Object.FindObjectsOfType<MoneyBags>()) bag.gameObject.SetActive(false);
            foreach (var bug in Object.FindObjectsOfType<ExpBugs>()) bug.gameObject.SetActive(false);
            // The "+N xp" counter hides after a gain, and the next gain shows its own amount.
            for (int i = 0; i < 2; i++)
            {
                Assert.DoesNotContain("xp\"", TestGame.Run("wait 3", "screen"));
                // A 10-EXP bug one unit to the right, walked onto, shows "+10xp". The earlier
                // three-second wait must see the counter hidden before each round.
                CollectiblesManager.Services.SpawnExpBug(10f, CharacterController.Services.transform.position + Vector3.right, true);
                WalkTo(CharacterController.Services.transform.position + Vector3.right);
                Assert.Contains("\"+10xp\"", TestGame.Run("wait 1", "screen"));
            }

            int coins = run.coinsEarned;
            // A money bag of 150, walked onto, adds exactly 150 coins.
            CollectiblesManager.Services.SpawnMoneyBags(CharacterController.Services.transform.position + Vector3.right, 150);
            WalkTo(CharacterController.Services.transform.position + Vector3.right);
            Assert.Equal(coins + 150, run.coinsEarned);
        }

        [Fact]
        public void KnockbackPushesAnEnemyAlongTheForceForItsDuration()
        {
            StartRun();
            Assert.True(WaitFor(() => EnemyManager.Services.EnemiesAlive.Any(e => e.name.StartsWith("BatonThug")), 30f));
            var enemy = EnemyManager.Services.EnemiesAlive.First(e => e.name.StartsWith("BatonThug"));
            var start = enemy.transform.position;

            // Pushed toward the middle of the room, away from the wall behind it.
            float toward = start.y > 0f ? -1f : 1f;
            // A force of 300 for 0.2 s must carry the enemy more than 1.5 units in that direction.
            enemy.Knockback(new Vector2(0f, 300f * toward), 0.2f);
            TestGame.Run("wait 0.2");
            Assert.True((enemy.transform.position.y - start.y) * toward > 1.5f);
        }

        [Fact]
        public void PauseStopsTheRunUntilResumedAndShowsTheStats()
        {
            StartRun();
            float time = Time.time;
            string pause = TestGame.Run("press Pause", "wait 1", "screen");
            Assert.Contains("[button Resume]", pause);
            Assert.Equal(GameplayManager.GameplayState.Paused, GameplayManager.Services.GameState);
            // During a one-second wait while paused, Time.time advances by no more than 0.1.
            Assert.InRange(Time.time - time, 0f, 0.1f);
            Assert.Contains("\"Current Stats\"", TestGame.Run("click Stats", "wait 0.5", "screen"));

            TestGame.Run("press Cancel", "wait 0.5", "click Resume", "wait 1");
            Assert.Equal(GameplayManager.GameplayState.Playing, GameplayManager.Services.GameState);
            // After Resume, game time runs on again, by more than half a second across the
            // one-second wait.
            Assert.True(Time.time > time + 0.5f);
        }

        [Fact]
        public void AfterDeathTheResultsLeadToTheTitleAndTheRunsCoinsAreSaved()
        {
            StartRun();
            int before = GameplayManager.GetPlayerPersistenceStats().GetBalance();
            // A bag of 120 coins at the player's feet, collected over five frames, before the
            // lethal hit.
            CollectiblesManager.Services.SpawnMoneyBags(CharacterController.Services.transform.position, 120);
            TestGame.Run("frames 5");
            CharacterController.Services.TakeDamage(null, 1000f);

            Assert.Contains("[button Continue]", TestGame.Run("wait 2.5", "screen"));
            // The first death also meets The Immortal Vampire's first tier: its panel, and its 100 coins.
            TestGame.Run("press Submit", "wait 3", "press Submit", "wait 3", "press Submit", "wait 3", "press Submit", "wait 3");
            Assert.Contains("== scene MainMenu", TestGame.Run("screen"));
            // The balance is read back from save.json on disk: the earlier balance plus the bag's
            // 120 and the tier's 100.
            Assert.Equal(before + 120 + 100, FileUtils.LoadStringFromFile<PlayerPersistentProgressionStats>(TestGame.SaveFolder, "save.json").GetBalance());
        }

        [Fact]
        public void EndlessOpensWithDraculaThenItsWavesComeAndQuittingShowsItsWinScreen()
        {
            // Endless is one page right in stage select and must be unlocked in the save.
            StartRun(@"{ ""levelsUnlocked"": { ""ENDLESS"": true } }", stagePage: 1);
            Assert.True(LevelManager.Services.EndlessMode);
            Assert.Contains("* Dracula Teaser", TestGame.Run("screen"));
            Assert.True(WaitFor(() => EnemyManager.Services.EnemiesAlive.Any(), 15f));
            Assert.Contains("\"Wave\"", TestGame.Run("screen"));

            TestGame.Run("press Pause", "wait 0.5", "click Quit");
            var sizes = new List<float>();
            // The camera size is sampled 16 times, a quarter second apart. It must never grow
            // between samples and must end at 4 before the win screen is listed.
            for (int i = 0; i < 16; i++, TestGame.Run("wait 0.25")) sizes.Add(Camera.main.orthographicSize);
            Assert.Equal(sizes.OrderByDescending(size => size), sizes);
            Assert.Equal(4f, sizes.Last(), 2);
            Assert.Contains("<Endless Win Screen", TestGame.Run("screen"));
        }
    }
}
