/*
 * Drives whole runs through TestGame command strings ("wait", "frames", "move", "press", "click",
 * "screen") and checks weapons, the level-up cards and the characters' passives through the
 * managers' Services objects. Every test calls StartRun first, which resets the player, writes an
 * optional save and walks the character select. The helpers then quiet the wave, place idle
 * enemies at offsets from the player, raise weapon levels directly, record damage through
 * OnPlayerDealtDamage, and fill the EXP bar until the cards show. Shared state sits on the weapon
 * and talent data assets (Level, IsEvolved), on CurrentRunTransientData and on the stat modifier
 * data, so later steps read what earlier steps changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalveDex.Managers;
using CalveDex.Weapons;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The player's weapons in a run, the level-up choice (cards, reroll, banish), the evolution of a weapon (by a crown,
    /// or with its talent), and the characters' passives.</summary>
    public class WeaponTests
    {
        /// <summary>From the title to the first stage with the save's character (moving right in the character select until the
        /// one wanted is chosen).</summary>
        static void StartRun(string save = null, PlayableCharacter character = PlayableCharacter.RENFIELD)
        {
            // The player is reset before anything else, and the save is written before Start so
            // the new game can read it; keepSave is true only when a save was written here.
            StandIn.Player.Reset();
            if (save != null) TestGame.WriteSave(save);
            // Both are static and outlive a test, so clearing them keeps the previous test's
            // character from satisfying the loop and the Assert below.
            GameplayManager.CurrentCharacter = default;
            GameplayManager.CurrentCharacterData = null;
            TestGame.Start(keepSave: save != null);
            TestGame.ToTitle();
            TestGame.Run("click NewGame", "wait 3");
            // Each step moves the stick right and then releases it, so the next move counts as a
            // new step. After at most 16 steps the loop ends even if the wanted character was not
            // reached, and the Assert at the end of the method then fails. For example, a
            // character three places to the right takes three iterations.
            for (int i = 0; i < 16 && GameplayManager.CurrentCharacterData.CharacterID != character; i++) TestGame.Run("move 1 0", "move 0 0");
            // The Asserts after this rely on the run having started with the selected character;
            // the five frames let the two Submits take effect.
            TestGame.Run("press Submit", "press Submit", "frames 5");
            Assert.Equal(character, GameplayManager.CurrentCharacterData.CharacterID);
        }

        /// <summary>
        /// Looks up the asset by its display name, and First throws on an unknown name. Because the
        /// same asset object comes back on every call, a Level read after an upgrade shows the new
        /// value.
        /// </summary>
        static WeaponData Data(string name) => WeaponDataContainer.AllData.First(d => d.WeaponName == name);

        /// <summary>
        /// The live Weapon component, not its data; First throws if no equipped weapon has that
        /// name.
        /// </summary>
        static Weapon Equipped(string name) => WeaponManager.Services.EquippedWeapons.First(w => w.Data.WeaponName == name);

        /// <summary>The weapon raised to a level through the weapon manager, as picks at level-ups raise it.</summary>
        static void RaiseTo(string name, int level)
        {
            while (Data(name).Level < level) WeaponManager.Services.AddOrUpgradeWeapon(Data(name));
        }

        /// <summary>The room's wave stops spawning and its enemies go back to their pools.</summary>
        static void Quiet()
        {
            // Only enemies that are not idle are removed, so the idle enemies that Spawn placed
            // earlier survive each later call.
            var enemies = EnemyManager.Services;
            // Spawning is turned off first so no new wave enemies appear while the current ones
            // are removed.
            enemies.ToggleSpawning(false);
            // The matches are copied with ToList before the loop, so removing enemies does not
            // change the sequence being enumerated.
            foreach (var waveEnemy in enemies.EnemiesAlive.Where(e => !e.IsIdle).ToList())
            {
                enemies.RemoveEnemy(waveEnemy, true);
                // After removal the enemy is returned to its pool rather than destroyed.
                enemies.ReturnToPool(waveEnemy);
            }
        }

        /// <summary>An enemy that waits where it spawns, at that offset from the player, the wave quiet.</summary>
        static Enemy Spawn(Vector3 offset, string enemy = "BatonThug")
        {
            // Quieting first clears the wave around the player, while enemies spawned idle in
            // earlier calls stay where they are.
            Quiet();
            // Idle enemies stay at their spawn point, so the position and hp the screen shows are
            // predictable; a spawn at Vector3.down * 1.5 shows as (0.0, -1.5) in the first test.
            EnemyManager.Services.SetEnemiesIdleOnSpawn(true);
            // The enemy prefab is resolved by name, and its Enemy component is what the spawn call
            // takes.
            var prefab = (GameObject)StandIn.Assets.Resolve(enemy, typeof(GameObject));
            // The position is the player's position plus the offset, so the offset is measured
            // from wherever the player stands at that moment.
            return EnemyManager.Services.SpawnNonWaveEnemyAtPosition(CharacterController.Services.transform.position + offset, prefab.GetComponent<Enemy>());
        }

        /// <summary>The hits the player's weapons deal while the commands run.</summary>
        static List<float> Hits(params string[] commands)
        {
            var hits = new List<float>();
            // The handler is kept in a variable so the same delegate is removed again with -=.
            // Without that, it would keep adding to this list after the method returns.
            Action<float> record = hits.Add;
            GameplayManager.Services.OnPlayerDealtDamage += record;
            // Each hit raises the event once with its damage, so an empty list means the commands
            // dealt no hit.
            TestGame.Run(commands);
            GameplayManager.Services.OnPlayerDealtDamage -= record;
            return hits;
        }

        /// <summary>Fills the EXP bar and runs until the level-up cards show.</summary>
        static string LevelUp()
        {
            var gameplay = GameplayManager.Services;
            // Adds exactly the EXP needed for the current level, which fills the bar once.
            gameplay.AddExp(gameplay.GetExpRequiredForLevel(gameplay._characterLevel));
            // Waits in quarter seconds, up to 20 times (5 seconds), for the LevelingUp state; if
            // it never comes, the loop simply ends and the caller's Asserts fail.
            for (int i = 0; i < 20 && gameplay.GameState != GameplayManager.GameplayState.LevelingUp; i++) TestGame.Run("wait 0.25");
            // Two frames let the cards draw before the screen text is taken.
            return TestGame.Run("frames 2", "screen");
        }

        /// <summary>
        /// The cards are named Card1, Card2 and Card3; First throws if no card has the name.
        /// </summary>
        static LevelUpItem Card(int index) => Object.FindObjectsOfType<LevelUpItem>().First(c => c.name == "Card" + index);

        /// <summary>Moves the selection along the cards (as the stick does) onto the first card that holds no equipped weapon,
        /// or one that does.</summary>
        static LevelUpItem SelectCard(bool equipped)
        {
            // Two steps left, each released, bring the selection to the leftmost card from any of
            // three positions, so the search starts at Card1.
            TestGame.Run("move -1 0", "frames 3", "move 0 0", "move -1 0", "frames 3", "move 0 0");
            // Checks at most three cards, moving one step right after each miss.
            for (int i = 0; i < 3; i++)
            {
                var selected = Object.FindObjectsOfType<LevelUpItem>().First(c => c.Selected);
                // A talent card fails the WeaponData pattern and so counts as not equipped.
                if ((selected.ItemData is WeaponData w && WeaponManager.Services.HasWeaponEquipped(w)) == equipped) return selected;
                TestGame.Run("move 1 0", "frames 3", "move 0 0");
            }
            // Null tells the caller that none of the three cards matched.
            return null;
        }

        /// <summary>A card's item (a weapon or a talent): its name, its level, and whether the player has it.</summary>
        static string Name(ScriptableObject item) => item is WeaponData weapon ? weapon.WeaponName : ((TalentData)item).TalentName;

        /// <summary>
        /// Anything that is not a WeaponData is cast to TalentData, so another item type would
        /// throw here.
        /// </summary>
        static int Level(ScriptableObject item) => item is WeaponData weapon ? weapon.Level : ((TalentData)item).Level;

        /// <summary>
        /// A weapon is owned when it is equipped; a talent is looked up by its name.
        /// </summary>
        static bool Owned(ScriptableObject item) =>
            item is WeaponData weapon ? WeaponManager.Services.HasWeaponEquipped(weapon) : TalentsManager.Services.HasTalent(Name(item));

        // ---- one test per job ----

        [Fact]
        public void TheStartingWeaponAttacksOnItsOwnAndHurtsTheEnemiesInItsReach()
        {
            StartRun();
            // Assert.Single returns the only equipped weapon, so this also checks that the run
            // starts with exactly one.
            Assert.Equal("Shadow Claw", Assert.Single(WeaponManager.Services.EquippedWeapons).Data.WeaponName);
            TestGame.Run("wait 0.5");
            Assert.Equal(1, Data("Shadow Claw").Level);
            // A crit chance pushed to -1 keeps any hit from critting, so the damage below is the
            // plain 20 of level 1.
            Equipped("Shadow Claw").CustomCritChanceAddition = -1f;
            // An armored enemy 1.5 below the player stands inside the claw's reach.
            var enemy = Spawn(Vector3.down * 1.5f, "ArmoredThug");
            float hp = enemy.HP;
            // Each enemy shows on the screen as "* name (x, y) hp N".
            Assert.Contains($"* ArmoredThug (0.0, -1.5) hp {hp}", TestGame.Run("screen"));

            // Over 1.5 seconds the claw lands exactly one hit, of 20.
            Assert.Equal(new[] { 20f }, Hits("wait 1.5"));
            // Only the prefix up to "-" is matched because the hit pushes the enemy further down,
            // which changes its y.
            Assert.Contains($"hp {hp - 20f}", TestGame.Run("screen").Split('\n').Single(l => l.StartsWith("* ArmoredThug (0.0, -")));
            // The run's transient data keeps the damage dealt per weapon, and here it has the one
            // hit.
            Assert.Equal(20f, CurrentRunTransientData.Get().winWeponDatas.Single(w => w.weaponName == "Shadow Claw").damage);
        }

        [Fact]
        public void AFullExpBarPausesTheRunOnTheCardsAndSubmitOrAClickTakesTheSelectedOne()
        {
            StartRun();
            string screen = LevelUp();
            // The state changes and time scale 0 together show that the run is paused on the
            // cards.
            Assert.Equal(GameplayManager.GameplayState.LevelingUp, GameplayManager.Services.GameState);
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("\"Level Up!\"", screen);
            // The first card starts selected, so Submit without any move takes Card1.
            Assert.Contains("[button Card1] <selected>", screen);
            var first = Card(1).ItemData;
            Assert.Contains($"\"{Name(first)}\"", screen);
            // The level is read before the pick so the increase by one can be checked.
            int level = Level(first);

            // Submit takes the selected card, which either adds the item or raises it one level.
            TestGame.Run("press Submit", "frames 2");
            Assert.Equal(GameplayManager.GameplayState.Playing, GameplayManager.Services.GameState);
            Assert.True(Owned(first));
            Assert.Equal(level + 1, Level(first));
            Assert.DoesNotContain("\"Level Up!\"", TestGame.Run("screen"));

            LevelUp();
            // One step right, released, moves the selection from Card1 to Card2.
            TestGame.Run("move 1 0", "frames 2", "move 0 0");
            Assert.True(Card(2).Selected);
            var second = Card(2).ItemData;
            level = Level(second);
            // A click takes Card2 directly, with the same effect as Submit on a selected card.
            TestGame.Run("click Card2", "frames 2");
            Assert.Equal(GameplayManager.GameplayState.Playing, GameplayManager.Services.GameState);
            Assert.True(Owned(second));
            Assert.Equal(level + 1, Level(second));
        }

        [Fact]
        public void ACrownPickedUpLetsTheMaxLevelWeaponEvolveFromItsCard()
        {
            StartRun();
            // Below max level no crown appears, which the null lookup confirms.
            CollectiblesManager.Services.TrySpawnCrown(CharacterController.Services.transform.position);
            Assert.Null(Object.FindObjectOfType<CrownArtifact>());

            RaiseTo("Shadow Claw", WeaponData.MAX_LEVEL);
            // Now at max level, the crown appears at the player's position and is picked up within
            // the half second.
            CollectiblesManager.Services.TrySpawnCrown(CharacterController.Services.transform.position);
            TestGame.Run("wait 0.5");
            Assert.Equal(1, CurrentRunTransientData.Get().CurrentConsumableCrowns);
            // The HUD shows the crown count under its label; "\r" is stripped so the newline match
            // works whatever the line endings.
            Assert.Contains("\"Crowns\"\n  \"1\"", TestGame.Run("screen").Replace("\r", ""));
            float damage = Equipped("Shadow Claw").Damage;

            string screen = LevelUp();
            // Finds the card that holds this same Shadow Claw asset among the three; First throws
            // if the maxed weapon was not offered.
            var card = Enumerable.Range(1, 3).Select(Card).First(c => c.ItemData == Data("Shadow Claw"));
            // On the level-up screen the crown count sits deeper in the tree and adds "(1)".
            Assert.Contains("\"Crowns\"\n    \"1\"\n    \"(1)\"", screen.Replace("\r", ""));
            // Taking the maxed weapon's card evolves it and spends the crown.
            TestGame.Run($"click {card.name}", "frames 2");
            Assert.True(Data("Shadow Claw").IsEvolved);
            Assert.Equal(0, CurrentRunTransientData.Get().CurrentConsumableCrowns);
            // The evolution adds 10 to the weapon's damage, compared to three decimals.
            Assert.Equal(damage + 10f, Equipped("Shadow Claw").Damage, 3);
            // An evolved weapon is no longer offered at level-ups.
            Assert.DoesNotContain(Data("Shadow Claw"), WeaponManager.Services.FindPossibleLevelUpWeapons());
        }

        [Fact]
        public void TheChosenCharactersPassiveIsAddedToThePlayerAndActs()
        {
            // The save unlocks the character so the select can reach it.
            StartRun(@"{ ""characterUnlocked"": { ""REBECCAQ"": true } }", PlayableCharacter.REBECCAQ);
            // The passive is a component under the player.
            Assert.NotNull(CharacterController.Services.GetComponentInChildren<RebeccaPassive>());
            Assert.Equal("Standard Issue", Assert.Single(WeaponManager.Services.EquippedWeapons).Data.WeaponName);
            float attackSpeed = GameplayManager.Services.PlayerAttackSpeed;

            // 10 damage with no source is enough to make the passive raise attack speed within two
            // frames.
            CharacterController.Services.TakeDamage(null, 10f);
            TestGame.Run("frames 2");
            Assert.True(GameplayManager.Services.PlayerAttackSpeed > attackSpeed);
            // After 3.5 seconds the boost has ended and attack speed is back to its starting
            // value.
            TestGame.Run("wait 3.5");
            Assert.Equal(attackSpeed, GameplayManager.Services.PlayerAttackSpeed, 3);
        }

        // ---- the rules they rest on ----

        [Fact]
        public void AHitDealsTheLevelsDamageTimesThePlayersPowerAndMoreOnACrit()
        {
            StartRun();
            var claw = (ShadowClawWeapon)Equipped("Shadow Claw");
            var hits = claw.GetComponent<PlayerWeapon>();
            // Each call spawns a fresh enemy and calls HitDamageable on it directly, so no
            // cooldown or reach is involved. dealt starts at 0, so a call that deals no hit
            // returns 0.
            float Hit()
            {
                var enemy = Spawn(Vector3.down * 1.5f, "ArmoredThug");
                float dealt = 0f;
                Action<float> record = d => dealt = d;
                GameplayManager.Services.OnPlayerDealtDamage += record;
                hits.HitDamageable(enemy);
                GameplayManager.Services.OnPlayerDealtDamage -= record;
                return dealt;
            }

            // Trace: level 1 gives 20; level 2 gives 25; adding 0.5 power makes it 25 × 1.5 =
            // 37.5; a certain crit doubles that to 75.
            claw.CustomCritChanceAddition = -1f;
            Assert.Equal(20f, Hit(), 3);
            RaiseTo("Shadow Claw", 2);
            Assert.Equal(25f, Hit(), 3);
            // Power is raised through the talent stat modifier, which the hit multiplies in.
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).Power += 0.5f;
            Assert.Equal(37.5f, Hit(), 3);
            claw.CustomCritChanceAddition = 1f;
            Assert.Equal(75f, Hit(), 3);
        }

        [Fact]
        public void TheLevelsAddProjectilesAndPierceThatLetsAShotGoThroughMoreEnemies()
        {
            StartRun(@"{ ""characterUnlocked"": { ""REBECCAQ"": true } }", PlayableCharacter.REBECCAQ);
            // Lowering power by 0.9 leaves a tenth of the damage (power starts at 1, as the 1.5
            // factor at +0.5 shows), so the enemies live long enough to compare hp.
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).Power -= 0.9f;
            var gun = Equipped("Standard Issue");
            // At level 1 the gun fires two projectiles that pierce one enemy.
            Assert.Equal(2, gun.ProjectileCount);
            Assert.Equal(1, gun.Pierce);
            TestGame.Run("wait 1");
            var near = Spawn(Vector3.down * 2f, "ArmoredThug");
            // The far enemy stands in line behind the near one, 6 below against 2.
            var far = Spawn(Vector3.down * 6f, "ArmoredThug");
            float nearHp = near.HP, farHp = far.HP;
            // With pierce 1 the near enemy is hurt while the far one keeps its full hp.
            TestGame.Run("wait 2.5");
            Assert.True(near.HP < nearHp);
            Assert.Equal(farHp, far.HP);

            RaiseTo("Standard Issue", 6);
            // By level 6 the gun fires three projectiles with pierce 2.
            Assert.Equal(3, gun.ProjectileCount);
            Assert.Equal(2, gun.Pierce);
            // The set gathers every projectile object seen over 150 frames, each counted once, so
            // exactly three owned by this gun are seen.
            var shots = new HashSet<StandardIssueProjectile>();
            for (int i = 0; i < 150; i++)
            {
                TestGame.Run("frames 1");
                shots.UnionWith(Object.FindObjectsOfType<StandardIssueProjectile>());
            }
            Assert.Equal(3, shots.Count(s => s.Owner == gun));
            TestGame.Run("wait 2");
            // With pierce 2 a shot passes the near enemy and reaches the far one, which is either
            // hurt or dead.
            Assert.True(far.HP < farHp || far._isDead);
        }

        [Fact]
        public void TheCooldownShortensWithTheLevelsAndTheAttackSpeed()
        {
            StartRun();
            var claw = Equipped("Shadow Claw");
            // Level 1 recharges in 1.2 seconds and level 4 in 1.1.
            Assert.Equal(1.2f, claw.RechargeTime, 3);
            RaiseTo("Shadow Claw", 4);
            Assert.Equal(1.1f, claw.RechargeTime, 3);
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).AttackSpeed += 0.25f;
            // Attack speed divides the time: 1.1 / 1.25 = 0.88.
            Assert.Equal(1.1f / 1.25f, claw.RechargeTime, 3);
            TestGame.Run("wait 1.5");
            // After the next attack, the countdown the weapon sets uses the shortened 0.88.
            Assert.Equal(1.1f / 1.25f, claw.CooldownCountdownMax, 3);
        }

        [Fact]
        public void SunlightFiresOneVolleyAtEachCooldown()
        {
            StartRun();
            // An enemy 3 to the right gives the weapon a target.
            Spawn(new Vector3(3f, 0f, 0f));
            // Raising Sunlight from level 0 to 1 equips it.
            RaiseTo("Sunlight", 1);
            // Up to 200 frames for the first projectile to appear; then exactly one is present.
            for (int i = 0; i < 200 && Object.FindObjectsOfType<SunlightProjectile>().Length == 0; i++) TestGame.Run("frames 1");
            Assert.Single(Object.FindObjectsOfType<SunlightProjectile>());
        }

        [Fact]
        public void ThePurpleBatAndItsEvolutionSpitTheirFirstBatsAsSoonAsTheyAreTaken()
        {
            StartRun();
            // With every other weapon removed, only the bats fire.
            WeaponManager.Services.RemoveAllEquippedWeapons();
            Spawn(new Vector3(3f, 0f, 0f));
            RaiseTo("Purple Bat", 1);
            // The evolved bat is raised directly, without evolving the Purple Bat first.
            RaiseTo("Spectral Bat Blitz", 1);
            // Half a second is enough for both kinds of projectile to exist.
            TestGame.Run("wait 0.5");
            Assert.NotEmpty(Object.FindObjectsOfType<PurpleBatProjectile>());
            Assert.NotEmpty(Object.FindObjectsOfType<SpectralBatBlitzProjectile>());
        }

        [Fact]
        public void SkullStrikeSendsItsTwoSkullsAtTwoEnemies()
        {
            StartRun();
            WeaponManager.Services.RemoveAllEquippedWeapons();
            // Two enemies 3 below and one unit apart.
            Spawn(new Vector3(0.5f, -3f, 0f));
            Spawn(new Vector3(-0.5f, -3f, 0f));
            RaiseTo("Skull Strike", 1);
            // Up to 300 frames for the skulls; the first frame with any has both.
            for (int i = 0; i < 300 && Object.FindObjectsOfType<SkullStrikeProjectile>().Length == 0; i++) TestGame.Run("frames 1");
            Assert.Equal(2, Object.FindObjectsOfType<SkullStrikeProjectile>().Length);
        }

        [Fact]
        public void SlashNHowlTakenAwayMidDashLeavesThePlayerMortalAndDashesAgainWhenGivenBack()
        {
            StartRun();
            Spawn(new Vector3(3f, 0f, 0f));
            // Removing the claw leaves Slash N' Howl as the only active weapon, so the random
            // disable below must take it.
            WeaponManager.Services.RemoveAllEquippedWeapons();
            RaiseTo("Slash N' Howl", 1);
            var gameplay = GameplayManager.Services;
            // Invincibility marks a dash in progress; the loop waits up to 300 frames for it.
            for (int i = 0; i < 300 && !gameplay.IsInvincible; i++) TestGame.Run("frames 1");
            var weapon = WeaponManager.Services.DisableRandomActiveWeapon();
            TestGame.Run("wait 1");
            // With the weapon disabled mid-dash, the player is not invincible a second later.
            Assert.False(gameplay.IsInvincible);

            // Re-enabling the same weapon makes it dash again within 300 frames.
            WeaponManager.Services.EnableWeapon(weapon);
            for (int i = 0; i < 300 && !gameplay.IsInvincible; i++) TestGame.Run("frames 1");
            Assert.True(gameplay.IsInvincible);
        }

        [Fact]
        public void AHitPushesTheEnemyAwayFromThePlayer()
        {
            StartRun();
            var enemy = Spawn(Vector3.down * 1.5f, "ArmoredThug");
            // The loop body is empty because each condition check itself runs a frame; it stops at
            // the first recorded hit or after 120 frames.
            for (int i = 0; i < 120 && Hits("frames 1").Count == 0; i++) { }
            TestGame.Run("wait 0.3");
            var pushed = enemy.transform.position - CharacterController.Services.transform.position;
            // The enemy ends at least 1.5 plus the knockback force over 100 from the player; for
            // example, a force of 50 means at least 2.0 units.
            Assert.True(pushed.magnitude >= 1.5f + Equipped("Shadow Claw").KnockbackForce / 100f);
            // x stays 0, so the push is straight down, along the line from the player.
            Assert.Equal(0f, pushed.x, 2);
        }

        [Fact]
        public void OnlyUnlockedWeaponsBelowMaxLevelOrAwaitingTheirCrownAreOffered()
        {
            // The save unlocks Fork but not Gumbo.
            StartRun(@"{ ""weaponsUnlocked"": { ""FORK"": true } }");
            var offered = WeaponManager.Services.FindPossibleLevelUpWeapons().ToList();
            Assert.Contains(Data("Shadow Claw"), offered);
            Assert.Contains(Data("Fork"), offered);
            Assert.DoesNotContain(Data("Gumbo"), offered);
            // Trident is an evolved weapon, and those are never in the level-up list.
            Assert.DoesNotContain(Data("Trident"), offered);
            // Every weapon unlocked by default that is not an evolution is offered.
            Assert.All(WeaponDataContainer.AllData.Where(d => d._unlockedByDefault && !d.IsEvolveWeapon), d => Assert.Contains(d, offered));

            RaiseTo("Shadow Claw", WeaponData.MAX_LEVEL);
            // At max level the claw leaves the list until a crown is collected.
            Assert.DoesNotContain(Data("Shadow Claw"), WeaponManager.Services.FindPossibleLevelUpWeapons());
            CurrentRunTransientData.Get().CrownsCollected++;
            Assert.Contains(Data("Shadow Claw"), WeaponManager.Services.FindPossibleLevelUpWeapons());
        }

        [Fact]
        public void RerollsComeFromTheShopAndOneBanishALevelUpTakesAnItemOutOfTheRun()
        {
            // Three levels of the shop's reroll upgrade give three rerolls; banishes start at
            // three without any save.
            StartRun(@"{ ""statUpgradeLevels"": { ""REROLLS"": 3 } }");
            string screen = LevelUp();
            Assert.Contains("\"Rerolls remaining: 3\"", screen);
            Assert.Contains("\"Banishes remaining: 3\"", screen);
            var before = Enumerable.Range(1, 3).Select(c => Card(c).ItemData).ToList();
            // A reroll costs one and replaces the three cards, so the ordered list differs.
            TestGame.Run("press Reroll", "frames 3");
            Assert.Equal(2, CurrentRunTransientData.Get().RerollsRemaining);
            Assert.Contains("\"Rerolls remaining: 2\"", TestGame.Run("screen"));
            Assert.NotEqual(before, Enumerable.Range(1, 3).Select(c => Card(c).ItemData).ToList());

            // Equipped items cannot be banished, so the test picks a card that is not equipped.
            var card = SelectCard(equipped: false);
            var banished = card.ItemData;
            // Banish first asks for confirmation, and Submit confirms it; the wait lets the card
            // refill.
            Assert.Contains("\"Banish this item for the rest of the run?\"", TestGame.Run("press Banish", "frames 2", "screen"));
            TestGame.Run("press Submit", "wait 1");
            // The banish costs one, the card holds another item, and the run stays on the cards.
            Assert.Equal(2, CurrentRunTransientData.Get().BanishRemaining);
            Assert.NotEqual(banished, card.ItemData);
            Assert.Equal(GameplayManager.GameplayState.LevelingUp, GameplayManager.Services.GameState);
            SelectCard(equipped: false);
            // A second banish in the same level-up is refused and costs nothing.
            Assert.Contains("\"You can only banish once per level up!\"", TestGame.Run("press Banish", "frames 2", "screen"));
            Assert.Equal(2, CurrentRunTransientData.Get().BanishRemaining);
            TestGame.Run("press Submit", "frames 2");

            // Equipping every default weapon makes equipped cards common, so the search below can
            // find one.
            foreach (var data in WeaponDataContainer.AllData.Where(d => d._unlockedByDefault && !d.IsEvolveWeapon && !WeaponManager.Services.HasWeaponEquipped(d)))
                WeaponManager.Services.AddOrUpgradeWeapon(data);
            // The banish count carries into the next level-up, and the banished item is on none of
            // the cards.
            Assert.Contains("\"Banishes remaining: 2\"", LevelUp());
            Assert.All(Enumerable.Range(1, 3).Select(Card), c => Assert.NotEqual(banished, c.ItemData));
            // Up to two rerolls to bring an equipped weapon onto a card.
            for (int i = 0; i < 2 && SelectCard(equipped: true) == null; i++) TestGame.Run("press Reroll", "frames 3");
            Assert.Contains("\"You cannot banish an already equipped upgrade!\"", TestGame.Run("press Banish", "frames 2", "screen"));
            while (CurrentRunTransientData.Get().RerollsRemaining > 0) TestGame.Run("press Reroll", "frames 3");
            // With no rerolls left, a further reroll keeps the count at 0 and leaves the cards as
            // they were.
            before = Enumerable.Range(1, 3).Select(c => Card(c).ItemData).ToList();
            TestGame.Run("press Reroll", "frames 3");
            Assert.Equal(0, CurrentRunTransientData.Get().RerollsRemaining);
            Assert.Equal(before, Enumerable.Range(1, 3).Select(c => Card(c).ItemData).ToList());
        }

        [Fact]
        public void AWeaponEvolvesWhenItAndItsTalentAreAtMaxLevelAndTheEvolveCardAddsTheEvolvedWeapon()
        {
            StartRun();
            // The evolution whose result is Trident has Fork as its base, and its talent is the
            // second requirement.
            var evolution = EvolveDataContainer.AllData.First(e => e.EvolvedWeapon == Data("Trident"));
            Assert.Same(Data("Fork"), evolution.WeaponData);
            var talent = evolution.TalentData;

            RaiseTo("Fork", WeaponData.MAX_LEVEL);
            // Four talent levels, one short of what the evolution needs.
            for (int i = 0; i < 4; i++) TalentsManager.Services.AddOrUpgradeTalent(talent);
            CurrentRunTransientData.Get().CrownsCollected++;
            // Even with a crown, the talent below its max blocks the combination.
            Assert.DoesNotContain(evolution, EvolutionManager.Services.FindPossibleEvolveCombinations());
            // The fifth level completes it, and the combination is offered.
            TalentsManager.Services.AddOrUpgradeTalent(talent);
            Assert.Contains(evolution, EvolutionManager.Services.FindPossibleEvolveCombinations());
            // Consuming the crown removes the offer until another crown is collected.
            CurrentRunTransientData.Get().CrownsConsumed++;
            Assert.DoesNotContain(evolution, EvolutionManager.Services.FindPossibleEvolveCombinations());
            CurrentRunTransientData.Get().CrownsCollected++;

            string screen = LevelUp();
            // The evolve card is shown first and starts selected, so Submit takes it.
            Assert.Contains("[button EvolveCard1] <selected>", screen);
            Assert.Contains("\"Trident\"", screen);
            TestGame.Run("press Submit", "frames 2");
            Assert.True(WeaponManager.Services.HasWeaponEquipped(Data("Trident")));
            // The base Fork is marked evolved and Trident is equipped, and the combination is not
            // offered again.
            Assert.True(Data("Fork").IsEvolved);
            Assert.DoesNotContain(evolution, EvolutionManager.Services.FindPossibleEvolveCombinations());
        }

        /// <summary>The weapons in the prefabs that a weapon's fields hold (its projectiles, which it instantiates).</summary>
        static IEnumerable<Weapon> PartsHeld(Weapon weapon)
        {
            // DeclaredOnly returns only the fields each type declares, so the loop climbs base
            // types to reach inherited private fields, stopping before MonoBehaviour.
            for (var type = weapon.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(weapon);
                    // A Component field gives its GameObject, and Unity's bool test on component
                    // skips destroyed or unassigned references; GameObject fields are taken as
                    // they are.
                    var held = value is Component component && component ? component.gameObject : value as GameObject;
                    if (held != null)
                    {
                        // The true argument includes inactive children, which prefabs held in
                        // fields often have.
                        foreach (var part in held.GetComponentsInChildren<Weapon>(true)) yield return part;
                    }
                }
            }
        }

        [Fact]
        public void EveryWeaponHasAPrefabWhosePartsReadItsDataAndEveryEvolutionLeadsToItsWeapon()
        {
            StartRun();
            // 70 weapon data assets.
            Assert.Equal(70, WeaponDataContainer.AllData.Count);
            Assert.All(WeaponDataContainer.AllData, data =>
            {
                Assert.NotNull(data.WeaponPrefab);
                // Every Weapon in a prefab points back to that same data asset, and so do the
                // weapons in the prefabs their fields hold.
                Assert.All(data.WeaponPrefab.GetComponentsInChildren<Weapon>(true), w => Assert.Same(data, w.Data));
                Assert.All(data.WeaponPrefab.GetComponentsInChildren<Weapon>(true).SelectMany(PartsHeld), w => Assert.Same(data, w.Data));
                // A weapon counts as an evolution exactly when its evolution data names it as the
                // evolved weapon.
                Assert.Equal(data.IsEvolveWeapon, data.EvolutionData != null && data.EvolutionData.EvolvedWeapon == data);
            });
            Assert.Equal(23, EvolveDataContainer.AllData.Count);
            // There are 23 evolutions, each one linked back from its base weapon.
            Assert.All(EvolveDataContainer.AllData, e => Assert.Same(e, e.WeaponData.EvolutionData));
            // Each character starts with exactly one weapon.
            Assert.All(CharacterDataContainer.AllData, c => Assert.Single(c.StartingWeapons));
        }

        [Theory]
        [InlineData(PlayableCharacter.RENFIELD)]
        [InlineData(PlayableCharacter.REMYBROUSSARD)]
        [InlineData(PlayableCharacter.REBECCAQ)]
        [InlineData(PlayableCharacter.MARK)]
        [InlineData(PlayableCharacter.BATHEAD)]
        [InlineData(PlayableCharacter.GOREGOLEM)]
        [InlineData(PlayableCharacter.CHEERLEADER)]
        [InlineData(PlayableCharacter.DRACULA)]
        [InlineData(PlayableCharacter.THEMAESTRO)]
        [InlineData(PlayableCharacter.MAKEOVERRENFIELD)]
        [InlineData(PlayableCharacter.MINAHARKER)]
        [InlineData(PlayableCharacter.REDDEATH)]
        [InlineData(PlayableCharacter.RICHARDTHEWEREWOLF)]
        [InlineData(PlayableCharacter.SISTERCHARLOTTE)]
        [InlineData(PlayableCharacter.SUNKISSEDDRACULA)]
        [InlineData(PlayableCharacter.TEDDYLOBO)]
        public void EachPassiveActsOnItsTrigger(PlayableCharacter character)
        {
            // The save unlocks the character under test so the select can reach it.
            StartRun($@"{{ ""characterUnlocked"": {{ ""{character}"": true }} }}", character);
            var passive = GameplayManager.CurrentCharacterData.CharacterPassive;
            // The passive's component, of the passive's own type, sits under the player.
            Assert.NotNull(CharacterController.Services.GetComponentInChildren(passive.characterPassive.GetType()));
            var gameplay = GameplayManager.Services;
            // Passive bonuses are read from their own stat modifier slot.
            var stats = gameplay.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive);
            var player = CharacterController.Services;
            void Damage(float hp) { player.TakeDamage(null, hp); TestGame.Run("wait 0.6"); }
            // Trace: max 100 and share 0.65 give damage 100 − 65 + 0.5 = 35.5, leaving 64.5, below
            // the share, so the loop ends. The loop repeats if the damage taken falls short.
            void DownTo(float share) { while (gameplay.CurrentHP > gameplay.PlayerMaxHealth * share) Damage(gameplay.CurrentHP - gameplay.PlayerMaxHealth * share + 0.5f); }
            // The whole tenths of health missing: at 64.5 of 100, floor(0.355 / 0.1) = 3.
            int MissingTenths() => Mathf.FloorToInt((1 - gameplay.CurrentHP / gameplay.PlayerMaxHealth) / .1f);

            switch (character)
            {
                case PlayableCharacter.RENFIELD:
                case PlayableCharacter.REMYBROUSSARD:
                    // Two triggers still leave the bonus at one effectBonus.
                    gameplay.PassiveOnTrigger.Invoke();
                    gameplay.PassiveOnTrigger.Invoke();
                    Assert.Equal(passive.effectBonus, character == PlayableCharacter.RENFIELD ? stats.MovementSpeed : stats.AttackSpeed, 3);
                    break;
                case PlayableCharacter.REBECCAQ:
                    Damage(10f);
                    Assert.Equal(passive.effectBonus, stats.AttackSpeed, 3);
                    break;
                case PlayableCharacter.MARK:
                    WeaponManager.Services.AddOrUpgradeWeapon(Data("Shadow Claw"));
                    // The weapon given here gains the passive's recharge modifier, while Dark
                    // Aura, added after it, gets none.
                    Assert.Equal(passive.effectBonus, Data("Shadow Claw").Modifiers.RechargeTime, 3);
                    WeaponManager.Services.AddOrUpgradeWeapon(Data("Dark Aura"));
                    Assert.Equal(0f, Data("Dark Aura").Modifiers.RechargeTime);
                    break;
                case PlayableCharacter.BATHEAD:
                    Assert.Equal(passive.effectBonus, stats.Armor, 3);
                    WeaponManager.Services.AddOrUpgradeWeapon(Data("Black Bat"));
                    WeaponManager.Services.AddOrUpgradeWeapon(Data("Shadow Claw"));
                    // The armor bonus starts at one effectBonus and reaches two after adding Black
                    // Bat and upgrading the claw.
                    Assert.Equal(2 * passive.effectBonus, stats.Armor, 3);
                    break;
                case PlayableCharacter.GOREGOLEM:
                    WeaponManager.Services.AddOrUpgradeWeapon(Data("Armchaku"));
                    Assert.Equal(passive.effectBonus, Data("Armchaku").Modifiers.RadiusPrimaryPercent, 3);
                    WeaponManager.Services.AddOrUpgradeWeapon(Data("Plague Rat"));
                    Assert.Equal(0f, Data("Plague Rat").Modifiers.RadiusPrimaryPercent);
                    break;
                case PlayableCharacter.CHEERLEADER:
                    Quiet();
                    // With the wave quiet, waiting past the condition's seconds grants the speed
                    // bonus, and a hit takes it away.
                    TestGame.Run($"wait {passive.effectConditionValue + 0.5f}");
                    Assert.Equal(passive.effectBonus, stats.MovementSpeed, 3);
                    Damage(10f);
                    Assert.Equal(0f, stats.MovementSpeed, 3);
                    break;
                case PlayableCharacter.DRACULA:
                    Damage(20f);
                    float hp = gameplay.CurrentHP;
                    // Record.Exception keeps any exception from the room-change listeners from
                    // failing the test; the heal is checked after it.
                    Record.Exception(() => LevelManager.Services.onPlayerChangedRoom.Invoke());
                    Assert.Equal(hp + passive.effectBonus, gameplay.CurrentHP, 3);
                    break;
                case PlayableCharacter.THEMAESTRO:
                    DownTo(0.65f);
                    // At 64.5% health three tenths are missing, so the radius is 3 × effectBonus,
                    // clamped to between 0.1 and 0.5.
                    Assert.Equal(Mathf.Clamp(MissingTenths() * passive.effectBonus, 0.1f, 0.5f), stats.Radius, 3);
                    break;
                case PlayableCharacter.MAKEOVERRENFIELD:
                    // At 74.5% health two tenths are missing, so the speed bonus is 2 ×
                    // effectBonus.
                    DownTo(0.75f);
                    Assert.Equal(MissingTenths() * passive.effectBonus, stats.MovementSpeed, 3);
                    break;
                case PlayableCharacter.MINAHARKER:
                    DownTo(0.5f);
                    Assert.Equal(0f, stats.MovementSpeed, 3);
                    // No bonus at half health; it appears only once health falls to a fifth.
                    DownTo(0.2f);
                    Assert.Equal(passive.effectBonus, stats.MovementSpeed, 3);
                    break;
                case PlayableCharacter.REDDEATH:
                case PlayableCharacter.RICHARDTHEWEREWOLF:
                    DownTo(0.5f);
                    // Red Death is checked on armor and the werewolf on power; both give nothing
                    // at half health and effectBonus at a fifth.
                    Assert.Equal(0f, character == PlayableCharacter.REDDEATH ? stats.Armor : stats.Power, 3);
                    DownTo(0.2f);
                    Assert.Equal(passive.effectBonus, character == PlayableCharacter.REDDEATH ? stats.Armor : stats.Power, 3);
                    break;
                case PlayableCharacter.SISTERCHARLOTTE:
                    LevelManager.Services.SaveVictim.Invoke();
                    // Two saved victims give power of one effectBonus.
                    LevelManager.Services.SaveVictim.Invoke();
                    Assert.Equal(passive.effectBonus, stats.Power, 3);
                    break;
                case PlayableCharacter.SUNKISSEDDRACULA:
                    LevelManager.Services.SacrificeVictim.Invoke();
                    // Two sacrifices give crit rate of one effectBonus.
                    LevelManager.Services.SacrificeVictim.Invoke();
                    Assert.Equal(passive.effectBonus, stats.CriticalRate, 3);
                    break;
                case PlayableCharacter.TEDDYLOBO:
                    LevelManager.Services.SacrificeVictim.Invoke();
                    LevelManager.Services.SacrificeVictim.Invoke();
                    // Here the two sacrifices stack, giving twice the bonus.
                    Assert.Equal(2 * passive.effectBonus, stats.Power, 3);
                    break;
            }
        }
    }
}
