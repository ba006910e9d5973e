/*
 * Drives the boss fights end to end through the test host. StartStage writes a save with the
 * second stage unlocked, starts from the title, picks a stage page and turns level-ups off.
 * SkipToBoss can first swap in another boss prefab and rebuild the boss rooms for it, then uses
 * the debug skip and walks into the boss room. Time then moves on in one of two ways: RunUntil and
 * RunUntilState step single frames through StandIn.Player, and WaitFor issues quarter-second
 * waits. State reads the enemy's private _stateMachine by reflection to name its running state,
 * and Kill deals full-HP hits until the boss dies. Most tests raise the invincibility counter
 * before the skip so the player lives through the fight.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalveDex.Managers;
using CalveDex.StateMachine;
using CalveDex.Weapons;
using Host;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The boss fights: each boss reached as the game's debug skip reaches it (LevelManager.SetupToSkipToBossRoom, then
    /// LevelManager.SpawnBoss at the room's BossPos, the room holding the boss's waypoints), its state machine moving on by the
    /// game's own code and its clips' animation events, its death and the win; and the rules the fights rest on.</summary>
    public class BossTests
    {
        /// <summary>The second stage owned (St. Louis Cemetery, Apache Joe's).</summary>
        const string Save = @"{ ""levelsUnlocked"": { ""LEVEL2"": true } }";

        /// <summary>From the title to the first stage (page 0) or the second (page 1), with Renfield. Level-ups are off (the debug
        /// panel's switch): the level-up screen is another issue's, and the enemies killed at a boss's death give EXP.</summary>
        static void StartStage(int page)
        {
            // Written before Start, which is passed keepSave: true, so the run starts from this
            // save with the second stage unlocked.
            TestGame.WriteSave(Save);
            TestGame.Start(keepSave: true);
            TestGame.ToTitle();
            TestGame.Run("click NewGame", "wait 3", "press Submit");
            // Each step is one press to the right and its release ("move 1 0" then "move 0 0"),
            // moving one page. Page 0 skips the loop and selects the first stage.
            for (int i = 0; i < page; i++) TestGame.Run("move 1 0", "move 0 0");
            TestGame.Run("press Submit", "frames 5");
            // Called after the five frames of the stage load, on the run's GameplayManager.
            GameplayManager.Services.SetLevelUpEnabled(false);
        }

        /// <summary>The debug panel's skip to the stage's boss, then into the boss room, where the boss spawns. Another boss is
        /// fought as on the stage whose boss it is: the level's boss, and the boss rooms built for it.</summary>
        static Enemy SkipToBoss(string bossPrefab = null)
        {
            var level = LevelManager.Services;
            if (bossPrefab != null)
            {
                // Replaces the boss in the level's Data with the named prefab's Enemy component,
                // and SetBossRooms rebuilds the boss rooms around that boss. The skip below then
                // leads to it instead of the stage's own boss. With no prefab, the stage's own
                // boss is kept.
                level.Data.Set("_boss", SceneKit.Asset<GameObject>(bossPrefab).GetComponent<Enemy>());
                StageRooms.SetBossRooms(level, level.Data.Boss);
            }
            // F1 opens the debug panel and the click starts the skip. The second F1 toggles the
            // panel off again so later input goes to the game.
            TestGame.Run("press F1", "click DebugSkipToBoss", "press F1");
            // The skip counts as done once the room the player is in reports Cleared, with up to
            // 10 seconds of game time allowed.
            Assert.True(WaitFor(() => level.RoomClearStatus == LevelManager.RoomStatus.Cleared, 10f));
            // Leaves by any exit. The room reached must be the boss room, and the boss is then
            // read from EnemyManager.
            RoomTests.WalkThrough(RoomTests.AnyWayOn());
            Assert.True(level.CurrentRoom.isBossRoom);
            return EnemyManager.Services.Boss;
        }

        /// <summary>
        /// Looks up the private _stateMachine field on the enemy's runtime type. A missing field, a
        /// missing machine or no running state gives null through the ?. chain instead of throwing.
        /// The result is the state's type name, which the tests compare with nameof.
        /// </summary>
        static string State(Enemy enemy) =>
            (enemy.GetType().GetField("_stateMachine", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(enemy) as StateMachine)
            ?.CurrentlyRunningState?.GetType().Name;

        /// <summary>Runs frame by frame until the enemy's state machine is in the state (or time is up), noting the states seen.</summary>
        static bool RunUntilState(Enemy enemy, string state, float seconds, ISet<string> seen = null) =>
            RunUntil(() => { seen?.Add(State(enemy)); return State(enemy) == state; }, seconds);

        /// <summary>Runs frame by frame until the condition holds (or time is up).</summary>
        static bool RunUntil(System.Func<bool> condition, float seconds)
        {
            // Game time counts up by Time.deltaTime per stepped frame, so 10 seconds at a delta of
            // 1/60 is about 600 frames. The condition is checked before each frame.
            for (float t = 0f; t < seconds; t += Time.deltaTime)
            {
                if (condition()) return true;
                StandIn.Player.Frames(1);
            }
            // One more check after the loop catches a condition that became true on the last frame
            // stepped.
            return condition();
        }

        /// <summary>Hits the boss with its max HP each frame until it dies (some of its states are invulnerable).</summary>
        static void Kill(Enemy boss, ISet<string> seen)
        {
            // Capped at 1200 frames so a boss that never dies ends the loop instead of hanging.
            // Each hit is the boss's whole InitialHP, so any frame in which it can be hurt kills
            // it. States are recorded on every frame, so a death state that runs only briefly
            // still lands in the set.
            for (int i = 0; i < 1200 && !boss._isDead; i++)
            {
                boss.TakeDamage(boss.InitialHP);
                seen.Add(State(boss));
                StandIn.Player.Frames(1);
            }
        }

        /// <summary>
        /// Unlike RunUntil, this advances through the host's "wait 0.25" command, so the condition
        /// is seen only every quarter second. For example, 10 seconds allow 40 checks plus the
        /// final one.
        /// </summary>
        static bool WaitFor(System.Func<bool> condition, float seconds)
        {
            for (float t = 0f; t < seconds && !condition(); t += 0.25f) TestGame.Run("wait 0.25");
            return condition();
        }

        [Fact]
        public void ApacheJoeFightFromTheDebugSkipHitsThePlayerAndEndsInTheWinWithHisArtifacts()
        {
            // Page 1 is the second stage, and Apache Joe is reached without a prefab swap because
            // he is that stage's own boss.
            StartStage(1);
            var boss = SkipToBoss();
            Assert.IsType<ApacheJoeBoss>(boss);
            // The screen dump is taken 4.5 seconds into the fight and checked for the fight music,
            // the boss's name and the boss HP bar.
            string fight = TestGame.Run("wait 4.5", "screen");
            Assert.Contains("~ BGM plays \"Renfield - Ruined Souls\"", fight);
            Assert.Contains("\"Apache Joe\"", fight);
            Assert.Contains("[bar Boss HP = ", fight);

            var seen = new HashSet<string>();
            // No invincibility here, so once the knives state has run, the player's HP must drop
            // within 10 seconds to show the fight lands hits.
            Assert.True(RunUntilState(boss, nameof(ApacheJoeKnivesThrowState), 10f, seen));
            Assert.True(WaitFor(() => GameplayManager.Services.CurrentHP < 100f, 10f));

            // The states seen before and during the kill share one set, so the death state is
            // found wherever it shows up.
            Kill(boss, seen);
            Assert.Contains(nameof(ApacheJoeDeathState), seen);
            Assert.Contains("~ BGM plays \"Renfield - Victory\"", TestGame.Run("wait 3", "screen"));
            // After the kill the camera's orthographic size is expected back at 6, compared to 2
            // decimal places.
            Assert.Equal(6f, Camera.main.orthographicSize, 2);
            // Both outcomes are accepted: artifacts active in the collectibles manager, or a
            // nonzero artifactsCollected count in the run's transient data.
            Assert.True(CollectiblesManager.Services.activeArtifacts.Any() || CurrentRunTransientData.Get().artifactsCollected.Value > 0);
            // The win screen is expected 10 seconds after the kill (3 seconds waited plus 7).
            Assert.Contains("<Win Screen", TestGame.Run("wait 7", "screen"));
        }

        /// <summary>
        /// Each row gives a boss prefab, a state its machine must reach during the fight, and its
        /// death state. Every row is fought on the second stage through SkipToBoss's prefab swap.
        /// </summary>
        [Theory]
        [InlineData("ChrisMarcos", nameof(ChrisMarcosKnockState), nameof(ChrisMarcosDeathState))]
        [InlineData("GigaLupus", nameof(GigaLupusGrenadeState), nameof(GigaLupusDeathState))]
        [InlineData("TeddyLobo", nameof(TeddyLoboFiringState), nameof(TeddyLoboDeathState))]
        [InlineData("VampireHunter", nameof(VampireHunterAxeBoomerangState), nameof(VampireHunterDeathState))]
        [InlineData("VanHelsing", nameof(VanHelsingEnflamedState), nameof(VanHelsingDeathState))]
        [InlineData("EllaLobo", nameof(EllaLoboLaughState), nameof(EllaLoboDeathState))]
        [InlineData("Dracula", nameof(DraculaEnergyBeamState), nameof(DraculaDeathState))]
        public void ABossStateMachineReachesItsAttackAndItsDeath(string bossPrefab, string attackState, string deathState)
        {
            StartStage(1);
            // Invincibility keeps the player alive for up to 40 seconds while the machine works
            // toward the attack.
            GameplayManager.Services.IncrementInvincibilityCounter();
            var boss = SkipToBoss(bossPrefab);
            var seen = new HashSet<string>();
            // On failure the message lists every state seen, showing where the machine stalled.
            Assert.True(RunUntilState(boss, attackState, 40f, seen), string.Join(", ", seen));
            Kill(boss, seen);
            Assert.Contains(deathState, seen);
            // Two frames after the kill the machine must still be in the death state, so nothing
            // switched it out. The level must then report the win within one second.
            StandIn.Player.Frames(2);
            Assert.Equal(deathState, State(boss));
            Assert.True(WaitFor(() => LevelManager.Services.IsWin, 1f));
        }

        [Fact]
        public void DraculasFamiliarsShareTheirHpAndOnceHurtJumpToTheCenterToFireASpiralTogether()
        {
            StartStage(1);
            GameplayManager.Services.IncrementInvincibilityCounter();
            // The DraculaFamiliars prefab's Enemy is an orchestrator over three familiars, and its
            // InitialHP must equal their summed InitialHP.
            var orchestrator = (DraculaFamiliarsBossOrchestrator)SkipToBoss("DraculaFamiliars");
            var familiars = orchestrator.ActiveEnemies().ToList();
            Assert.Equal(3, familiars.Count);
            Assert.Equal(familiars.Sum(f => f.InitialHP), orchestrator.InitialHP);

            // One familiar dies and another loses 35% of its max. The orchestrator's HP must then
            // equal the sum of the two still alive, so the dead one adds nothing.
            familiars[0].Die();
            familiars[1].TakeDamage(familiars[1].InitialHP * 0.35f);
            Assert.Equal(familiars[1].HP + familiars[2].HP, orchestrator.HP);
            // The hurt familiar is set to 40% HP with attackCounter 2, and the player stands on
            // it. Under these conditions the orchestrator is expected to enter its spiral attack
            // within 10 seconds.
            familiars[1].HP = familiars[1].InitialHP * 0.4f;
            familiars[1].attackCounter = 2;
            CharacterController.Services.transform.position = familiars[1].transform.position;
            Assert.True(RunUntilState(orchestrator, nameof(DraculaFamiliarsBossOrchestratorSpiralAttackState), 10f));

            // Killing every familiar still active must put the orchestrator into its death state
            // with no frame stepped in between, and the win screen must follow within 10 seconds.
            foreach (var familiar in orchestrator.ActiveEnemies().ToList()) familiar.Die();
            Assert.Equal(nameof(DraculaFamiliarsBossOrchestratorDeathState), State(orchestrator));
            Assert.Contains("<Win Screen", TestGame.Run("wait 10", "screen"));
        }

        /// <summary>A familiar's code waits for its clips' events: the jump back's EnableCanAttack (it runs and attacks again),
        /// the dodge's DisableDodge (the weapons hurt it again). A dodge during the jump back, or a whirlwind during the dodge,
        /// waits for the familiar to be back in Walk.</summary>
        [Fact]
        public void AFamiliarDodgingInItsJumpBackOrWhirlingInItsDodgeRunsAttacksAndTakesDamageAgainAfterTheClip()
        {
            StartStage(1);
            GameplayManager.Services.IncrementInvincibilityCounter();
            var familiars = ((DraculaFamiliarsBossOrchestrator)SkipToBoss("DraculaFamiliars")).ActiveEnemies().ToList();
            DraculaFamiliarBoss jumper = familiars[0], dodger = familiars[1];
            // Checks the name of the animator's current state on layer 0 only.
            bool Plays(Enemy familiar, string clip) => familiar.Animator.GetCurrentAnimatorStateInfo(0).IsName(clip);

            // The player stands on the jumper so it attacks, and the test then waits for its
            // jump-back clip.
            CharacterController.Services.transform.position = jumper.transform.position;
            Assert.True(RunUntil(() => Plays(jumper, "DraculaFamiliar_JumpBack"), 10f));
            // A dodge is given during the jump back. Once the other familiar walks, it gets a
            // dodge and is made to attack at once, which puts a whirlwind inside its dodge.
            jumper.EnableDodge();
            Assert.True(RunUntil(() => Plays(dodger, "Walk"), 10f));
            dodger.EnableDodge();
            dodger.Attack();

            var whirled = new HashSet<Enemy>();
            // Each familiar must be seen whirling with hasDodge already cleared, so the whirlwind
            // ran only after the dodge ended. The set keeps one entry per familiar however many
            // frames match.
            Assert.True(RunUntil(() =>
            {
                foreach (var familiar in new[] { jumper, dodger })
                    if (Plays(familiar, "DraculaFamiliar_Whirlwind") && !familiar.hasDodge) whirled.Add(familiar);
                return whirled.Count == 2;
            }, 15f));
            // Finally both dodges must be off and the jumper back in Walk.
            Assert.True(RunUntil(() => !dodger.hasDodge && !jumper.hasDodge && Plays(jumper, "Walk"), 10f));
        }

        /// <summary>The familiars' orchestrator only holds their HP together: a weapon of the player's around its point hurts
        /// the familiars it reaches, never the orchestrator itself, whose HP stays the familiars' total.</summary>
        [Fact]
        public void APlayersWeaponAtTheFamiliarsCenterHurtsTheFamiliarsButNeverTheirOrchestrator()
        {
            StartStage(1);
            GameplayManager.Services.IncrementInvincibilityCounter();
            var orchestrator = (DraculaFamiliarsBossOrchestrator)SkipToBoss("DraculaFamiliars");
            var familiars = orchestrator.ActiveEnemies().ToList();
            // Dark Aura is found by name among all weapon data and equipped. The player is then
            // put on the orchestrator's point.
            WeaponManager.Services.AddOrUpgradeWeapon(WeaponDataContainer.AllData.First(d => d.WeaponName == "Dark Aura"));
            CharacterController.Services.transform.position = orchestrator.transform.position;

            // apart tracks the largest gap seen over 6 seconds between the orchestrator's HP and
            // the familiars' summed HP. It must stay 0 to 2 decimal places while the sum falls
            // below the starting total.
            float apart = 0f;
            for (float t = 0f; t < 6f; t += Time.deltaTime)
            {
                StandIn.Player.Frames(1);
                apart = Mathf.Max(apart, Mathf.Abs(orchestrator.HP - familiars.Sum(f => f.HP)));
            }
            Assert.True(familiars.Sum(f => f.HP) < orchestrator.InitialHP);
            Assert.Equal(0f, apart, 2);
        }

        /// <summary>The familiars' local avoidance keeps each clear of the others: put on one point (as the spiral leaves
        /// them), they part within a second and close on a standing player side by side.</summary>
        [Fact]
        public void DraculasFamiliarsCloseOnAStandingPlayerSideBySide()
        {
            StartStage(1);
            GameplayManager.Services.IncrementInvincibilityCounter();
            var familiars = ((DraculaFamiliarsBossOrchestrator)SkipToBoss("DraculaFamiliars")).ActiveEnemies().ToList();
            var player = CharacterController.Services.transform;

            // All three familiars are stacked 4 units above the player, and one second passes
            // before the 6-second measurement.
            foreach (var familiar in familiars) familiar.transform.position = player.position + new Vector3(0f, 4f);
            TestGame.Run("wait 1");
            float nearest = float.PositiveInfinity;
            var closest = new float[] { float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity };
            for (float t = 0f; t < 6f; t += Time.deltaTime)
            {
                StandIn.Player.Frames(1);
                for (int i = 0; i < 3; i++)
                {
                    // The modulo gives the pairs (0,1), (1,2) and (2,0), so every pair of the
                    // three is measured. nearest is the smallest gap between any two familiars,
                    // and closest[i] is each familiar's nearest approach to the player.
                    nearest = Mathf.Min(nearest, Vector2.Distance(familiars[i].transform.position, familiars[(i + 1) % 3].transform.position));
                    closest[i] = Mathf.Min(closest[i], Vector2.Distance(familiars[i].transform.position, player.position));
                }
            }
            // Over the whole run no two familiars may come within 0.5 units of each other, and
            // each must get within 2 units of the player.
            Assert.True(nearest > 0.5f, $"two familiars {nearest} apart");
            Assert.All(closest, distance => Assert.InRange(distance, 0f, 2f));
        }

        [Fact]
        public void TeddyLoboStopsShortOfAStandingPlayerSoHisJumpBackCarriesHimAwayFromThem()
        {
            StartStage(1);
            GameplayManager.Services.IncrementInvincibilityCounter();
            var boss = SkipToBoss("TeddyLobo");
            var player = CharacterController.Services.transform;
            float Distance() => Vector2.Distance(boss.transform.position, player.position);

            // Waits for the movement state with the path's end reached, where Teddy has stopped.
            // His gap to the player must then be between 0.15 and 0.3.
            Assert.True(RunUntil(() => State(boss) == nameof(TeddyLoboMovementState) && boss.AIPath.reachedEndOfPath, 10f));
            float before = Distance();
            Assert.InRange(before, 0.15f, 0.3f);
            // A hit of 20% of his HP must switch him to the jump back at once. When it ends,
            // within 2 seconds, he must be more than 0.4 units farther from the player than
            // before; from 0.2, for example, that means over 0.6.
            boss.TakeDamage(boss.InitialHP * 0.2f);
            Assert.Equal(nameof(TeddyLoboJumpBackState), State(boss));
            Assert.True(RunUntil(() => State(boss) != nameof(TeddyLoboJumpBackState), 2f));
            Assert.True(Distance() > before + 0.4f, $"{before} -> {Distance()}");
        }

        [Fact]
        public void TheParadeFloatHurtsAPlayerInItsWayAndBelowHalfItsHpEntersItsSecondPhase()
        {
            // Page 0, the first stage, whose own boss is the parade float, so no prefab swap is
            // made.
            StartStage(0);
            GameplayManager.Services.IncrementInvincibilityCounter();
            var boss = (ParadeFloatBoss)SkipToBoss();
            // Invincibility covers only the skip and is then removed so the float's contact can
            // hurt the player.
            GameplayManager.Services.DecrementInvincibilityCounter();
            Assert.Equal(3f, boss.FireRate);
            // The current wave is read by reflection from EnemyManager's private _currentWaveData
            // and compared by asset name.
            var wave = typeof(EnemyManager).GetField("_currentWaveData", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.Equal("French Quarter Wave 2", ((Object)wave.GetValue(EnemyManager.Services)).name);

            // With the float on the player, the HP must drop within 3 seconds by exactly one
            // ContactDamage from 100, so only a single contact hit counts.
            boss.transform.position = CharacterController.Services.transform.position;
            Assert.True(WaitFor(() => GameplayManager.Services.CurrentHP < 100f, 3f));
            Assert.Equal(100f - boss.ContactDamage, GameplayManager.Services.CurrentHP, 3);

            // At 49% HP, just under half, two frames must be enough for the second phase: the fire
            // rate goes from 3 to 4.5 and the wave moves to Wave 3.
            boss.HP = boss.InitialHP * 0.49f;
            TestGame.Run("frames 2");
            Assert.Equal(4.5f, boss.FireRate, 3);
            Assert.Equal("French Quarter Wave 3", ((Object)wave.GetValue(EnemyManager.Services)).name);
        }

        [Fact]
        public void ChrisMarcosRunsAQuarterFasterBelowHalfHisHp()
        {
            StartStage(1);
            GameplayManager.Services.IncrementInvincibilityCounter();
            var boss = SkipToBoss("ChrisMarcos");
            // The speed before the drop is the base for comparison: a finalSpeed of 4 must become
            // 5 at 49% HP.
            float speed = boss.finalSpeed;
            boss.HP = boss.InitialHP * 0.49f;
            TestGame.Run("frames 2");
            Assert.Equal(speed * 1.25f, boss.finalSpeed, 3);
        }

        [Fact]
        public void EllaLobosBodyguardsHalveHerDamageAndFallingSendThemRunningThenRapidFiringUntilNoneLeft()
        {
            StartStage(1);
            GameplayManager.Services.IncrementInvincibilityCounter();
            var ella = (EllaLoboBoss)SkipToBoss("EllaLobo");
            // Once she is idle, she must have 8 bodyguards and a TakeDamageAdditionalPercent of
            // -0.5. Her guards must stand 1 to 2 units from her.
            Assert.True(RunUntilState(ella, nameof(EllaLoboIdleState), 3f));
            Assert.Equal(8, ella.GetActiveBodyGuardCount());
            Assert.Equal(-0.5f, ella.TakeDamageAdditionalPercent, 3);
            var guards = EnemyManager.Services.EnemiesAlive.OfType<LoboBodyguard>().ToList();
            Assert.Equal(8, guards.Count);
            Assert.All(guards, g => Assert.InRange(Vector2.Distance(g.transform.position, ella.transform.position), 1f, 2f));

            // Two guards dying must put her in the retreat state at once, with no frame stepped.
            // When she is idle again, every remaining guard must be in rapid fire.
            guards[0].Die();
            guards[1].Die();
            Assert.Equal(nameof(EllaLoboRetreatWithBodyguardsState), State(ella));
            Assert.True(RunUntilState(ella, nameof(EllaLoboIdleState), 20f));
            Assert.All(guards.Skip(2), g => Assert.Equal(nameof(LoboBodyguardShootRapidState), State(g)));

            // With every guard dead the modifier returns to 0, and she must move again within 5
            // seconds.
            foreach (var guard in guards.Skip(2)) guard.Die();
            Assert.Equal(0f, ella.TakeDamageAdditionalPercent, 3);
            Assert.True(RunUntilState(ella, nameof(EllaLoboMovementState), 5f));
        }

        [Fact]
        public void ABossHitIsScaledByTheBossDamageMultiplierAndTeddyLoboHitsTwiceAsHardBelowAQuarterHp()
        {
            StartStage(1);
            // No invincibility here, so TakeDamage returns the damage applied. With
            // BossDamageMultiplier 0.5, a Teddy hit of 20 comes out as 10.
            var teddy = (TeddyLoboBoss)SkipToBoss("TeddyLobo");
            var player = CharacterController.Services;
            var gameplay = GameplayManager.Services;
            gameplay.BossDamageMultiplier = 0.5f;
            Assert.Equal(0.5f * teddy.Damage, player.TakeDamage(teddy, teddy.Damage), 3);

            TestGame.Run("wait 1");
            // The thug is the prefab's Enemy component, used only as the damage source. Its 10
            // must come through unscaled.
            var thug = SceneKit.Asset<GameObject>("BatonThug").GetComponent<Enemy>();
            Assert.Equal(10f, player.TakeDamage(thug, 10f), 3);

            Assert.Equal(1f, teddy.LungeWeapon.DamageMultiplier);
            // At 20% HP, below a quarter, both the lunge and the rifle go from a DamageMultiplier
            // of 1 to 2.
            teddy.HP = teddy.InitialHP * 0.2f;
            Assert.Equal(2f, teddy.LungeWeapon.DamageMultiplier);
            Assert.Equal(2f, teddy.AssaultRifle.DamageMultiplier);
        }
    }
}
