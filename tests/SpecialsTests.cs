/*
 * Plays a run through TestGame commands and checks talents, special attacks, statuses and power-up
 * bugs. Each test first calls StartRun, which writes a save, starts the game and confirms the
 * character select. The test then changes state through the managers' Services singletons, lets
 * game time pass with "wait" or "frames" commands, and asserts on manager state or on the text the
 * "screen" command returns. FillGauge, WaitFor, EnemyAt and Talent are the shared helpers; EnemyAt
 * needs enemy spawning left on.
 */
using System;
using System.Linq;
using CalveDex.Manager;
using CalveDex.Managers;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Talents, special attacks, status effects and power-up bugs in a run.</summary>
    public class SpecialsTests
    {
        /// <summary>From the title to the first stage with Renfield, or with the character the save adds to him (the only
        /// other one it owns, so one step right in the character select).</summary>
        static void StartRun(PlayableCharacter? other = null)
        {
            // The enum name goes into the JSON: for REBECCAQ this gives "characterUnlocked": {
            // "REBECCAQ": true }, followed by a space; with no character it is empty and the save
            // holds only the tutorial flag.
            string owned = other == null ? "" : $@"""characterUnlocked"": {{ ""{other}"": true }}, ";
            TestGame.WriteSave("{ " + owned + @"""hasDoneSpecialTutorial"": true }");
            TestGame.Start(keepSave: true);
            TestGame.ToTitle();
            TestGame.Run("click NewGame", "wait 3");
            if (other != null)
            {
                // Pressing right and then releasing moves the selection one step. The assertion
                // checks that the selection landed on the requested character before it is
                // confirmed.
                TestGame.Run("move 1 0", "move 0 0");
                Assert.Equal(other, GameplayManager.CurrentCharacterData.CharacterID);
            }
            TestGame.Run("press Submit", "press Submit", "frames 5");
        }

        /// <summary>Fills the special gauge. Reaching the top asks the stage's TutorialCanvas to show its tutorial: where the
        /// stage holds none, that call fails after the gauge is full and can be released.</summary>
        static void FillGauge(float value)
        {
            // The filter swallows a NullReferenceException only while no TutorialCanvas instance
            // exists. Any other exception, or one thrown while a canvas is present, still fails
            // the test.
            try
            {
                GameplayManager.Services.AddSpecialAttackFill(value);
            }
            catch (NullReferenceException) when (TutorialCanvas.Instance == null)
            {
            }
        }

        static bool WaitFor(Func<bool> condition, float seconds = 30f)
        {
            // Polls once per half second of game time. With seconds = 3 the loop waits at most six
            // times (t = 0 to 2.5). The condition is checked once more at the end, so a condition
            // met during the last wait still returns true.
            for (float t = 0f; t < seconds && !condition(); t += 0.5f) TestGame.Run("wait 0.5");
            return condition();
        }

        /// <summary>An enemy of the wave, put at a point near the player.</summary>
        static Enemy EnemyAt(Vector2 position)
        {
            // Waits until the wave has at least one live enemy, then moves the first one; the
            // position is in world coordinates.
            Assert.True(WaitFor(() => EnemyManager.Services.EnemiesAlive.Any()));
            var enemy = EnemyManager.Services.EnemiesAlive.First();
            enemy.transform.position = position;
            return enemy;
        }

        /// <summary>
        /// First throws if no talent has that exact name. The returned TalentData is the
        /// container's own object, so its Level is the state the talents manager changes.
        /// </summary>
        static TalentData Talent(string name) => TalentDataContainer.AllData.First(t => t.TalentName == name);

        // ---------------- talents ----------------

        [Fact]
        public void ATakenTalentRaisesItsStatOnTheCharacterBoardOfThePauseMenu()
        {
            StartRun();
            // Carriage returns are stripped so the check works with either line ending. The Power
            // row shows its 100% base and a 0% bonus before any talent is taken.
            Assert.Contains("\"Power\"\n  \"100%\"\n  \"0%\"", TestGame.Run("press Pause", "wait 0.5", "screen").Replace("\r", ""));
            TestGame.Run("click Resume", "wait 0.5");

            TalentsManager.Services.AddOrUpgradeTalent(Talent("I Am Enough"));
            string pause = TestGame.Run("press Pause", "wait 0.5", "screen").Replace("\r", "");
            // One level of "I Am Enough" raises the bonus column from 0% to 10%.
            Assert.Contains("\"Power\"\n  \"100%\"\n  \"10%\"", pause);
            Assert.Contains("\"Talents\"\n  [bar Cooldown = 100%]\n  \"1\"", pause);

            // The HUD's DPS chart lists it beside the weapons.
            TestGame.Run("click Resume", "wait 0.5");
            // Passing true to the search includes inactive objects, so the icon is counted even
            // while the chart is hidden.
            Assert.Equal(1, Object.FindObjectOfType<ActiveTalent>(true).GetComponentsInChildren<EquipIcon>(true).Length);
            TestGame.Run("press DPSChart", "frames 2");
            Assert.True(Object.FindObjectOfType<ActiveTalent>(true).isActiveAndEnabled);
        }

        [Fact]
        public void ATalentsStatGrowsWithItsLevelAndIsTakenOffOnReset()
        {
            StartRun();
            var gameplay = GameplayManager.Services;
            var talent = Talent("Progress Not Perfection");
            TalentsManager.Services.AddOrUpgradeTalent(talent);
            TalentsManager.Services.AddOrUpgradeTalent(talent);
            // Two calls on the same talent give level 2 and 2 armor, so this talent adds 1 armor
            // per level.
            Assert.Equal(2, talent.Level);
            Assert.Equal(2f, gameplay.PlayerArmor, 3);

            // Reset puts the level on the data object back to 0. Without it, the level would
            // remain on that object after the talent is removed.
            TalentsManager.Services.Reset();
            Assert.Equal(0, talent.Level);
            Assert.Equal(0f, gameplay.PlayerArmor, 3);
            Assert.Empty(TalentsManager.Services.CurrentTalents);
        }

        [Fact]
        public void LevelUpsOfferUnlockedTalentsUntilSixAreEquippedThenOnlyThoseBelowTheMaxLevel()
        {
            StartRun();
            var talents = TalentsManager.Services;
            var offered = talents.FindPossibleLevelUpTalents().ToList();
            // The first offer holds every talent that is unlocked by default, and no others;
            // Plutocrat is not among them.
            Assert.Equal(TalentDataContainer.AllData.Count(t => t.UnlockedByDefault), offered.Count);
            Assert.DoesNotContain(Talent("Plutocrat"), offered);

            // The healing talents wait for the HUD's heal effect on the GameplayManager (see the issue's note).
            var six = offered.Where(t => t.TalentName != "Love Yourself" && t.TalentName != "Believe In Yourself!").Take(6).ToList();
            foreach (var talent in six) talents.AddOrUpgradeTalent(talent);
            // The talent is already at level 1, so MAX_LEVEL - 1 more upgrades bring it to the
            // maximum. With MAX_LEVEL 5 that is four calls.
            for (int i = 1; i < TalentData.MAX_LEVEL; i++) talents.AddOrUpgradeTalent(six[0]);
            // Assert.Equal compares sequences in order, so the remaining five must be offered in
            // the order they were equipped.
            Assert.Equal(six.Skip(1), talents.FindPossibleLevelUpTalents());
        }

        [Fact]
        public void MistFormMakesAHitPlayerInvincibleLongerAtEachLevelThenWaitsOutItsCooldown()
        {
            StartRun();
            // With spawning off, only the test's own TakeDamage calls hit the player.
            EnemyManager.Services.ToggleSpawning(false);
            var player = CharacterController.Services;
            var gameplay = GameplayManager.Services;
            var mistForm = Talent("Mist Form");
            TalentsManager.Services.AddOrUpgradeTalent(mistForm);
            TalentsManager.Services.AddOrUpgradeTalent(mistForm);
            Assert.False(gameplay.IsInvincible);

            // At level 2 the invincibility is still on at 1.2 s and off by 1.6 s.
            player.TakeDamage(null, 10f);
            Assert.True(gameplay.IsInvincible);
            TestGame.Run("wait 1.2");
            Assert.True(gameplay.IsInvincible);
            TestGame.Run("wait 0.4");
            Assert.False(gameplay.IsInvincible);

            // A hit during the cooldown grants no invincibility. After the 8-second wait, a new
            // hit grants it again, so the cooldown ended within that wait.
            player.TakeDamage(null, 10f);
            Assert.False(gameplay.IsInvincible);
            TestGame.Run("wait 8");
            player.TakeDamage(null, 10f);
            Assert.True(gameplay.IsInvincible);
        }

        // ---------------- special attacks ----------------

        [Fact]
        public void TheSpecialAttackIsReleasedOnlyWhenTheGaugeIsFullAndHitsTheEnemiesAround()
        {
            StartRun();
            var enemy = EnemyAt(new Vector2(4f, 0f));
            var attack = SpecialAttackManager.Services.currentSpecialAttack;
            var run = CurrentRunTransientData.Get();

            // Half a gauge: the press does nothing, the value stays at 50, and the run records no
            // special attack.
            FillGauge(50f);
            TestGame.Run("press SpecialAttack", "wait 0.5");
            Assert.False(attack.IsActive);
            Assert.Equal(50f, GameplayManager.Services.SpecialAttack.Value, 3);
            Assert.Empty(run.characterSpecialAttackCounter);

            FillGauge(50f);
            Assert.True(attack.CanActivate.Value);
            // Ten frames after a press on a full gauge, the outburst projectile exists and the
            // gauge has been spent back to 0.
            TestGame.Run("press SpecialAttack", "frames 10");
            Assert.NotNull(Object.FindObjectOfType<PositiveOutBurstProjectile>());
            Assert.Equal(0f, GameplayManager.Services.SpecialAttack.Value);
            TestGame.Run("wait 1");
            // The enemy placed 4 units away dies within one second of the release.
            Assert.True(enemy._isDead);
            Assert.Equal(1, run.characterSpecialAttackCounter[PlayableCharacter.RENFIELD]);
            Assert.True(run.enemiesDefeatedBySpecialAttack.Value >= 1);
            Assert.False(attack.IsActive);
        }

        [Fact]
        public void AFirePowerBulletDealsTheSameDamageToEachEnemyItPassesThrough()
        {
            StartRun(PlayableCharacter.REBECCAQ);
            // The direct cast throws if this character's special attack is not FirePower.
            var firePower = (FirePower)SpecialAttackManager.Services.currentSpecialAttack;
            var thugs = FamiliarTests.QuietRoomWith(new Vector2(2f, 0f), new Vector2(3f, 0f), new Vector2(4f, 0f));
            // The bullet starts at x = 1, in line with thugs at x = 2, 3 and 4.
            var bullet = Object.Instantiate(firePower.machineGunPrefab.GetComponent<MachineGun>().bulletPrefab, new Vector3(1f, 0f, 0f), Quaternion.identity);
            bullet.GetComponent<MachineGunBullet>().InIt(firePower, -100f, 1f, 1f, 0f);
            TestGame.Run("wait 0.6");
            // The first thug is hurt, and all three end on the same HP, so each pass deals the
            // same damage.
            Assert.True(thugs[0].HP < thugs[0].Data.HP);
            Assert.All(thugs, thug => Assert.Equal(thugs[0].HP, thug.HP, 3));
        }

        [Fact]
        public void TheGaugeFillsFromKillsAndDecaysAfterItsDelay()
        {
            StartRun();
            var gameplay = GameplayManager.Services;
            // With the weapons off, the gauge gains only from the kill below, and no weapon can
            // kill the enemy first.
            foreach (Transform weapon in CharacterController.Services.WeaponTransform) weapon.gameObject.SetActive(false);
            EnemyAt(new Vector2(8f, 0f)).TakeDamage(1000f);
            float gain = gameplay.SpecialAttack.Value;
            Assert.True(gain > 0f);

            // The gauge holds for the 6-second wait and then drops below 50 within 3 s. With a
            // gain of 2 the value is 52, and it must land between 41.6 and 46.8.
            FillGauge(50f);
            TestGame.Run("wait 6");
            Assert.Equal(50f + gain, gameplay.SpecialAttack.Value, 3);
            Assert.True(WaitFor(() => gameplay.SpecialAttack.Value < 50f, 3f));
            Assert.InRange(gameplay.SpecialAttack.Value, (50f + gain) * 0.8f, (50f + gain) * 0.9f);
        }

        [Fact]
        public void MarksCriticalSurgeRaisesTheWeaponsCritAndRadiusForItsTimeAndTheGaugeEmptiesMeanwhile()
        {
            StartRun(PlayableCharacter.MARK);
            EnemyManager.Services.ToggleSpawning(false);
            var gameplay = GameplayManager.Services;
            var data = GameplayManager.CurrentCharacterData.CharacterSpecialAttack;
            float crit = gameplay.PlayerCriticalRate, radius = gameplay.PlayerRadius;

            FillGauge(100f);
            TestGame.Run("press SpecialAttack", "wait 1");
            Assert.IsType<CriticalSurge>(SpecialAttackManager.Services.currentSpecialAttack);
            // Effect adds to the critical rate and BonusEffect adds to the radius while the attack
            // lasts.
            Assert.Equal(crit + data.Effect, gameplay.PlayerCriticalRate, 3);
            Assert.Equal(radius + data.BonusEffect, gameplay.PlayerRadius, 3);
            // During the effect the gauge bar is shown, but not as full.
            Assert.Contains("[bar Special Attack =", TestGame.Run("screen"));
            Assert.DoesNotContain("[bar Special Attack = 100%]", TestGame.Run("screen"));

            // EffectValueCondition is waited out as the duration: afterwards both stats are back
            // to the captured values and the bar reads 0%.
            TestGame.Run($"wait {data.EffectValueCondition}");
            Assert.Equal(crit, gameplay.PlayerCriticalRate, 3);
            Assert.Equal(radius, gameplay.PlayerRadius, 3);
            Assert.Contains("[bar Special Attack = 0%]", TestGame.Run("screen"));
        }

        [Fact]
        public void EveryCharacterNamesItsOwnUltimateWhosePrefabPointsBackAtIt()
        {
            TestGame.Start();
            foreach (var character in CharacterDataContainer.AllData)
            {
                var data = character.CharacterSpecialAttack;
                Assert.Equal(character.CharacterID, data.playableCharacter);
                Assert.Same(data, data.specialAttackPrefab.GetComponent<SpecialAttack>()._data);
            }
            // Across every character, the specials' prefabs carry 16 distinct SpecialAttack types.
            Assert.Equal(16, CharacterDataContainer.AllData.Select(c => c.CharacterSpecialAttack.specialAttackPrefab.GetComponent<SpecialAttack>().GetType()).Distinct().Count());
        }

        // ---------------- statuses and power-up bugs ----------------

        [Fact]
        public void AnEatenPowerUpBugStartsItsStatusWithAHudIconAndItEndsAfterItsDuration()
        {
            StartRun();
            var gameplay = GameplayManager.Services;
            float power = gameplay.PlayerPower;
            // Resolve returns an object, so the cast to PowerUpCollectible is needed to reach its
            // GameObject.
            var prefab = (PowerUpCollectible)StandIn.Assets.Resolve("Egghead Collectible", typeof(PowerUpCollectible));
            Object.Instantiate(prefab.gameObject, CharacterController.Services.transform.position + Vector3.right, Quaternion.identity);
            // The player walks right, over 20 frames, into the bug placed one unit to its right.
            TestGame.Run("move 1 0", "frames 20", "move 0 0", "frames 2");

            Assert.Equal(1, CurrentRunTransientData.Get().eggheadsConsumed.Value);
            Assert.True(gameplay.GetStatusFromList(StatusType.Egghead).IsActive);
            // Eating the bug adds 0.15 power. The Time Left bar is still shown at 9 s and gone by
            // 10.1 s, so the status lasts between those times.
            Assert.Equal(power + 0.15f, gameplay.PlayerPower, 3);
            Assert.Contains("[bar Time Left", TestGame.Run("wait 9", "screen"));

            TestGame.Run("wait 1.1");
            Assert.False(gameplay.GetStatusFromList(StatusType.Egghead).IsActive);
            Assert.Equal(power, gameplay.PlayerPower, 3);
            Assert.DoesNotContain("[bar Time Left", TestGame.Run("screen"));
        }

        [Fact]
        public void FirefliesHurtAnEnemyAmongThemByThePlayersPower()
        {
            StartRun();
            // The thug starts far from the player at (8, 8). It is moved beside the player only
            // after the fireflies are eaten.
            var thug = FamiliarTests.QuietRoomWith(new Vector2(8f, 8f))[0];
            var prefab = (PowerUpCollectible)StandIn.Assets.Resolve("Firefly Collectible", typeof(PowerUpCollectible));
            Object.Instantiate(prefab.gameObject, CharacterController.Services.transform.position + Vector3.right, Quaternion.identity);
            TestGame.Run("move 1 0", "frames 20", "move 0 0", "frames 2");
            float hp = thug.HP;
            thug.transform.position = CharacterController.Services.transform.position + Vector3.right * 0.5f;
            TestGame.Run("frames 3");
            // The expected hit is the player's power minus the thug's armor, at least 1. Power 10
            // and armor 3 give 7; power 2 and armor 5 give 1.
            Assert.Equal(hp - Mathf.Max(GameplayManager.Services.PlayerPower - thug.Armor, 1f), thug.HP, 3);
        }

        [Fact]
        public void DropsComeFromTheStagesPowerUpListWhereTheCodeTakesTheKissingAndRareBugsByPlace()
        {
            StartRun();
            var collectibles = CollectiblesManager.Services;
            collectibles.SpawnKissingBug(new Vector3(5f, 5f));
            collectibles.SpawnRareBugs(new Vector3(-5f, 5f));
            collectibles.SpawnPowerUps(new Vector3(5f, -5f));
            // Exactly three collectibles are expected, one per spawn call. Names are matched by
            // prefix, so a suffix on the instance name does not break the check.
            var bugs = Object.FindObjectsOfType<PowerUpCollectible>().Select(b => b.name).ToList();
            Assert.Equal(3, bugs.Count);
            Assert.Contains(bugs, b => b.StartsWith("Kissing Bug Collectible"));
            Assert.Contains(bugs, b => b.StartsWith("Rare Bug Collectible"));
        }

        [Fact]
        public void ARefreshableStatusAppliedAgainLastsAnotherFullDurationAndStacksWhereItsCodeDoes()
        {
            StartRun();
            var gameplay = GameplayManager.Services;
            float speed = gameplay.PlayerAttackSpeed;
            // Reapplied at 6 s, the status is still active at 12 s and over by 16.1 s, so the
            // reapplication restarted its full duration.
            gameplay.ApplyStatus(StatusType.Grasshopper);
            TestGame.Run("wait 6");
            gameplay.ApplyStatus(StatusType.Grasshopper);
            TestGame.Run("wait 6");
            Assert.True(gameplay.GetStatusFromList(StatusType.Grasshopper).IsActive);
            TestGame.Run("wait 4.1");
            Assert.False(gameplay.GetStatusFromList(StatusType.Grasshopper).IsActive);
            Assert.Equal(speed, gameplay.PlayerAttackSpeed, 3);

            // Four applications lower attack speed by only three steps of 0.11. From a speed of 1
            // the result is 0.67.
            for (int i = 0; i < 4; i++) gameplay.ApplyStatus(StatusType.HonestAbeAttackSpeedAffliction);
            Assert.Equal(speed - 3 * 0.11f, gameplay.PlayerAttackSpeed, 3);
            TestGame.Run("wait 5.1");
            Assert.Equal(speed, gameplay.PlayerAttackSpeed, 3);
        }

        [Fact]
        public void AStunnedPlayerCannotMoveForItsDurationAndIsImmuneForItsImmunityTime()
        {
            StartRun();
            var player = CharacterController.Services;
            var gameplay = GameplayManager.Services;
            // The stun holds the player and is gone within 1.1 s.
            gameplay.ApplyStatus(StatusType.Stun);
            Assert.True(player.IsImmobilized);
            TestGame.Run("wait 1.1");
            Assert.False(player.IsImmobilized);

            // Reapplying right away has no effect while the immunity lasts. One second later the
            // stun takes hold again, so the immunity ended within that wait.
            gameplay.ApplyStatus(StatusType.Stun);
            Assert.False(player.IsImmobilized);
            TestGame.Run("wait 1");
            gameplay.ApplyStatus(StatusType.Stun);
            Assert.True(player.IsImmobilized);
        }

        [Fact]
        public void AWeaponsSlowOnAnEnemyHalvesItsSpeedUntilItEnds()
        {
            StartRun();
            var enemy = EnemyAt(new Vector2(8f, 4f));
            float speed = enemy.MovementSpeedMultiplier;
            // The slow subtracts 0.5 from the speed multiplier, halving a multiplier of 1, and the
            // multiplier is restored within 3.1 s.
            enemy.ApplyStatus(StatusType.SonicDisruptionSlow);
            Assert.Equal(speed - 0.5f, enemy.MovementSpeedMultiplier, 3);
            TestGame.Run("wait 3.1");
            Assert.Equal(speed, enemy.MovementSpeedMultiplier, 3);
        }
    }
}
