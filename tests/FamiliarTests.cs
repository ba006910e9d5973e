/*
 * Tests familiars in a run started from the title. StartRun can write a save first. QuietRoomWith
 * stops spawning, removes the player's weapons and every enemy, and places idle Baton Thugs with
 * their colliders centered on given points, and Hurt reports an enemy that has lost HP. Familiars
 * are summoned either by RedeemSummonRoom, which applies the timer modifier and the random-summon
 * reward as a cleared room does, or directly through FamiliarManager. Time moves on through the
 * host's wait commands, and Random.InitState fixes the seed wherever the pick is random.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Pawns;
using CalveDex.Weapons;
using UnityEngine;
using Xunit;
using static Host.SceneKit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Familiars: summoned in a run they follow the player and hit enemies; the summon's pick and cap, each action's
    /// choice of target, and the shop's stat upgrades. (The first level-up stops a run in this copy: EXP is kept low.)</summary>
    public class FamiliarTests
    {
        /// <summary>From the title to the first stage with Renfield, as the player gets there.</summary>
        static void StartRun(string save = null)
        {
            if (save != null)
            {
                TestGame.WriteSave(save);
            }
            // The save is kept only when one was written here.
            TestGame.Start(keepSave: save != null);
            TestGame.ToTitle();
            TestGame.Run("click NewGame", "wait 3", "press Submit", "press Submit", "frames 5");
        }

        /// <summary>What a cleared FamiliarSummoning room redeems: its timer modifier ran while it was fought, then its reward.</summary>
        static void RedeemSummonRoom()
        {
            ScriptableObject.CreateInstance<ChallengeRoomModifier_Timer>().ApplyModifier();
            ScriptableObject.CreateInstance<ChallengeRoomReward_RandomFamiliarSummon>().ApplyReward();
        }

        /// <summary>A quiet room (the debug menu's own switches): no waves, no player weapon; then idle Baton Thugs where the test
        /// puts them (their centers at these points), as an idle room spawns them.</summary>
        internal static Enemy[] QuietRoomWith(params Vector2[] centers)
        {
            var enemies = EnemyManager.Services;
            enemies.ToggleSpawning(false);
            WeaponManager.Services.RemoveAllEquippedWeapons();
            // Iterates a ToList copy, so removing enemies from EnemiesAlive inside the loop does
            // not change the sequence being walked. Each removed enemy goes back to the pool.
            foreach (var enemy in enemies.EnemiesAlive.ToList())
            {
                enemies.RemoveEnemy(enemy, true);
                enemies.ReturnToPool(enemy);
            }
            enemies.isIdleOnSpawn = true;
            var thug = Asset<Enemy>("BatonThug");
            // Each spawn point is shifted by the prefab collider's offset so the collider's center
            // lands on the given point. For example, an offset of (0, 0.3) and a center of (1.2,
            // 0.8) spawn at (1.2, 0.5). The array keeps the order of the centers.
            var placed = centers.Select(c => enemies.SpawnNonWaveEnemyAtPosition(c - (Vector2)thug.GetComponent<Collider2D>().offset, thug)).ToArray();
            TestGame.Run("frames 2");
            return placed;
        }

        /// <summary>
        /// Compares with the HP in the enemy's data, so any HP lost counts as hurt.
        /// </summary>
        static bool Hurt(Enemy enemy) => enemy.HP < enemy.Data.HP;

        /// <summary>Runs the game half a second at a time until the condition holds (or time is up).</summary>
        static bool WaitFor(System.Func<bool> condition, float seconds)
        {
            // Checks only every half second of game time, so 3 seconds allow 6 checks plus the
            // final one.
            for (float t = 0f; t < seconds && !condition(); t += 0.5f) TestGame.Run("wait 0.5");
            return condition();
        }

        [Fact]
        public void ASummonedFamiliarFollowsThePlayerAndHitsTheEnemies()
        {
            StartRun();
            WeaponManager.Services.RemoveAllEquippedWeapons();
            // Fixed seed for the random familiar pick.
            Random.InitState(3);
            RedeemSummonRoom();
            var familiar = Object.FindObjectOfType<Familiar>();
            Assert.NotNull(familiar);
            Assert.Contains(familiar.FamiliarData, FamiliarDataContainer.AllData);
            Assert.Equal(1, CurrentRunTransientData.Get().familiarSummoned.Value);

            var player = CharacterController.Services.transform;
            // Moving right for 0.3 seconds leaves the familiar behind. Over the next 1.5 seconds
            // it must close that gap by more than 0.5 units.
            TestGame.Run("move 1 0", "wait 0.3", "move 0 0");
            float gap = Vector2.Distance(familiar.transform.position, player.position);
            TestGame.Run("wait 1.5");
            Assert.True(Vector2.Distance(familiar.transform.position, player.position) < gap - 0.5f);

            // The player is made invincible for the up-to-40-second wait, and the player's weapons
            // were removed earlier, so the hurt enemy was not hit by them.
            GameplayManager.Services.IncrementInvincibilityCounter();
            Assert.True(WaitFor(() => EnemyManager.Services.EnemiesAlive.Any(Hurt), 40f));
        }

        [Fact]
        public void ASummonPicksEachAbsentFamiliarAlikeAndOnceAllFiveAreThereItHealsThem()
        {
            StartRun();
            var manager = FamiliarManager.Services;
            var picked = new List<FamiliarId>();
            manager.FamiliarSpawned += f => picked.Add(f.FamiliarData.Id);
            Random.InitState(7);
            // 500 summons, each followed by DestroyAll, so every summon picks from the full set,
            // and the FamiliarSpawned handler records each pick. With 5 familiars, about 100 picks
            // each are expected, and 70 to 130 is accepted.
            for (int i = 0; i < 500; i++)
            {
                Assert.True(manager.TrySpawnRandomFamiliar());
                manager.DestroyAll();
                TestGame.Run("frames 1");
            }
            Assert.Equal(5, picked.Distinct().Count());
            Assert.All(picked.GroupBy(id => id), g => Assert.InRange(g.Count(), 70, 130));

            picked.Clear();
            // Without destroying, five summons must give five different familiars, never the
            // special-attack werelobo id, and a sixth summon must fail.
            for (int i = 0; i < 5; i++) Assert.True(manager.TrySpawnRandomFamiliar());
            Assert.Equal(5, picked.Distinct().Count());
            Assert.DoesNotContain(FamiliarId.RichardTheWereloboSpecialAttack, picked);
            Assert.False(manager.TrySpawnRandomFamiliar());

            // The owl drops from 70 to 20 after 50 damage. Redeeming a summon room with all five
            // present adds no familiar and raises the owl to 55, a rise of 35, which is half of
            // the 70 it had before the hit.
            var owl = Object.FindObjectsOfType<Familiar>().First(f => f.FamiliarData.Id == FamiliarId.SpiritOwl);
            owl.TakeDamage(null, 50f);
            Assert.Equal(20f, owl.Hp, 3);
            RedeemSummonRoom();
            Assert.Equal(5, Object.FindObjectsOfType<Familiar>().Length);
            Assert.Equal(55f, owl.Hp, 3);
        }

        [Fact]
        public void AMeleeFamiliarHitsWithinItsArcTowardTheEnemyItTurnsToAndNotBeyondItsRadius()
        {
            StartRun();
            // Two thugs sit 1.2 units to either side at y 0.8 and one at x 4. The Shadowcat must
            // hurt exactly one of the near two, the XOR, and not the far one.
            var enemies = QuietRoomWith(new Vector2(1.2f, 0.8f), new Vector2(-1.2f, 0.8f), new Vector2(4f, 0.8f));
            FamiliarManager.Services.SpawnFamiliar(FamiliarId.Shadowcat);
            TestGame.Run("wait 1");
            Assert.True(Hurt(enemies[0]) ^ Hurt(enemies[1]));
            Assert.False(Hurt(enemies[2]));
        }

        [Fact]
        public void ShootingFamiliarsAimAtAnEnemyInTheirSightAndTheToadsHexSweepsOnlyItsSide()
        {
            StartRun();
            // Owl: the target at x 4 must be hurt within 3 seconds and the one at x -8 never. Each
            // familiar is destroyed and a new quiet room is set up before the next.
            var owlTargets = QuietRoomWith(new Vector2(4f, 0.8f), new Vector2(-8f, 0.8f));
            FamiliarManager.Services.SpawnFamiliar(FamiliarId.SpiritOwl);
            Assert.True(WaitFor(() => Hurt(owlTargets[0]), 3f));
            Assert.False(Hurt(owlTargets[1]));
            FamiliarManager.Services.DestroyAll();

            // Chameleon: a target 3.5 units above must be hurt and one 5 units below must not.
            var tongueTargets = QuietRoomWith(new Vector2(0f, 3.5f), new Vector2(0f, -5f));
            FamiliarManager.Services.SpawnFamiliar(FamiliarId.MystiChameleon);
            Assert.True(WaitFor(() => Hurt(tongueTargets[0]), 3f));
            Assert.False(Hurt(tongueTargets[1]));
            FamiliarManager.Services.DestroyAll();

            // Toad: targets at x -1.5 and 1.5 near it and one at x -5, all at y -3. The toad is
            // moved to y -3.3 and the player to y -3.8, and exactly one near target may be hurt
            // while the far one stays whole.
            var hexTargets = QuietRoomWith(new Vector2(-1.5f, -3f), new Vector2(1.5f, -3f), new Vector2(-5f, -3f));
            var toad = FamiliarManager.Services.SpawnFamiliar(FamiliarDataContainer.AllIdToData[FamiliarId.WitchyToad]);
            TestGame.Run("frames 2");
            toad.transform.position = new Vector3(0f, -3.3f, 0f);
            CharacterController.Services.transform.position = new Vector3(0f, -3.8f, 0f);
            Assert.True(WaitFor(() => Hurt(hexTargets[0]) || Hurt(hexTargets[1]), 3f));
            Assert.True(Hurt(hexTargets[0]) ^ Hurt(hexTargets[1]));
            Assert.False(Hurt(hexTargets[2]));
        }

        [Fact]
        public void APackWolfDashesAtAnEnemyWithRichardsSlashNHowlAndHowlsOverIt()
        {
            StartRun();
            // One idle thug at (1.5, -1.2), and Richard's weapon is equipped before the wolf is
            // summoned.
            var target = QuietRoomWith(new Vector2(1.5f, -1.2f))[0];
            EquipSlashNHowl();
            var wolf = FamiliarManager.Services.SpawnFamiliar(Asset<FamiliarData>("Werelobo Pack Wolf"));
            Assert.True(WaitFor(() => Hurt(target), 3f));
            // The wolf's x past 1, near the target's 1.5, shows it dashed over to the target.
            Assert.True(wolf.transform.position.x > 1f);
        }

        /// <summary>Richard's weapon, which his wolves take their dash and howl from: a Slash N Howl whose own attack waits long.</summary>
        static void EquipSlashNHowl()
        {
            // Builds the weapon from a fresh prefab holding a collider, a PlayerWeapon and a
            // SlashNHowlWeapon, and fills its WeaponData through Set on private fields. A recharge
            // time of 100 keeps the weapon's own attack from firing during the test.
            var go = StandIn.Prefabs.Create("Test Slash N Howl", typeof(CircleCollider2D), typeof(PlayerWeapon), typeof(SlashNHowlWeapon));
            var data = ScriptableObject.CreateInstance<WeaponData>()
                .Set("_weaponName", "Slash N Howl").Set("_weaponPrefab", go.GetComponent<SlashNHowlWeapon>())
                .Set("_damage", 10f).Set("_damageSecondary", 10f).Set("_rechargeTime", 100f).Set("_hitTimer", 0.2f)
                .Set("_projectileSpeed", 1f).Set("_duration", 0.3f).Set("_durationSecondary", 0.3f).Set("_radius", 0.5f).Set("_arcDegrees", 360f);
            // Wires the weapon component to its data, its PlayerWeapon, its dash collider and an
            // after-image prefab before the weapon is added.
            go.GetComponent<SlashNHowlWeapon>().Set("_data", data).Set("_playerWeapon", go.GetComponent<PlayerWeapon>())
                .Set("_dashDamageDealingCollider", go.GetComponent<CircleCollider2D>())
                .Set("_afterImageVfxPrefab", StandIn.Prefabs.Create("Test After Image"));
            WeaponManager.Services.AddOrUpgradeWeapon(data);
        }

        [Fact]
        public void TheShopsStatUpgradesRaiseAFamiliarsMaxHpAndAttackSpeedAndAHealKeepsTheRaisedMax()
        {
            // The save puts MAXHP at level 2 and ATTACKSPEED at level 1.
            StartRun(@"{ ""familiarStatUpgradeLevels"": { ""MAXHP"": 2, ""ATTACKSPEED"": 1 } }");
            var hellhound = FamiliarManager.Services.SpawnFamiliar(FamiliarDataContainer.AllIdToData[FamiliarId.Hellhound]);
            // Max HP is expected as 120 plus 20 per MAXHP level, 160 at level 2. The familiar
            // spawns at full HP, and a 50% heal at full must leave it at that raised max.
            Assert.Equal(120f + 2 * 20f, hellhound.MaxHp, 3);
            Assert.Equal(hellhound.MaxHp, hellhound.Hp, 3);
            FamiliarManager.Services.HealFamiliarsByPercentage(0.5f);
            Assert.Equal(hellhound.MaxHp, hellhound.Hp, 3);
            var bite = hellhound.GetComponentInChildren<FamiliarAction_MeleeAttacker>();
            // The interval is expected as 1.5 divided by 1 plus 0.1 per ATTACKSPEED level, which
            // is 1.5 / 1.1, about 1.364, at level 1.
            Assert.Equal(1.5f / (1f + 0.1f), bite.ActionFixedIntervalDuration, 3);
        }
    }
}
