/*
 * Checks room behaviour in the stage scene by driving the game through TestGame commands and
 * reading the game's manager singletons. The helpers build on one another: StartRun reaches the
 * first stage, WaitFor advances the game half a second per poll, and EndEnemies and ClearWave end
 * the enemies. WalkTo and WalkThrough steer the player with stick input, while Door, Outward and
 * Beyond find connectors and the neighbouring room by grid coordinates. ReachExtractionRoom and
 * TakeVictim chain these helpers to set up the extraction tests, so they only work once StartRun
 * has loaded a stage. Most checks read the text that the "screen" command returns, and one test
 * builds a bare physics scene through StandIn.Player instead of the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Weapons;
using NoxCodex;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Tests
{
    /// <summary>The stage's rooms: their clearing, gates and connectors, the progress gauge; the extraction room's victim and
    /// the save and kill routes with their countdown; the challenge rooms' modifiers, hazards and rewards. Enemies are ended
    /// without their death bonus (Die(false)), so no EXP comes and the level-up screen stays shut.</summary>
    public class RoomTests
    {
        /// <summary>
        /// This is evaluated on every access rather than cached, so each helper reads whatever
        /// LevelManager.Services holds at that moment, including after a new run has loaded its
        /// scene.
        /// </summary>
        static LevelManager Level => LevelManager.Services;

        /// <summary>From the title to the first stage with Renfield, as the player gets there.</summary>
        static void StartRun()
        {
            // Writes a save with both victim tutorial flags already set. keepSave: true makes the
            // run start from that file.
            TestGame.WriteSave(@"{ ""hasDoneVictimTutorialPhaseOne"": true, ""hasDoneVictimTutorial"": true }");
            TestGame.Start(keepSave: true);
            TestGame.ToTitle();
            // The first Submit takes the default character from character select and the second
            // takes the first stage (compare RunSetupTests). The five frames let the stage scene
            // come up before any helper reads it.
            TestGame.Run("click NewGame", "wait 3", "press Submit", "press Submit", "frames 5");
        }

        /// <summary>Runs the game half a second at a time until the condition holds (or time is up).</summary>
        static bool WaitFor(Func<bool> condition, float seconds = 60f)
        {
            // The condition is checked before each half-second step, so the default of 60 s allows
            // up to 120 steps. The final call is returned so that a condition which becomes true
            // on the last step still counts. When the loop exits early, the condition runs once
            // more at the return, so side effects in the lambdas that callers pass (EndEnemies,
            // KillAllEnemies) run an extra time.
            for (float t = 0f; t < seconds && !condition(); t += 0.5f) TestGame.Run("wait 0.5");
            return condition();
        }

        /// <summary>
        /// Iterates over a copy of EnemiesAlive, so enemies that leave the live set while dying
        /// cannot disturb the loop.
        /// </summary>
        static void EndEnemies()
        {
            foreach (var enemy in EnemyManager.Services.EnemiesAlive.ToList()) enemy.Die(false);
        }

        /// <summary>Ends the room's wave, as the game's debug kill does (its enemies and what is left of its pool), and waits
        /// for the room's clear.</summary>
        static void ClearWave()
        {
            bool cleared = false;
            void OnCleared() => cleared = true;
            // The listener goes on before anything is killed, so a clear that fires during the
            // first poll still sets the flag.
            GameplayManager.Services.OnRoomCleared.AddListener(OnCleared);
            Assert.True(WaitFor(() =>
            {
                // Calls KillAllEnemies again on every poll until the clear arrives, because the
                // wave can bring more enemies between polls. With 10 s this is at most 20
                // half-second steps before the assert fails.
                if (!cleared) EnemyManager.Services.KillAllEnemies(0f, true);
                return cleared;
            }, 10f));
            // Detaches the local handler so later clears in the same run no longer write to this
            // call's flag.
            GameplayManager.Services.OnRoomCleared.RemoveListener(OnCleared);
        }

        /// <summary>Walks the player, by the stick, onto a point (or until the room changes).</summary>
        static void WalkTo(Vector2 target)
        {
            var room = Level.CurrentRoom;
            // Stops as soon as the current room changes, which lets WalkThrough end its outward
            // leg once a gate takes over. The walk is capped at 900 stick commands.
            for (int i = 0; i < 900 && Level.CurrentRoom == room; i++)
            {
                Vector2 offset = target - (Vector2)CharacterController.Services.transform.position;
                if (offset.magnitude < 0.3f) break;
                // Invariant formatting keeps a decimal point in the command (for example "move 0.6
                // -0.8"), whatever the machine's culture.
                TestGame.Run(FormattableString.Invariant($"move {offset.normalized.x} {offset.normalized.y}"));
            }
            // Releases the stick so the player does not keep drifting after arriving.
            TestGame.Run("move 0 0");
        }

        /// <summary>
        /// Any side other than Top, Bottom or Left falls through to the right connector.
        /// </summary>
        static Transform Door(string side) => side switch
        {
            "Top" => Level.CurrentRoom.TopConnectorPosition,
            "Bottom" => Level.CurrentRoom.BottomConnectorPosition,
            "Left" => Level.CurrentRoom.LeftConnectorPosition,
            _ => Level.CurrentRoom.RightConnectorPosition
        };

        /// <summary>
        /// The unit vector that points out of the room through each side. Beyond rounds it to the
        /// grid step between rooms.
        /// </summary>
        static Vector2 Outward(string side) => side switch
        {
            "Top" => Vector2.up, "Bottom" => Vector2.down, "Left" => Vector2.left, _ => Vector2.right
        };

        /// <summary>Walks out of the current room through a door into the room beyond (its gate then walks the player in).</summary>
        internal static void WalkThrough(string side, bool settle = true)
        {
            // The player first lines up 1.5 units inside the door and then walks 3 units past it,
            // so the second leg crosses the connector straight on. For the Top door at (0, 7.5),
            // the legs end at (0, 6) and at (0, 10.5). The second leg usually stops early because
            // the room changes.
            Vector2 door = Door(side).position;
            WalkTo(door - Outward(side) * 1.5f);
            WalkTo(door + Outward(side) * 3f);
            // One second gives the gate time to walk the player into the new room. Callers that
            // must check state right after the crossing pass settle: false.
            if (settle) TestGame.Run("wait 1");
        }

        /// <summary>The room generated beyond a door of the current room (null when that side has none).</summary>
        static RoomSegments Beyond(string side) => Level.GetComponentsInChildren<RoomSegments>()
            .SingleOrDefault(r => r.Coordinates == Level.CurrentRoom.Coordinates + Vector2Int.RoundToInt(Outward(side)) && r != Level.PreviousRoom);

        /// <summary>A door of the current room with a room generated beyond it.</summary>
        internal static string AnyWayOn() => new[] { "Top", "Left", "Right", "Bottom" }.First(s => Beyond(s) != null);

        /// <summary>Into the extraction room, in a run that counts two rooms cleared already: the first room and the next
        /// are cleared on the way.</summary>
        static void ReachExtractionRoom()
        {
            StartRun();
            // Starts three short of the extraction requirement. The asserts below check that the
            // room reached after two more walks is the extraction room.
            Level.RoomCount = Level.Data.ExtractionRoomRequirement - 3;
            ClearWave();
            // Forces the first room beyond to Normal so that no challenge-room modifiers apply on
            // the way.
            Beyond("Top").Type = RoomSegments.RoomType.Normal;
            WalkThrough("Top");
            ClearWave();
            // The second door is whichever side has a room generated beyond it, because the layout
            // past the first step is not fixed by this code.
            string door = AnyWayOn();
            Assert.True(Beyond(door).isExtractionRoom);
            WalkThrough(door);
            Assert.True(Level.CurrentRoom.isExtractionRoom);
        }

        /// <summary>Clears the extraction room's wave, walks to its victim and takes it.</summary>
        static void TakeVictim()
        {
            ClearWave();
            // In the extraction room, ending the wave alone leaves the status at NotCleared. The
            // room only clears when the victim is taken, as the victim test shows.
            Assert.Equal(LevelManager.RoomStatus.NotCleared, Level.RoomClearStatus);
            // Stands one unit to the right of the victim's center, close enough for the grab input
            // to reach it.
            WalkTo(Level.SpawnedVictim.CenterPosition + Vector3.right);
            TestGame.Run("press GrabVictim", "frames 2");
            Assert.True(Level.isCarryingVictim);
        }

        /// <summary>The extraction room's exit of the save route, or of the kill route.</summary>
        static string Exit(bool save) => new[] { "Top", "Bottom", "Left", "Right" }
            .First(s => Door(s) != null && Door(s).GetComponent<RoomConnectors>().IsExtractionPoint() && Door(s).GetComponent<RoomConnectors>().IsSavePath() == save);

        static float Speed => GameplayManager.Services.PlayerMovementSpeed;
        /// <summary>
        /// Reads the recharge time of the first Weapon found, inactive ones included, so the value
        /// depends on which weapon the search returns first.
        /// </summary>
        static float Cooldown => Object.FindObjectsOfType<Weapon>(true).First().RechargeTime;

        [Fact]
        public void ClearingTheFirstRoomPlaysARoomClearLineWithItsCaptionOpensItsDoorsAndWalkingThroughOneEntersTheNextRoomWhoseGaugeFills()
        {
            StartRun();
            // While the wave runs, walking up for a second leaves a shut gate listed at the top
            // edge, (0.0, 7.5).
            Assert.Contains("* Gate Top (0.0, 7.5)", TestGame.Run("move 0 1", "wait 1", "move 0 0", "screen"));
            var start = Level.CurrentRoom;

            // Ends enemies on each poll until the room progress bar moves off 0%.
            Assert.True(WaitFor(() =>
            {
                EndEnemies();
                return !TestGame.Run("screen").Contains("[bar Room Progress = 0%]");
            }));
            ClearWave();
            // Removing carriage returns lets the two-line expectations below match whatever line
            // endings the listing uses.
            string cleared = TestGame.Run("screen").Replace("\r", "");
            // The caption and the voice line's name appear on consecutive lines of the listing.
            Assert.Contains("\"Area clear!\"\n  \"GTL Room Clear 1\"", cleared);
            Assert.Contains("~ Voice plays \"GTL Room Clear 1\"", cleared);
            // Once the room is clear, no gate is listed and the TopConnector stands where the gate
            // was.
            Assert.DoesNotContain("* Gate", cleared);
            Assert.Contains("* TopConnector (0.0, 7.5)", cleared);

            // The type is set before walking through so the next room arrives as a plain Normal
            // room.
            Beyond("Top").Type = RoomSegments.RoomType.Normal;
            WalkThrough("Top");
            Assert.NotEqual(start, Level.CurrentRoom);
            // After one walk from the start room, RoomCount reads 1.
            Assert.Equal(1, Level.RoomCount);
            Assert.Equal(LevelManager.RoomStatus.NotCleared, Level.RoomClearStatus);
            Assert.Contains("[bar Room Progress = 0%]", TestGame.Run("screen"));
            // The new room's gauge starts at 0% and rises as its enemies are ended.
            Assert.True(WaitFor(() =>
            {
                EndEnemies();
                return !TestGame.Run("screen").Contains("[bar Room Progress = 0%]");
            }));
        }

        [Fact]
        public void ARoomClearsOnlyOnceItsPoolIsSpentAndNoEnemyIsLeft()
        {
            StartRun();
            var enemies = EnemyManager.Services;
            // Waits for the wave's first spawn before ending anything, so the pool has started to
            // be drawn from.
            Assert.True(WaitFor(() => enemies.EnemiesAlive.Any()));
            EndEnemies();
            TestGame.Run("wait 0.5");
            // With every spawned enemy gone, the pool still holds enemies, and the room stays
            // uncleared.
            Assert.True(enemies.HasEnemiesLeftToSpawn());
            Assert.Equal(LevelManager.RoomStatus.NotCleared, Level.RoomClearStatus);

            Assert.True(WaitFor(() =>
            {
                // Skip(1) spares one enemy on each poll while the rest are ended, until the pool
                // has nothing left to spawn.
                foreach (var enemy in enemies.EnemiesAlive.Skip(1).ToList()) enemy.Die(false);
                return !enemies.HasEnemiesLeftToSpawn();
            }));
            TestGame.Run("wait 1");
            // With the pool spent, a single live enemy is enough to keep the room uncleared.
            Assert.Single(enemies.EnemiesAlive);
            Assert.Equal(LevelManager.RoomStatus.NotCleared, Level.RoomClearStatus);

            EndEnemies();
            TestGame.Run("wait 0.5");
            // Ending the last enemy once the pool is spent clears the room within half a second.
            Assert.Equal(LevelManager.RoomStatus.Cleared, Level.RoomClearStatus);
        }

        [Fact]
        public void WallsAndShutGatesHoldThePlayerAndTheEnemiesUntilTheRoomIsClearedThenTheConnectorLeadsOnAndTheGateBehindStaysShut()
        {
            StartRun();
            var start = Level.CurrentRoom;
            var player = CharacterController.Services.transform;
            // Three seconds of walking down stops the player against the bottom wall, at y between
            // -6.5 and -6.4.
            TestGame.Run("move 0 -1", "wait 3");
            Assert.InRange(player.position.y, -6.5f, -6.4f);

            // The room beyond is made Normal before any crossing can happen, because the stick
            // stays held up for the rest of the test.
            Beyond("Top").Type = RoomSegments.RoomType.Normal;
            TestGame.Run("move 0 1", "wait 5");
            // Five seconds of walking up stop at y between 6.4 and 6.5, held by the shut gate
            // while the wave runs. The enemies are also held inside |x| < 12 and |y| < 7.
            Assert.InRange(player.position.y, 6.4f, 6.5f);
            Assert.Equal(start, Level.CurrentRoom);
            Assert.NotEmpty(EnemyManager.Services.EnemiesAlive);
            Assert.All(EnemyManager.Services.EnemiesAlive, e => Assert.True(Mathf.Abs(e.transform.position.x) < 12f && Mathf.Abs(e.transform.position.y) < 7f));

            ClearWave();
            // The stick is still held up from the earlier move command, so the clear lets the
            // player walk through the top connector into the next room before the stick is
            // released.
            TestGame.Run("wait 0.5", "move 0 0", "wait 1");
            var room = Level.CurrentRoom;
            Assert.NotEqual(start, room);
            Assert.Equal(start, Level.PreviousRoom);
            Assert.True(player.position.y > 8f);
            // The gate behind the player is the one sitting on the new room's Bottom connector,
            // matched by position to within 0.01.
            var behind = room.GetComponentsInChildren<RoomGate>().Single(g => (g.transform.position - Door("Bottom").position).magnitude < 0.01f);
            // A collider that is not a trigger is solid, so this gate blocks the way back.
            Assert.False(behind.GetComponent<BoxCollider2D>().isTrigger);
            // The connector just used is switched off in the room that was left.
            Assert.False(start.TopConnectorPosition.GetComponent<BoxCollider2D>().enabled);

            ClearWave();
            TestGame.Run("frames 2");
            // After the second room clears, the gate behind stays enabled while every other gate
            // in the room is disabled.
            Assert.True(behind.GetComponent<BoxCollider2D>().enabled);
            Assert.All(room.GetComponentsInChildren<RoomGate>().Where(g => g != behind), g => Assert.False(g.GetComponent<BoxCollider2D>().enabled));
            // Walking back down for 1.5 s, the listing still shows a Gate at (0.0, 7.5), where the
            // first test found the start room's TopConnector.
            Assert.Contains("* Gate Top (0.0, 7.5)", TestGame.Run("move 0 -1", "wait 1.5", "move 0 0", "screen"));
        }

        /// <summary>A wall has the last word over a Kinematic body that pushes (an enemy in its chase, as Dracula's familiars):
        /// a Dynamic body it keeps coming into in a corner stays inside both walls.</summary>
        [Fact]
        public void ABodyAKinematicOneKeepsPushingIntoACornerStaysInsideTheWalls()
        {
            StandIn.Player.Reset();
            Rigidbody2D held = null, pusher = null;
            // Makes a circle body without gravity, so only the pusher and the walls move it.
            Rigidbody2D Body(string name, Vector2 position, RigidbodyType2D type, float radius)
            {
                var go = new GameObject(name, typeof(Rigidbody2D), typeof(CircleCollider2D));
                go.transform.position = position;
                go.GetComponent<CircleCollider2D>().radius = radius;
                var body = go.GetComponent<Rigidbody2D>();
                body.bodyType = type;
                body.gravityScale = 0f;
                return body;
            }
            void Wall(string name, Vector2 position, Vector2 size)
            {
                var go = new GameObject(name, typeof(BoxCollider2D));
                go.transform.position = position;
                go.GetComponent<BoxCollider2D>().size = size;
            }
            // The corner is built inside the scene callback, so it exists once LoadScene(0) runs.
            // The right wall spans x 11.5 to 12.5 and the top wall spans y 6.5 to 7.5.
            StandIn.Player.RegisterScene(0, "Corner", () =>
            {
                Wall("Wall Right", new Vector2(12f, 0f), new Vector2(1f, 16f));
                Wall("Wall Top", new Vector2(0f, 7f), new Vector2(26f, 1f));
                // The player circle (radius 0.4) starts with its edges at x 11.4 and y 6.4, just
                // inside both wall faces.
                held = Body("Player", new Vector2(11f, 6f), RigidbodyType2D.Dynamic, 0.4f);
                pusher = Body("Familiar", new Vector2(10.8f, 4f), RigidbodyType2D.Kinematic, 0.8f);
            });
            StandIn.Player.LoadScene(0);

            // Runs three seconds of frames. On each frame the Kinematic pusher moves toward the
            // held body by at most 3 units per second, and it stops moving once it is within 0.2
            // of it.
            for (float t = 0f; t < 3f; t += Time.deltaTime)
            {
                Vector2 to = held.position - pusher.position;
                if (to.magnitude > 0.2f) pusher.MovePosition(pusher.position + Vector2.ClampMagnitude(to, 3f * Time.deltaTime));
                StandIn.Player.Frames(1);
            }
            // The held body must end between the wall faces and the ranges below them: x from 10
            // to 11.5 and y from 5 to 6.5, so it has not been pushed past either wall.
            Assert.InRange(held.position.x, 10f, 11.5f);
            Assert.InRange(held.position.y, 5f, 6.5f);
        }

        [Fact]
        public void TheViewFitsInTheRoomSoWhatTheGamePlacesOnScreenAppearsAndStaysInsideItWhereverThePlayerWalks()
        {
            StartRun();
            static bool Inside(Vector3 p) => Mathf.Abs(p.x) < 12f && Mathf.Abs(p.y) < 7f;
            // The player walks right, then left for longer, then right again, so the view moves
            // across the room before the check.
            TestGame.Run("move 1 0", "wait 5", "move -1 0", "wait 8", "move 1 0", "wait 4", "move 0 0");
            Assert.NotEmpty(EnemyManager.Services.EnemiesAlive);
            Assert.All(EnemyManager.Services.EnemiesAlive, e => Assert.True(Inside(e.transform.position), e.name + " " + e.transform.position));
            // Takes 100 on-screen spawn positions. Each must be found, and each must lie inside
            // the same |x| < 12, |y| < 7 box that the enemies stay in.
            for (int i = 0; i < 100; i++)
            {
                Assert.True(EnemyManager.Services.TryGetRandomSpawnPositionOnScreen(out var spawn));
                Assert.True(Inside(spawn), spawn.ToString());
            }
        }

        [Fact]
        public void TheExtractionRoomsVictimIsPointedAtAndTakenOnceItsWaveIsOverWhichOpensItsRoutes()
        {
            ReachExtractionRoom();
            var victim = Level.SpawnedVictim;
            Assert.Equal("Tourist Victim", victim.VictimData.name);
            Assert.Contains("* Victim Arrow", TestGame.Run("screen"));
            // Entering the room marks the Tourist as discovered in the persistent stats.
            Assert.True(GameplayManager.GetPlayerPersistenceStats().GetVictimHasDiscover(VictimId.TOURIST));

            // The gates are collected before the clear so the same set can be checked before and
            // after the victim is taken.
            var gates = Level.CurrentRoom.GetComponentsInChildren<RoomGate>();
            ClearWave();
            Assert.Equal(LevelManager.RoomStatus.NotCleared, Level.RoomClearStatus);
            // Once the wave is over, every gate is still enabled until the victim is taken.
            Assert.All(gates, g => Assert.True(g.GetComponent<BoxCollider2D>().enabled));

            WalkTo(victim.CenterPosition + Vector3.right);
            // The pointer arrow is gone from the listing once the player stands beside the victim.
            Assert.DoesNotContain("* Victim Arrow", TestGame.Run("screen"));
            string taken = TestGame.Run("press GrabVictim", "frames 2", "screen");
            Assert.True(victim.IsCarried);
            // Taking the victim is what clears the room. It also starts a countdown shown as 3:00.
            Assert.Equal(LevelManager.RoomStatus.Cleared, Level.RoomClearStatus);
            Assert.Contains("\"3:00\"", taken);
            // Exactly one of the gates collected earlier stays enabled after the grab.
            Assert.Single(gates, g => g.GetComponent<BoxCollider2D>().enabled);
            // Only indicators whose visuals are active count. Sorting the sprite names makes the
            // check independent of the order the scene returns them in.
            var icons = Object.FindObjectsOfType<ConnectionVisualIndicator>().Where(i => i.visualsRoot.gameObject.activeInHierarchy).Select(i => i.spriteRenderer.sprite.name);
            Assert.Equal(new[] { "Kill Route Icon", "Save Route Icon" }, icons.OrderBy(n => n));
        }

        [Fact]
        public void TheSaveRouteCountsTheVictimSavedAndAddsARoomWhileTheKillRouteHealsAndGivesAReroll()
        {
            // Each route gets a fresh run, because walking an exit changes the run's state.
            foreach (bool save in new[] { true, false })
            {
                ReachExtractionRoom();
                TakeVictim();
                // The 40 damage takes HP from 100 to 60. The save route leaves it at 60, while the
                // kill route ends at 100.
                CharacterController.Services.TakeDamage(null, 40f);
                var run = CurrentRunTransientData.Get();
                int total = Level.TotalRoomCount, rerolls = run.RerollsRemaining;

                // settle: false lets the checks run right after the crossing.
                WalkThrough(Exit(save), settle: false);
                Assert.Equal(save ? LevelManager.ExtractionPhase.Save : LevelManager.ExtractionPhase.Kill, Level.ExtractionPhaseSelection);
                // The tallies are keyed by "TOURIST". GetValueOrDefault reads 0 for a route that
                // never touched its tally.
                Assert.Equal(save ? 1 : 0, run.victimsSaved.GetValueOrDefault("TOURIST"));
                Assert.Equal(save ? 0 : 1, run.victimsDoomed.GetValueOrDefault("TOURIST"));
                // Saving adds one room to the total, and killing adds one reroll.
                Assert.Equal(total + (save ? 1 : 0), Level.TotalRoomCount);
                Assert.Equal(rerolls + (save ? 0 : 1), run.RerollsRemaining);
                Assert.Equal(save ? 60f : 100f, GameplayManager.Services.CurrentHP, 0);
                Assert.Contains(save ? "~ SFX plays \"VictimSaved\"" : "~ SFX plays \"VictimDoomed\"", TestGame.Run("frames 1", "screen"));
                Assert.True(Level.SpawnedVictim == null);
                // GetRoomType(1) reads Normal after saving and Boss after killing.
                Assert.Equal(save ? LevelManager.RoomType.Normal : LevelManager.RoomType.Boss, Level.GetRoomType(1));
            }
        }

        [Fact]
        public void WhenTheExtractionCountdownRunsOutThePlayerLosesHpEverySecondUntilTheRoomIsCleared()
        {
            ReachExtractionRoom();
            // Shortens the countdown: the 3:00 the grab shows, less 175 s, leaves 180 − 175 = 5 s,
            // which the listing shows as "0:05".
            Level.ExtractionTimerAddition = -175f;
            TakeVictim();
            WalkThrough(Exit(false));
            Assert.Contains("\"0:05\"", TestGame.Run("screen"));

            // No enemy comes or stays: the room stays open, and only the countdown hurts the player.
            EnemyManager.Services.ToggleSpawning(false);
            // Ends any enemies on each poll until the countdown has run out, within 10 s.
            Assert.True(WaitFor(() =>
            {
                EndEnemies();
                return Level.TimerHasElapsed;
            }, 10f));
            TestGame.Run("frames 2");

            float hp = GameplayManager.Services.CurrentHP;
            // Over three seconds of the countdown's damage, the loss must be at least 10 and a
            // multiple of 5.
            string danger = TestGame.Run("wait 3", "screen");
            Assert.Contains("\"You are now taking damage over time\"", danger);
            float lost = hp - GameplayManager.Services.CurrentHP;
            Assert.True(lost >= 10f && lost % 5f == 0f, $"lost {lost}");
            // The Dream Effect material's _Intensity is 1 while the damage runs and returns to 0
            // once the room is cleared.
            var dream = Host.SceneKit.Asset<Material>("Dream Effect");
            Assert.Equal(1f, dream.GetFloat("_Intensity"));

            ClearWave();
            TestGame.Run("wait 1.5");
            Assert.Equal(LevelManager.RoomStatus.Cleared, Level.RoomClearStatus);
            hp = GameplayManager.Services.CurrentHP;
            // Once the room is cleared, HP stays the same over two more seconds, so the damage has
            // stopped.
            TestGame.Run("wait 2");
            Assert.Equal(hp, GameplayManager.Services.CurrentHP);
            Assert.Equal(0f, dream.GetFloat("_Intensity"));
        }

        [Fact]
        public void AVaultOfValuablesSlowsThePlayerUntilItIsClearedThenPaysOut()
        {
            StartRun();
            ClearWave();
            // Setting the type before the walk makes the next room a vault. The two-second wait
            // lets coins from the first room settle before the count is taken.
            Beyond("Top").Type = RoomSegments.RoomType.VaultOfValuables;
            TestGame.Run("wait 2");
            int coins = CurrentRunTransientData.Get().coinsEarned;

            WalkThrough("Top");
            Assert.Equal(RoomSegments.RoomType.VaultOfValuables, Level.CurrentRoom.Type);
            // Inside the vault, movement speed falls to between 0.6 and 0.8 and power-up drops are
            // disabled once.
            Assert.InRange(Speed, 0.6f, 0.8f);
            Assert.Equal(1, CollectiblesManager.Services.PowerUpDropDisableCounter);

            ClearWave();
            // After the clear, speed is back at 1.5 to three places and drops are enabled again.
            Assert.Equal(1.5f, Speed, 3);
            Assert.Equal(0, CollectiblesManager.Services.PowerUpDropDisableCounter);
            // The payout is at least three lots of 85, so 255 coins above the count taken before
            // entering, arriving within 5 s.
            Assert.True(WaitFor(() => CurrentRunTransientData.Get().coinsEarned >= coins + 3 * 85, 5f));
        }

        [Fact]
        public void EachChallengeRoomsModifiersApplyOnEntryAndUnapplyOnClear()
        {
            StartRun();
            var modifiers = Level.Data.ChallengeRoomModifierContainer;
            // The modifiers are applied directly, not by entering rooms, so the room stat modifier
            // data is read once and checked after each apply and unapply.
            var stats = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierRoom);
            var enemies = EnemyManager.Services;
            // Five values are captured in a fixed order: speed, cooldown, projectile speed, room
            // HP multiplier and the power-up drop disable counter. AssertUndone compares them
            // pairwise to three places.
            float[] Snapshot() => new[] { Speed, Cooldown, stats.ProjectileSpeed, enemies.TotalRoomHpMultiplier, CollectiblesManager.Services.PowerUpDropDisableCounter };
            var before = Snapshot();
            void AssertUndone() => Assert.All(Snapshot().Zip(before), p => Assert.Equal(p.Second, p.First, 3));

            modifiers.ApplyModifiers(RoomSegments.RoomType.FamiliarSummoning);
            // Familiar Summoning adds 0.5 to the weapon cooldown and shows a 1:30 timer.
            Assert.Equal(before[1] + 0.5f, Cooldown, 3);
            Assert.Contains("\"1:30\"", TestGame.Run("frames 1", "screen"));
            modifiers.UnapplyModifiers(RoomSegments.RoomType.FamiliarSummoning);
            AssertUndone();
            // Stops the timer that the Familiar Summoning apply showed before the next room type
            // is tried.
            Level.StopTimer();

            modifiers.ApplyModifiers(RoomSegments.RoomType.VaultOfValuables);
            // The vault takes between 0.2 and 0.4 off movement speed and adds 0.5 to the room HP
            // multiplier.
            Assert.InRange(Speed, before[0] - 0.4f, before[0] - 0.2f);
            Assert.Equal(before[3] + 0.5f, enemies.TotalRoomHpMultiplier, 3);
            Assert.Equal(1, CollectiblesManager.Services.PowerUpDropDisableCounter);
            modifiers.UnapplyModifiers(RoomSegments.RoomType.VaultOfValuables);
            AssertUndone();

            var center = CharacterController.Services.CenterTransform;
            modifiers.ApplyModifiers(RoomSegments.RoomType.EclipsedChamber);
            // Eclipsed Chamber puts an EclipseCurtain under the player and a Lantern Light child
            // under CenterTransform, and it adds one wave.
            Assert.NotNull(CharacterController.Services.GetComponentInChildren<EclipseCurtain>());
            Assert.Contains(center.Cast<Transform>(), t => t.name.StartsWith("Lantern Light"));
            Assert.Equal(1, GameplayManager.Services.AdditionalWaves);
            modifiers.UnapplyModifiers(RoomSegments.RoomType.EclipsedChamber);
            // The curtain and the light are checked 1.1 s after the unapply, not at once.
            TestGame.Run("wait 1.1");
            Assert.Null(CharacterController.Services.GetComponentInChildren<EclipseCurtain>());
            Assert.DoesNotContain(center.Cast<Transform>(), t => t.name.StartsWith("Lantern Light"));
            // AdditionalWaves is set back by hand before the next modifier.
            GameplayManager.Services.AdditionalWaves = 0;

            // The Hall of Survival's timer ends the wave, whatever is left of it; the gauge stays hidden meanwhile.
            modifiers.ApplyModifiers(RoomSegments.RoomType.HallOfSurvival);
            // Hall of Survival lowers projectile speed by 0.25.
            Assert.Equal(before[2] - 0.25f, stats.ProjectileSpeed, 3);
            // The gauge is asked to show, yet it stays out of the listing while this modifier is
            // on.
            GameplayUIManager.Services.RoomProgressGauge_SetActive(true);
            Assert.DoesNotContain("Room Progress", TestGame.Run("screen"));
            // With weapons off and the player invincible, nothing kills the enemies or the player,
            // so the clear within 50 s must come from the timer.
            WeaponManager.Services.DisableWeapons();
            GameplayManager.Services.IncrementInvincibilityCounter();
            Assert.True(WaitFor(() => enemies.EnemiesAlive.Any()));
            Assert.True(WaitFor(() => Level.RoomClearStatus == LevelManager.RoomStatus.Cleared, 50f));
            Assert.True(Level.TimerHasElapsed);
            Assert.Empty(enemies.EnemiesAlive);
            modifiers.UnapplyModifiers(RoomSegments.RoomType.HallOfSurvival);
            // RemoveRoomClearModifiers runs too before AssertUndone compares the snapshot.
            GameplayManager.Services.RemoveRoomClearModifiers();
            AssertUndone();
            // With the modifier gone, the same request shows the gauge again.
            GameplayUIManager.Services.RoomProgressGauge_SetActive(true);
            Assert.Contains("Room Progress", TestGame.Run("screen"));
        }

        /// <summary>Which of the Hazard Room's four hazards is on: the rolling fireball, the off-screen shooters' warnings,
        /// the poison pits, the toxic haze.</summary>
        static string[] HazardsOn() => new[]
        {
            Object.FindObjectOfType<HazardRoom_RollingFireballManager>() != null ? "fireball" : null,
            GameObject.Find("Offscreen Warnings(Clone)") != null ? "shooters" : null,
            Object.FindObjectsOfType<EnemyWeapon>().Any(w => w.name.StartsWith("Poison Pit")) ? "pits" : null,
            Object.FindObjectOfType<ToxicHazeVisuals>() != null ? "haze" : null
        }.Where(h => h != null).ToArray();

        [Fact]
        public void TheRandomModifierAppliesOneOfItsModifiersAndUnappliesThatOne()
        {
            StartRun();
            // Spawning is off so that no enemy objects show up in the hazard checks.
            EnemyManager.Services.ToggleSpawning(false);
            var random = StandIn.Assets.Resolve("Hazard Random Hazard", typeof(ChallengeRoomModifier)) as ChallengeRoomModifier;
            var seen = new HashSet<string>();
            // Twelve rounds: each apply must turn on exactly one hazard, and each unapply, given
            // 1.1 s, must leave none. Across the rounds at least two different hazards must
            // appear.
            for (int i = 0; i < 12; i++)
            {
                random.ApplyModifier();
                TestGame.Run("frames 1");
                string[] on = HazardsOn();
                Assert.Single(on);
                seen.Add(on[0]);
                random.UnapplyModifier();
                TestGame.Run("wait 1.1");
                Assert.Empty(HazardsOn());
            }
            Assert.True(seen.Count >= 2);
        }

        [Fact]
        public void TheHazardsRunTheirCourse()
        {
            StartRun();
            EnemyManager.Services.ToggleSpawning(false);
            ChallengeRoomModifier Modifier(string name) => (ChallengeRoomModifier)StandIn.Assets.Resolve(name, typeof(ChallengeRoomModifier));

            var fireball = Modifier("Hazard Rolling Fireball");
            fireball.ApplyModifier();
            // After 1.5 s the fireball exists. A second later its speed is 4 to two places and it
            // has moved more than 3 units.
            TestGame.Run("wait 1.5");
            var ball = Object.FindObjectOfType<HazardRoom_RollingFireball>();
            Vector3 start = ball.transform.position;
            TestGame.Run("wait 1");
            Assert.Equal(4f, ball.GetComponent<Rigidbody2D>().velocity.magnitude, 2);
            Assert.True((ball.transform.position - start).magnitude > 3f);
            fireball.UnapplyModifier();
            TestGame.Run("wait 1.5");
            Assert.Null(Object.FindObjectOfType<HazardRoom_RollingFireball>());

            var shooters = Modifier("Hazard Offscreen Shooters");
            shooters.ApplyModifier();
            // A "!" warning shows 2.2 s after the apply, and a projectile appears a second after
            // that. The shooters then get 3 s to wind down.
            Assert.Contains("\"!\"", TestGame.Run("wait 2.2", "screen"));
            Assert.Contains("* Offscreen Projectile", TestGame.Run("wait 1", "screen"));
            shooters.UnapplyModifier();
            TestGame.Run("wait 3");

            var pits = Modifier("Hazard Poison Pits");
            pits.ApplyModifier();
            float hp = GameplayManager.Services.CurrentHP;
            // The player walks onto the first Poison Pit found. Within half a second, HP is below
            // the value taken before the walk.
            WalkTo(Object.FindObjectsOfType<EnemyWeapon>().First(w => w.name.StartsWith("Poison Pit")).transform.position);
            TestGame.Run("wait 0.5");
            Assert.True(GameplayManager.Services.CurrentHP < hp);
            pits.UnapplyModifier();
            // Walks back to the middle, away from any pit, before the haze test measures HP.
            WalkTo(Vector2.zero);

            var haze = Modifier("Hazard Toxic Haze");
            haze.ApplyModifier();
            Assert.Contains("* Toxic Haze Cloud", TestGame.Run("screen"));
            hp = GameplayManager.Services.CurrentHP;
            // Over 2.05 s in the haze, HP falls by 4 to one decimal place.
            TestGame.Run("wait 2.05");
            Assert.Equal(hp - 4f, GameplayManager.Services.CurrentHP, 1);
            haze.UnapplyModifier();
            TestGame.Run("wait 1.1");
            Assert.Empty(HazardsOn());
            hp = GameplayManager.Services.CurrentHP;
            TestGame.Run("wait 2");
            // After the unapply and 1.1 s, no hazard remains and HP holds steady for two seconds.
            Assert.Equal(hp, GameplayManager.Services.CurrentHP);
        }
    }
}
