// The run's talents, special attacks, power-up bugs and statuses: their prefabs, and what the stage's managers point at.
// Each special attack is what its .prefab file would hold: the character's SpecialAttack subclass with its SpecialAttackData,
// its projectiles, damage dealers and effects (no art: an effect is an object that goes after its time). The power-up bugs
// are PowerUpCollectible prefabs the CollectiblesManager pools; the statuses' effects and the talents' prefabs are here too.
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Pawns;
using CalveDex.Weapons;
using CalveDex.Weapons.ScriptableConditions;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Events;
using static Host.SceneKit;

namespace Host
{
    public static class StageSpecials
    {
        /// <summary>The power-up bugs, in the order the stage's CollectiblesManager lists them: the code takes the Kissing Bug
        /// at index 2 and the Rare Bug at index 6.</summary>
        static readonly string[] PowerUpNames = { "Firefly", "Egghead", "Kissing Bug", "Bloodsucker", "Grasshopper", "Black Butterfly", "Rare Bug", "Ladybug" };

        static FireflyPowerUp s_Firefly;
        static GameObject s_GrasshopperVfx;
        static SetYourBoundariesKnockback s_SetYourBoundaries;

        public static void Register()
        {
            StandIn.Assets.Register("Stun Vfx", Particles("Stun Vfx"));
            StandIn.Assets.Register("Slow Vfx", Particles("Slow Vfx"));
            StandIn.Assets.Register("Century Pistol Vfx", CenturyPistolVfx());

            Attack("Positive Outburst", PositiveOutburst());
            Attack("Fire Power", FirePower());
            Attack("Critical Surge", CriticalSurge());
            Attack("Sonic Disruption", SonicDisruption());
            Attack("Star Crusher", StarCrusher());
            Attack("Bat Frenzy", BatFrenzy());
            Attack("Scorchwing Barrage", ScorchwingBarrage());
            Attack("Skullpocalypse", Skullpocalypse());
            Attack("Cardaclysm", Cardaclysm());
            Attack("Breakthrough", Breakthrough());
            Attack("Thorned Tempest", ThornedTempest());
            Attack("Time Sweep", TimeSweep());
            Attack("Blazing Wheelstorm", BlazingWheelstorm());
            Attack("Divine Immolation", DivineImmolation());
            Attack("Pathetic Rage", PatheticRage());
            Attack("Flashy Entrance", FlashyEntrance());

            foreach (string name in PowerUpNames) PowerUpBug(name);
            s_Firefly = Firefly();
            s_GrasshopperVfx = GrasshopperVfx();
            s_SetYourBoundaries = SetYourBoundaries();
        }

        public static void ConfigureCollectibles(CollectiblesManager collectibles)
        {
            collectibles.Set("_powerUpsList", PowerUpNames.Select(name => Asset<PowerUps>(name + " Power-Up")).ToList());
        }

        public static void ConfigureTalents(TalentsManager talents)
        {
            talents._setYourBoundariesPrefab = s_SetYourBoundaries;
        }

        public static void ConfigurePowerUps(PowerUpsManager powerUps)
        {
            powerUps.Set("_fireflyPrefab", s_Firefly).Set("_grasshopperVFX", s_GrasshopperVfx);
        }

        // ---------------- the parts the prefabs share ----------------

        /// <summary>Registers a special attack's prefab under its data's name (the data names the prefab), then points the
        /// prefab at its data.</summary>
        static void Attack(string name, GameObject prefab)
        {
            StandIn.Assets.Register(name, prefab);
            prefab.GetComponent<SpecialAttack>()._data = Asset<SpecialAttackData>(name);
        }

        /// <summary>A visual effect (no art): it goes after its time.</summary>
        static GameObject Vfx(string name, float duration)
        {
            var go = StandIn.Prefabs.Create(name, typeof(DelayedDestroy));
            go.GetComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.OnStart).Set("_delay", duration);
            return go;
        }

        /// <summary>A particle effect (no art) that the code plays, stops and destroys itself.</summary>
        static GameObject Particles(string name) => StandIn.Prefabs.Create(name, typeof(ParticleSystem), typeof(ParticleSystemRenderer));

        /// <summary>A trigger circle on its own kinematic body, as the attacks' hit areas are.</summary>
        static CircleCollider2D Trigger(GameObject go, float radius, Vector2 offset = default)
        {
            var body = go.GetComponent<Rigidbody2D>() ?? go.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            var collider = go.AddComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = radius;
            collider.offset = offset;
            return collider;
        }

        /// <summary>A child of a prefab at a local position.</summary>
        static GameObject Child(GameObject parent, string name, Vector2 position, params Type[] components)
        {
            var child = StandIn.Prefabs.Child(parent, name, components);
            child.transform.localPosition = position;
            return child;
        }

        // ---------------- the special attacks ----------------

        /// <summary>Renfield's Positive Outburst: a ring of energy that grows from him and damages every enemy it reaches.</summary>
        static GameObject PositiveOutburst()
        {
            var ring = StandIn.Prefabs.Create("Outburst");
            Trigger(ring, 0.1f);
            ring.AddComponent<PositiveOutBurstProjectile>();
            var go = StandIn.Prefabs.Create("Positive Outburst");
            var attack = go.AddComponent<PositiveOutburst>();
            attack.outburstProjectile = ring;
            attack.endCircleRange = 6f;
            attack.growSpeed = 0.6f;
            attack.damage = 100f;
            return go;
        }

        /// <summary>Rebecca's Fire Power: a machine gun in her hands fires bursts of three bullets over a wide arc for the
        /// data's time; each bullet hits, knocks back and leaves an impact.</summary>
        static GameObject FirePower()
        {
            var bullet = StandIn.Prefabs.Create("Fire Power Bullet", typeof(SpriteRenderer), typeof(DelayedDestroy));
            Trigger(bullet, 0.15f);
            bullet.GetComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.OnStart).Set("_delay", 1.5f);
            bullet.AddComponent<MachineGunBullet>().impactVfx = StandIn.Prefabs.Create("Fire Power Impact", typeof(SpriteRenderer));

            var gun = StandIn.Prefabs.Create("Machine Gun", typeof(SpriteRenderer));
            var machineGun = gun.AddComponent<MachineGun>();
            machineGun.bulletPrefab = bullet;
            machineGun.muzzlePrefab = Vfx("Fire Power Muzzle", 0.1f);
            machineGun.offset = 0.3f;
            machineGun.distanceFromPlayer = 0.5f;
            machineGun.spreadAngle = 40f;
            machineGun.knockBackForce = 50f;

            var go = StandIn.Prefabs.Create("Fire Power");
            var attack = go.AddComponent<FirePower>();
            attack.machineGunPrefab = gun;
            attack.damageModifier = 1f;
            attack.fireRate = 0.15f;
            attack.bulletSpeed = 10f;
            attack.critBonus = 10f;
            return go;
        }

        /// <summary>Mark's Critical Surge: the weapons' crit rate and radius rise for the data's time, under an aura.</summary>
        static GameObject CriticalSurge()
        {
            var go = StandIn.Prefabs.Create("Critical Surge");
            go.AddComponent<CriticalSurge>().vfxPrefab = StandIn.Prefabs.Create("Critical Surge Aura", typeof(SpriteRenderer));
            return go;
        }

        /// <summary>Bathead's Sonic Disruption: a sound wave in front of him, a weapon of its own, hits the enemies in its arc
        /// again and again, knocks them back and slows them.</summary>
        static GameObject SonicDisruption()
        {
            var wave = StandIn.Prefabs.Create("Sonic Disruption Wave", typeof(PlayerWeapon), typeof(WeaponAutoDamageOverTimeAddon));
            var collider = Trigger(wave, 1f);
            var visuals = Child(wave, "Visuals", Vector2.zero, typeof(SpriteRenderer));
            var projectile = wave.AddComponent<SonicDisruptionProjectile>()
                .Set("_data", Asset<WeaponData>("Sonic Disruption Wave"))
                .Set("_circleCollider", collider)
                .Set("visuals", visuals.transform);
            var playerWeapon = wave.GetComponent<PlayerWeapon>();
            wave.AddComponent<WeaponKnockbackAddon>()
                .Set("_weapon", projectile)
                .Set("_knockbackOriginTransform", wave.transform)
                .Set("_playerWeapons", new[] { playerWeapon });
            wave.AddComponent<WeaponStatusDealerAddon>()
                .Set("_weapon", projectile)
                .Set("_playerWeapon", playerWeapon)
                .Set("_beforeEnemyDamagedStatusesToApply", StatusesToDeal(typeof(WeaponStatusDealerAddon), new List<WeaponScriptableCondition>()))
                .Set("_afterEnemyDamagedStatusesToApply", StatusesToDeal(typeof(WeaponStatusDealerAddon), new List<WeaponScriptableCondition>(), StatusType.SonicDisruptionSlow));

            var go = StandIn.Prefabs.Create("Sonic Disruption");
            go.AddComponent<SonicDisruption>().Set("_sonicDisruptionProjectile", projectile);
            return go;
        }

        /// <summary>A status dealer's list of statuses (its nested DealStatusInfo entries), with no condition.</summary>
        static Array StatusesToDeal(Type dealer, object noConditions, params StatusType[] statuses)
        {
            Type info = dealer.GetNestedType("DealStatusInfo", System.Reflection.BindingFlags.NonPublic);
            var array = Array.CreateInstance(info, statuses.Length);
            for (int i = 0; i < statuses.Length; i++)
            {
                object entry = Activator.CreateInstance(info);
                entry.Set("<StatusType>k__BackingField", statuses[i]).Set("_applyConditions", noConditions);
                array.SetValue(entry, i);
            }
            return array;
        }

        /// <summary>The Cheerleader's Star Crusher: a spiked ball rolls in beside her, across the room and back, crushing the
        /// enemies it passes over.</summary>
        static GameObject StarCrusher()
        {
            Type projectileType = typeof(SpecialAttack).Assembly.GetType("StarCrusherProjectile");
            var ball = StandIn.Prefabs.Create("Star Crusher Ball", typeof(SpriteRenderer), typeof(GeneralDamageDealer), typeof(GeneralDamageOverTimeAddon));
            var collider = Trigger(ball, 1.2f);
            var dealer = ball.GetComponent<GeneralDamageDealer>();
            ball.GetComponent<GeneralDamageOverTimeAddon>().Set("_generalDamageDealer", dealer).Set("_defaultCooldownDuration", 0.25f);
            var onStart = new UnityEvent();
            onStart.AddPersistentCall(dealer, nameof(GeneralDamageDealer.Damage), 20f);
            var projectile = ball.AddComponent(projectileType)
                .Set("_damageOverTimeAddon", ball.GetComponent<GeneralDamageOverTimeAddon>())
                .Set("_damageDealingCollider", collider)
                .Set("_onStart", onStart);

            var go = StandIn.Prefabs.Create("Star Crusher");
            go.AddComponent<StarCrusher>().Set("_projectilePrefab", projectile);
            return go;
        }

        /// <summary>Dracula's Bat Frenzy: swarms of bats cross the screen from both sides while the two bat walls sweep the
        /// room, hitting every enemy they pass through; the walls stop when a swarm leaves the screen.</summary>
        static GameObject BatFrenzy()
        {
            var bat = StandIn.Prefabs.Create("Bat Frenzy Swarm", typeof(SpriteRenderer));
            var swarmVfx = Child(bat, "Swarm", Vector2.zero, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            bat.AddComponent<BatFrenzyMovement>()
                .Set("_batSwarmsVFX", new[] { swarmVfx.GetComponent<ParticleSystemRenderer>() })
                ._speed = 6f;

            var go = StandIn.Prefabs.Create("Bat Frenzy");
            var attack = go.AddComponent<BatFrenzy>();
            attack.batPrefab = bat;
            attack.leftBatLocations = new List<Transform>();
            attack.rightBatLocations = new List<Transform>();
            foreach (float y in new[] { 3f, 0f, -3f })
            {
                attack.leftBatLocations.Add(Child(go, "Left " + y, new Vector2(-1f, y)).transform);
                attack.rightBatLocations.Add(Child(go, "Right " + y, new Vector2(1f, y)).transform);
            }
            attack.leftCollision = BatWall(go, "Left Wall", -11f);
            attack.rightCollision = BatWall(go, "Right Wall", 11f);
            var onAttack = new UnityEvent();
            var onAttackEnd = new UnityEvent();
            foreach (var wall in new[] { attack.leftCollision, attack.rightCollision })
            {
                onAttack.AddPersistentCall(wall.gameObject, nameof(GameObject.SetActive), true);
                onAttackEnd.AddPersistentCall(wall, nameof(BatFrenzyCollision.DisableCollider));
                onAttackEnd.AddPersistentCall(wall.gameObject, nameof(GameObject.SetActive), false);
            }
            attack.Set("_onAttack", onAttack);
            attack._onAttackEnd = onAttackEnd;
            return go;
        }

        /// <summary>A wall of bats at one side of the room (off until the attack): a tall trigger that hits what it touches.</summary>
        static BatFrenzyCollision BatWall(GameObject parent, string name, float x)
        {
            var wall = Child(parent, name, new Vector2(x, 0f));
            var body = wall.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            var box = wall.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1.5f, 14f);
            wall.SetActive(false);
            return wall.AddComponent<BatFrenzyCollision>().Set("_damage", 40f);
        }

        /// <summary>Sunkissed Dracula's Scorchwing Barrage: burning bats fall from the sky on random enemies on screen (or on
        /// random points), a weapon of their own that hits and knocks back what is around the impact.</summary>
        static GameObject ScorchwingBarrage()
        {
            var meteor = StandIn.Prefabs.Create("Scorchwing Meteor Bat", typeof(PlayerWeapon), typeof(DelayedDestroy));
            var visuals = Child(meteor, "Visuals", new Vector2(0f, 6f), typeof(SpriteRenderer));
            var delayedDestroy = meteor.GetComponent<DelayedDestroy>();
            var projectile = meteor.AddComponent<MeteorBatsProjectile>()
                .Set("_data", Asset<WeaponData>("Scorchwing Meteor Bat"))
                .Set("_projectileVisualsTransform", visuals.transform)
                .Set("_playerWeapon", meteor.GetComponent<PlayerWeapon>());
            projectile.OnProjectileImpact = new UnityEvent<Vector3, Quaternion>();
            projectile.OnProjectileImpact.AddPersistentCall(delayedDestroy, nameof(DelayedDestroy.DestroyGameObject), 0.3f);
            meteor.AddComponent<WeaponKnockbackAddon>()
                .Set("_weapon", projectile)
                .Set("_knockbackOriginTransform", meteor.transform)
                .Set("_playerWeapons", new[] { meteor.GetComponent<PlayerWeapon>() });

            var go = StandIn.Prefabs.Create("Scorchwing Barrage");
            var attack = go.AddComponent<ScorchwingBarrage>();
            attack.meteorBat = projectile;
            attack.attackSpeed = 0.3f;
            return go;
        }

        /// <summary>The Gore Golem's Skullpocalypse: a big head flies up and bursts, then small heads rain on random enemies on
        /// screen (each a weapon that hits up to its pierce around where it lands); his power rises meanwhile.</summary>
        static GameObject Skullpocalypse()
        {
            var skull = SkullProjectile("Skullpocalypse Skull", 1f);
            var head = SkullProjectile("Skullpocalypse Head", 0.5f);
            var go = StandIn.Prefabs.Create("Skullpocalypse");
            var attack = go.AddComponent<Skullpocalypse>();
            attack.initProjectile = head;
            attack.subProjectile = skull;
            attack._spawnInterval = 0.2f;
            attack._spawnDelay = 0.5f;
            attack.Set("_skullpocalypseCastVfxPrefab", Vfx("Skullpocalypse Cast", 0.5f));
            return go;
        }

        static SkullpocalypseProjectile SkullProjectile(string name, float lifetime)
        {
            var go = StandIn.Prefabs.Create(name, typeof(PlayerWeapon), typeof(DelayedDestroy));
            var visuals = Child(go, "Visuals", Vector2.zero, typeof(SpriteRenderer));
            go.GetComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.OnStart).Set("_delay", lifetime);
            return go.AddComponent<SkullpocalypseProjectile>()
                .Set("_data", Asset<WeaponData>("Skullpocalypse Skull"))
                .Set("_playerWeapon", go.GetComponent<PlayerWeapon>())
                .Set("_visualsTransform", visuals.transform);
        }

        /// <summary>The Maestro's Cardaclysm: five cards (a weapon of their own) circle him and hit what they touch, while his
        /// armor and speed rise.</summary>
        static GameObject Cardaclysm()
        {
            var card = StandIn.Prefabs.Create("Cardaclysm Card", typeof(SpriteRenderer), typeof(PlayerWeapon), typeof(WeaponAutoDamageOverTimeAddon),
                typeof(OnTriggerAddDamageableToDamageableHandlerAddon));
            Trigger(card, 0.4f);
            var projectile = card.AddComponent<CardaclysmProjectile>()
                .Set("_data", Asset<WeaponData>("Cardaclysm Cards"))
                .Set("_thetaDegreesLerpSpeed", 10f);

            var go = StandIn.Prefabs.Create("Cardaclysm");
            go.AddComponent<Cardaclysm>().cardsPrefab = projectile;
            return go;
        }

        /// <summary>Makeover Renfield's Breakthrough: he turns invincible and faster and crushes the enemies he runs into,
        /// outlined and flashing, with an after-image behind him.</summary>
        static GameObject Breakthrough()
        {
            var effect = StandIn.Prefabs.Create("Breakthrough Effect");
            Trigger(effect, 0.8f, new Vector2(0f, 0.5f));
            effect.AddComponent<BreakthroughEffect>();

            var vfx = StandIn.Prefabs.Create("Breakthrough After-Image", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            vfx.AddComponent<BreakthroughVFX>().Set("_afterImageVFX", vfx.GetComponent<ParticleSystem>());

            var go = StandIn.Prefabs.Create("Breakthrough", typeof(MMF_Player));
            var feedbacks = go.GetComponent<MMF_Player>();
            feedbacks.FeedbacksList = new List<MMF_Feedback> { new MMF_SpriteRenderer(), new MMF_Flash() };
            var attack = go.AddComponent<Breakthrough>();
            attack._damage = 60f;
            attack._damageModifier = 1f;
            attack._bonusMovementSpeed = 1f;
            attack.breakThroughPrefab = effect;
            attack.vfxPrefab = vfx;
            attack.Set("_feedbackVFX", feedbacks)
                .Set("_outlineMaterial", Asset<Material>("Breakthrough Outline"))
                .Set("_defaultRenfieldOutline", Asset<Material>("Sprite-Lit-Default"));
            return go;
        }

        /// <summary>Mina's Thorned Tempest: thorns spring up in a circle that grows around her, hitting and knocking back every
        /// enemy they reach.</summary>
        static GameObject ThornedTempest()
        {
            var thorns = StandIn.Prefabs.Create("Thorns", typeof(AudioSource));
            Trigger(thorns, 1f);
            var sample = Child(thorns, "Thorn", Vector2.zero, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            thorns.AddComponent<SFXClipPlayer>().Set("_sfxAudioSource", thorns.GetComponent<AudioSource>());
            thorns.AddComponent<ThornedTempestProjectile>()
                .Set("_thornVFXSample", sample.GetComponent<ParticleSystem>())
                .Set("_thornSFXClip", Asset<SFXClip>("Thorned Tempest Thorn"));

            var go = StandIn.Prefabs.Create("Thorned Tempest");
            var attack = go.AddComponent<ThornedTempest>();
            attack.outburstProjectile = thorns;
            attack.endCircleRange = 6f;
            attack.growSpeed = 0.6f;
            attack.damage = 60f;
            return go;
        }

        /// <summary>Red Death's Time Sweep: the clock hands spin around him for the data's time, hitting every enemy in their
        /// circle every quarter second.</summary>
        static GameObject TimeSweep()
        {
            var go = StandIn.Prefabs.Create("Time Sweep", typeof(AudioSource), typeof(GeneralDamageDealer), typeof(GeneralDamageOverTimeAddon));
            Trigger(go, 4f);
            var dealer = go.GetComponent<GeneralDamageDealer>();
            var overTime = go.GetComponent<GeneralDamageOverTimeAddon>().Set("_generalDamageDealer", dealer).Set("_defaultCooldownDuration", 0.25f);
            var attack = go.AddComponent<TimeSweep>()
                .Set("_damageOverTimeAddon", overTime)
                .Set("_castVfxPrefab", Vfx("Time Sweep Cast", 0.5f))
                .Set("_despawnVfxPrefab", Vfx("Time Sweep Despawn", 0.5f))
                .Set("_attackLoopAudioSource", go.GetComponent<AudioSource>());
            attack.OnSpecialAttackStarted = new UnityEvent();
            attack.OnSpecialAttackStarted.AddPersistentCall(dealer, nameof(GeneralDamageDealer.Damage), 10f);
            attack.OnSpecialAttackStopped = new UnityEvent();
            return go;
        }

        /// <summary>Remy's Blazing Wheelstorm: two flaming wheels spiral out around him for the data's time, hitting what they
        /// pass through.</summary>
        static GameObject BlazingWheelstorm()
        {
            var go = StandIn.Prefabs.Create("Blazing Wheelstorm");
            var wheels = new BlazingWheelstormProjectile[2];
            for (int i = 0; i < 2; i++)
            {
                var wheel = Child(go, "Wheel " + (i + 1), Vector2.zero, typeof(SpriteRenderer));
                Trigger(wheel, 0.5f);
                wheels[i] = wheel.AddComponent<BlazingWheelstormProjectile>().Set("direction", i == 0 ? 1 : -1);
            }
            go.AddComponent<BlazingWheelstormRotation>()
                .Set("rotateSpeed", 200f)
                .Set("wheelMoveSpeed", 2f)
                .Set("maxRadius", 3f)
                .Set("projectiles", wheels);
            return go;
        }

        /// <summary>Sister Charlotte's Divine Immolation: flaming doves circle her for the data's time, burning the enemies
        /// around her; she is invincible meanwhile.</summary>
        static GameObject DivineImmolation()
        {
            var go = StandIn.Prefabs.Create("Divine Immolation", typeof(AudioSource), typeof(GeneralDamageDealer), typeof(GeneralDamageOverTimeAddon));
            Trigger(go, 2.5f);
            var doves = Child(go, "Doves", Vector2.zero, typeof(SpriteRenderer));
            doves.SetActive(false);
            var dealer = go.GetComponent<GeneralDamageDealer>();
            var overTime = go.GetComponent<GeneralDamageOverTimeAddon>().Set("_generalDamageDealer", dealer).Set("_defaultCooldownDuration", 0.5f);
            var attack = go.AddComponent<DivineImmolation>()
                .Set("_damageOverTimeAddon", overTime)
                .Set("_attackLoopAudioSource", go.GetComponent<AudioSource>());
            attack.OnSpecialAttackStarted = new UnityEvent();
            attack.OnSpecialAttackStarted.AddPersistentCall(dealer, nameof(GeneralDamageDealer.Damage), 15f);
            attack.OnSpecialAttackStarted.AddPersistentCall(doves, nameof(GameObject.SetActive), true);
            attack.OnSpecialAttackStopped = new UnityEvent();
            attack.OnSpecialAttackStopped.AddPersistentCall(doves, nameof(GameObject.SetActive), false);
            return go;
        }

        /// <summary>Teddy Lobo's Pathetic Rage: the weapons' cooldowns drop and their damage rises for the data's time.</summary>
        static GameObject PatheticRage()
        {
            var go = StandIn.Prefabs.Create("Pathetic Rage");
            go.AddComponent<PatheticRage>().vfxPrefab = StandIn.Prefabs.Create("Pathetic Rage Aura", typeof(SpriteRenderer));
            return go;
        }

        /// <summary>Flashy Entrance: Renfield vanishes, reappears and strikes every enemy in a circle around him (no character's
        /// data names it).</summary>
        static GameObject FlashyEntrance()
        {
            var go = StandIn.Prefabs.Create("Flashy Entrance");
            Trigger(go, 1f);
            var attack = go.AddComponent<FlashyEntrance>();
            attack._radius = 4f;
            attack._damage = 80f;
            attack._renfieldDisappears = 0.5f;
            attack._renfieldAppears = 0.5f;
            attack.flashyEntranceVFX = StandIn.Prefabs.Create("Flashy Entrance Strike", typeof(SpriteRenderer));
            attack.vfxDuration = 1f;
            attack.Set("disappearVfx", Particles("Flashy Entrance Disappear").GetComponent<ParticleSystem>())
                .Set("appearVfx", Particles("Flashy Entrance Appear").GetComponent<ParticleSystem>());
            return go;
        }

        // ---------------- power-up bugs, statuses' effects, talents ----------------

        /// <summary>A power-up bug: a living bug (body, sprite, trigger) the player eats by touching it; its power-up data
        /// names this prefab, so the prefab is registered before the data is read.</summary>
        static void PowerUpBug(string name)
        {
            var go = StandIn.Prefabs.Create(name + " Collectible", typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(CircleCollider2D));
            go.GetComponent<Rigidbody2D>().gravityScale = 0f;
            var collider = go.GetComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = 0.4f;
            var bug = go.AddComponent<PowerUpCollectible>().Set("_takenVfx", Vfx(name + " Taken", 0.5f));
            StandIn.Assets.Register(go.name, go);
            bug.Set("_powerUpData", Asset<PowerUps>(name + " Power-Up"));
        }

        /// <summary>The Firefly power-up: fireflies around the player that burn the enemies inside their circle.</summary>
        static FireflyPowerUp Firefly()
        {
            var go = StandIn.Prefabs.Create("Fireflies");
            Trigger(go, 0.5f);
            Child(go, "Fireflies", Vector2.zero, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            return go.AddComponent<FireflyPowerUp>().Set("_powerupData", Asset<PowerUps>("Firefly Power-Up")).Set("_radius", 1.5f);
        }

        /// <summary>The Grasshopper power-up's trail (its first child) and sparks behind the player.</summary>
        static GameObject GrasshopperVfx()
        {
            var go = StandIn.Prefabs.Create("Grasshopper Vfx");
            StandIn.Prefabs.Child(go, "Trail", typeof(TrailRenderer));
            StandIn.Prefabs.Child(go, "Sparks", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            return go;
        }

        /// <summary>The Century Pistol's speed bonus effect: a trail and sparks it stops before it goes.</summary>
        static GameObject CenturyPistolVfx()
        {
            var go = StandIn.Prefabs.Create("Century Pistol Vfx");
            var trail = StandIn.Prefabs.Child(go, "Trail", typeof(TrailRenderer));
            var sparks = StandIn.Prefabs.Child(go, "Sparks", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            go.AddComponent<VFX>()
                .Set("_trailRenderers", new[] { trail.GetComponent<TrailRenderer>() })
                .Set("_particleSystems", new[] { sparks.GetComponent<ParticleSystem>() });
            return go;
        }

        /// <summary>Set Your Boundaries: the circle around the player whose enemies are pushed away when the player is hurt
        /// (the talent sets its radius).</summary>
        static SetYourBoundariesKnockback SetYourBoundaries()
        {
            var go = StandIn.Prefabs.Create("Set Your Boundaries");
            Trigger(go, 1.5f, new Vector2(0f, 0.5f));
            var boundaries = go.AddComponent<SetYourBoundariesKnockback>();
            boundaries._knockbackForce = 150f;
            return boundaries;
        }
    }
}
