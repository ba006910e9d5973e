// The boss prefabs of the stages, built from the game's own boss components and registered under their names, and the
// artifacts bosses drop. Each boss is what its .prefab file would hold: the boss class with its serialized settings (its data,
// weapons and projectiles, hitboxes, effects), the body the player's weapons hit (layer Enemy), the feet circle, the
// contact-damage trigger, the A* agent, BossConfiguration (its artifact drops and the victory music), and an Animator with a
// blank clip for each state the boss's code plays or triggers: its length and the animation events the code relies on (the
// moments an attack fires, OnAnimationFinished), so that the states move on by the game's own code. Also the boss fight's
// canvas (Resources "BossFightCanvas"), the off-screen arrow, and the waypoints each boss expects of its boss room.
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Weapons;
using MoreMountains.Feedbacks;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static class StageBosses
    {
        /// <summary>The artifact prefabs bosses drop (BossConfiguration's drop table), which CollectiblesManager pools.</summary>
        static readonly string[] Artifacts = { "Silver Locket", "Golden Chalice", "Jeweled Crown" };

        static GameObject s_arrowConnector;

        public static void Register()
        {
            foreach (string artifact in Artifacts) StandIn.Assets.Register(artifact, Artifact(artifact));
            StandIn.Assets.Register("BossFightCanvas", BossFightCanvas());
            s_arrowConnector = ArrowConnector();

            ParadeFloat();
            ApacheJoe();
            ChrisMarcos();
            GigaLupus();
            EllaLobo();
            TeddyLobo();
            VampireHunter();
            VanHelsing();
            Dracula();
            DraculaFamiliars();
        }

        /// <summary>The artifacts a boss drops on the Save route (its BossConfiguration's drop table), pooled by the
        /// CollectiblesManager; and the BossArrowManager beside GameplayManager (the collectibles manager's parent, Managers),
        /// with the off-screen arrow it spawns for a boss.</summary>
        public static void ConfigureCollectibles(CollectiblesManager collectibles)
        {
            collectibles.Set("_artifactList", Artifacts.Select(a => Asset<GameObject>(a).GetComponent<Artifact>()).ToList());
            collectibles.transform.parent.gameObject.AddComponent<BossArrowManager>().bossArrowConnector = s_arrowConnector.GetComponent<BossEdgeTracker>();
        }

        // ---------------- the boss room ----------------

        /// <summary>The waypoints a boss expects of its boss room (RoomSegments' boss waypoints, local to a 24 by 14 room
        /// centered on its origin, BossPos being where it spawns): Apache Joe's "&lt;" and "&gt;" (top, middle and bottom left,
        /// then right), Giga Lupus' triangle walked back and forth, Teddy Lobo's two side walls, Ella Lobo's four corners, Van
        /// Helsing's and Dracula's room center then the south-west, north-east, north-west and south-east corners. The others
        /// use BossPos only.</summary>
        public static Vector2[] BossWaypoints(Enemy boss) => boss switch
        {
            ApacheJoeBoss => new[] { new Vector2(-8f, 4f), new Vector2(-10f, 0f), new Vector2(-8f, -4f), new Vector2(8f, 4f), new Vector2(10f, 0f), new Vector2(8f, -4f) },
            GigaLupusBoss => new[] { new Vector2(-7f, -3f), new Vector2(0f, 4f), new Vector2(7f, -3f) },
            TeddyLoboBoss => new[] { new Vector2(-10f, 0f), new Vector2(10f, 0f) },
            EllaLoboBoss => new[] { new Vector2(-10f, -5f), new Vector2(10f, 5f), new Vector2(-10f, 5f), new Vector2(10f, -5f) },
            VanHelsingBoss or DraculaBoss => new[] { Vector2.zero, new Vector2(-10f, -5f), new Vector2(10f, 5f), new Vector2(-10f, 5f), new Vector2(10f, -5f) },
            _ => new Vector2[0]
        };

        /// <summary>Puts a boss's waypoints into a room (children "Boss Waypoint n", the room's boss waypoints), as a boss
        /// room for that boss holds them.</summary>
        public static void PlaceBossWaypoints(RoomSegments room, Enemy boss)
        {
            var waypoints = new List<Transform>();
            foreach (var position in BossWaypoints(boss))
            {
                var waypoint = StandIn.Prefabs.Child(room.gameObject, "Boss Waypoint " + (waypoints.Count + 1));
                waypoint.transform.localPosition = position;
                waypoints.Add(waypoint.transform);
            }
            room.Set("_bossWaypoints", waypoints);
        }

        // ---------------- shared pieces ----------------

        /// <summary>The boss fight's canvas: the boss's name as it is introduced, then its name over its HP bar, which fills
        /// by the boss's HP; the bar plays its outro when the boss dies.</summary>
        static GameObject BossFightCanvas()
        {
            var go = StandIn.Prefabs.Create("BossFightCanvas", typeof(RectTransform), typeof(Canvas));
            go.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            go.GetComponent<Canvas>().sortingOrder = 3;
            var intro = StandIn.Prefabs.Child(go, "Intro", typeof(RectTransform), typeof(Animator));
            Animator(intro, Controller("Boss Intro", State("Intro", 2f), State("Shown", 0f)));
            var introName = StandIn.Prefabs.Child(intro, "Name", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            var bar = StandIn.Prefabs.Child(go, "HpBar", typeof(RectTransform), typeof(Animator));
            Animator(bar, Controller("Boss HP Bar", State("Show", 0.5f), State("Outro", 1f, enteredBy: new[] { "Outro" })));
            var barName = StandIn.Prefabs.Child(bar, "Name", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            var fill = StandIn.Prefabs.Child(bar, "Boss HP", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            fill.type = Image.Type.Filled;
            fill.fillAmount = 1f;
            var canvas = go.AddComponent<BossFightCanvas>();
            canvas.bossIntroNameDisplay = introName;
            canvas.bossHpBarNameDisplay = barName;
            canvas.bossHpBarFill = fill;
            canvas.hpBarAnimator = bar.GetComponent<Animator>();
            canvas.introSequenceAnimator = intro.GetComponent<Animator>();
            return go;
        }

        /// <summary>The arrow at the screen's edge that points to a boss off screen.</summary>
        static GameObject ArrowConnector()
        {
            var go = StandIn.Prefabs.Create("Boss Arrow", typeof(BossEdgeTracker));
            var tracker = go.GetComponent<BossEdgeTracker>();
            tracker.pointer = StandIn.Prefabs.Child(go, "Pointer").transform;
            tracker.spriteObj = StandIn.Prefabs.Child(go, "Icon", typeof(SpriteRenderer));
            tracker.screenEdgeOffset = 1f;
            return go;
        }

        /// <summary>An artifact: a treasure the player takes by touching it, worth its coins.</summary>
        static GameObject Artifact(string name)
        {
            var go = StandIn.Prefabs.Create(name, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Artifact));
            var collider = go.GetComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = 0.4f;
            go.GetComponent<Artifact>().artifactData = Asset<ArtifactData>(name);
            return go;
        }

        /// <summary>A visual effect (no art): it goes after its time.</summary>
        static GameObject Vfx(string name, float duration = 1f)
        {
            var go = StandIn.Prefabs.Create(name, typeof(ParticleSystem), typeof(DelayedDestroy));
            go.GetComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.OnStart).Set("_delay", duration);
            return go;
        }

        /// <summary>A child object of a prefab at a local position.</summary>
        static GameObject Child(Component parent, string name, Vector2 position, params Type[] components)
        {
            var child = StandIn.Prefabs.Child(parent.gameObject, name, components);
            child.transform.localPosition = position;
            return child;
        }

        /// <summary>A child object that starts inactive (an effect the boss turns on).</summary>
        static GameObject Inactive(Component parent, string name, params Type[] components)
        {
            var child = Child(parent, name, Vector2.zero, components);
            child.SetActive(false);
            return child;
        }

        /// <summary>A hitbox: a trigger that hurts the player who enters it (EnemyWeapon), by its owner's damage or its own.</summary>
        static EnemyWeapon Hitbox(GameObject go, Enemy owner, float radius, float overrideDamage = -1f, float knockback = 2f, DamageType damageType = DamageType.Contact)
        {
            var collider = go.GetComponent<CircleCollider2D>();
            if (collider == null) collider = go.AddComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = radius;
            var weapon = go.AddComponent<EnemyWeapon>();
            weapon.Set("_enemy", owner).Set("_overrideDamage", overrideDamage).Set("_knockback", knockback).Set("damageType", damageType);
            return weapon;
        }

        /// <summary>A hitbox on a boss, off until its attack clip turns it on.</summary>
        static EnemyWeapon BossHitbox(Enemy owner, string name, Vector2 position, float radius, float knockback = 2f)
        {
            var go = Child(owner, name, position);
            var weapon = Hitbox(go, owner, radius, knockback: knockback);
            go.SetActive(false);
            return weapon;
        }

        /// <summary>A projectile that hurts the player it reaches, by its own damage, gone after its time.</summary>
        static GameObject Hazard(string name, float radius, float damage, float lifetime, DamageType damageType = DamageType.Contact, params Type[] components)
        {
            var go = StandIn.Prefabs.Create(name, new[] { typeof(SpriteRenderer), typeof(DelayedDestroy) }.Concat(components).ToArray());
            Hitbox(go, null, radius, damage, 0f, damageType);
            go.GetComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.OnStart).Set("_delay", lifetime);
            return go;
        }

        /// <summary>An enemy bullet: a small trigger on a kinematic body, gone after its time or its range.</summary>
        static BulletEnemyWeapon Bullet(string name, float radius = 0.12f, float despawnTime = 4f, float maxDistance = 16f) =>
            StageEnemies.Bullet<BulletEnemyWeapon>(name, radius, despawnTime, maxDistance);

        /// <summary>A gun held at the boss's center: its bullets fly at the given speed.</summary>
        static T Gun<T>(Enemy owner, string name, BulletEnemyWeapon bullet, float projectileSpeed, string data = null) where T : GunWeapon
        {
            var gun = Child(owner, name, Vector2.zero).AddComponent<T>();
            gun.Set("_owner", owner).Set("_bulletPrefab", bullet).Set("_projectileSpeed", projectileSpeed);
            if (data != null) gun.Set("_data", Asset<WeaponData>(data));
            return gun;
        }

        /// <summary>A grenade (or anything thrown in an arc): it flies to its target and calls back its thrower there.</summary>
        static BossGrenadeProjectile Grenade(string name, float duration, float amplitude)
        {
            var go = StandIn.Prefabs.Create(name, typeof(SpriteRenderer), typeof(BossGrenadeProjectile));
            return go.GetComponent<BossGrenadeProjectile>().Set("_duration", duration).Set("_amplitude", amplitude);
        }

        /// <summary>The blast where a grenade lands: it hurts the player within its radius.</summary>
        static BossGrenadeExplosion Explosion(string name, float radius)
        {
            var go = Vfx(name, 1f);
            return go.AddComponent<BossGrenadeExplosion>().Set("_radius", radius);
        }

        /// <summary>The circle marking where something will land.</summary>
        static GameObject AreaIndicator(string name) => StandIn.Prefabs.Create(name, typeof(SpriteRenderer));

        /// <summary>A clip entered by a trigger (or played by name when trigger is null), back to the given state when it ends.</summary>
        static AnimatorStateDefinition Clip(string name, float length, string trigger, string next, params (string function, float time)[] events) =>
            State(name, length, next: next, enteredBy: trigger != null ? new[] { trigger } : null, events: events);

        /// <summary>A looping clip, entered by the given conditions.</summary>
        static AnimatorStateDefinition Loop(string name, params string[] enteredBy) => State(name, 0.8f, loop: true, enteredBy: enteredBy);

        /// <summary>The hurt reaction ("takeDamage"), only from the states listed (an attack clip is never cut short by it).</summary>
        static AnimatorStateDefinition Hurt(string name, string next, params string[] from) =>
            State(name, 0.3f, next: next, enteredBy: from.Select(f => f + ":takeDamage").ToArray());

        /// <summary>A boss: a dynamic body without gravity whose capsule, on layer Enemy, is the hurtbox the player's weapons
        /// find; the sprite first (the one Enemy finds), which dissolves out on death; the feet circle it meets the environment
        /// with; the contact-damage trigger; the A* agent and the point it heads for; its BossConfiguration. Its body weighs
        /// 1000, above Teddy Lobo's MovableMass (500), so the weapons' knockback (Enemy.Knockback moves bodies of mass up to
        /// 100) leaves it alone.</summary>
        static T Boss<T>(string name, string data, RuntimeAnimatorController controller, Vector2 size, bool pathfinding = true) where T : Enemy
        {
            var enemy = Unit<T>(name, data, controller, size, pathfinding, contact: true);
            enemy.GetComponent<Rigidbody2D>().mass = 1000f;
            Configuration(enemy.gameObject);
            StandIn.Assets.Register(name, enemy.gameObject);
            return enemy;
        }

        /// <summary>A boss's BossConfiguration: artifacts worth 300 to 600 coins dropped on the Save route (and the music its
        /// death brings).</summary>
        static void Configuration(GameObject boss) =>
            boss.AddComponent<BossConfiguration>().Set("onlyDropOnSaveRoute", true)
                .Set("totalArtifactMinimumValue", 300f).Set("totalArtifactMaximumValue", 600f)
                .Set("artifactDropTable", Asset<ArtifactDropTable>("Boss Artifact Drop Table"));

        /// <summary>The parts of a boss or of one of its fighters (see Boss).</summary>
        static T Unit<T>(string name, string data, RuntimeAnimatorController controller, Vector2 size, bool pathfinding, bool contact, GameObject parent = null) where T : Enemy
        {
            var types = StageEnemies.BodyTypes;
            var go = parent != null ? StandIn.Prefabs.Child(parent, name, types) : StandIn.Prefabs.Create(name, types);
            var sprite = StageEnemies.Body(go, size, controller);
            var target = StandIn.Prefabs.Child(go, "Target");

            var enemy = go.AddComponent<T>();
            if (contact)
            {
                var trigger = StandIn.Prefabs.Child(go, "ContactDamage", typeof(CircleCollider2D), typeof(EnemyContactDamageTrigger));
                var collider = trigger.GetComponent<CircleCollider2D>();
                collider.isTrigger = true;
                collider.radius = size.x * 0.6f;
                collider.offset = new Vector2(0f, size.y / 2f);
                trigger.GetComponent<EnemyContactDamageTrigger>().Set("_enemy", enemy);
            }
            if (pathfinding)
            {
                go.AddComponent<Seeker>();
                enemy.AIPath = go.AddComponent<AIPath>();
                enemy.AIPath.radius = size.x / 2f;
                // Close to the point: some states wait to be within 0.05 of one (VampireHunterReturnToCenterState, Ella Lobo's
                // and Dracula's IsCloseToTargetPosition). Those that only chase the player stop short of them (A*'s 0.2).
                enemy.AIPath.endReachedDistance = 0.01f;
                enemy.DestinationSetter = go.AddComponent<AIDestinationSetter>();
            }
            enemy.Set("_data", Asset<EnemyData>(data))
                .Set("_renderer", sprite.GetComponent<SpriteRenderer>())
                .Set("_layersToCheck", (LayerMask)LayerMask.GetMask("Player", "Enemy", "Environment"))
                .Set("_usePathfinding", pathfinding);
            enemy.movementBehavior = global::Enemy.MovementBehavior.RunTowardsPlayer;
            enemy.spawnBehavior = global::Enemy.SpawnBehavior.Door;
            enemy.TargetTransform = target.transform;
            return enemy;
        }

        // ---------------- the bosses ----------------

        /// <summary>The Parade Float (French Quarter): a float that stands where it stops; its states are empty in the game's
        /// code, so it only hurts the player who runs into it. Below half its HP (its second phase) it moves and fires faster
        /// and the wave changes.</summary>
        static void ParadeFloat()
        {
            var controller = Controller("ParadeFloat Animator", Loop("ParadeFloat_Idle"), Hurt("ParadeFloat_Hurt", "ParadeFloat_Idle", "ParadeFloat_Idle"));
            var boss = Boss<ParadeFloatBoss>("ParadeFloat", "Parade Float Boss", controller, new Vector2(2.4f, 1.6f), pathfinding: false);
            var shotgun = Gun<ShotgunWeapon>(boss, "Shotgun", Bullet("Parade Float Bead"), 5f);
            shotgun.Set("_bulletNumber", 5).Set("_bulletSpread", 60f);
            boss.Set("_shotgun", shotgun).Set("_weaponHitbox", Child(boss, "WeaponHitbox", new Vector2(-1f, 0.5f)).transform).Set("_weaponOffsetX", 1f)
                .Set("_fireOffsetY", 0.8f)
                .Set("_enemyWaveFirstPhase", Asset<EnemyWaveData>("French Quarter Wave 2"))
                .Set("_enemyWaveSecondPhase", Asset<EnemyWaveData>("French Quarter Wave 3"))
                .Set("vfxPivot", Child(boss, "VfxPivot", Vector2.zero).transform)
                .Set("_dashVFXSpawnPoint", Child(boss, "DashVfxPoint", Vector2.zero).transform)
                .Set("_dashVFX", Vfx("Parade Float Dash"));
        }

        /// <summary>Apache Joe (St. Louis Cemetery): walks the room's "&lt;" (or "&gt;") of waypoints, throwing knives at the
        /// player at each, then charges at the player, and across the room (through its center, throwing knives all around,
        /// once below half HP). Hurt enough, he charges away from the player and throws more knives; below half and a third
        /// of his HP he throws more knives, then slowing ones, and charges at the player twice.</summary>
        static void ApacheJoe()
        {
            // ThrowKnivesAfterChargeAway takes the extra knives as the event's int.
            var afterChargeAway = Clip("ApacheJoe_AttackAfterChargeAway", 0.8f, "attackAfterChargeAway", "ApacheJoe_Run", ("OnAnimationFinished", 0.8f));
            afterChargeAway.clip.AddEvent(new AnimationEvent { functionName = "ThrowKnivesAfterChargeAway", time = 0.4f, intParameter = 3 });
            var controller = Controller("ApacheJoe Animator",
                Loop("ApacheJoe_Run"),
                Clip("ApacheJoe_Attack", 0.8f, "attack", "ApacheJoe_Run", ("ThrowKnives", 0.4f), ("OnAnimationFinished", 0.8f)),
                Clip("ApacheJoe_AttackFromCenter", 1f, "attackFromCenter", "ApacheJoe_Run", ("KnifeVFX", 0.3f), ("ThrowKnivesFromCenter", 0.5f), ("OnAnimationFinished", 1f)),
                afterChargeAway,
                Loop("ApacheJoe_Charge", "chargeStart"),
                Clip("ApacheJoe_ChargeEnd", 0.5f, "chargeEnd", "ApacheJoe_Run", ("OnAnimationFinished", 0.5f)),
                Clip("ApacheJoe_Death", 1.5f, null, "", ("OnAnimationFinished", 1.5f)),
                Hurt("ApacheJoe_Hurt", "ApacheJoe_Run", "ApacheJoe_Run"));

            var boss = Boss<ApacheJoeBoss>("ApacheJoe", "Apache Joe Boss", controller, new Vector2(0.6f, 1.1f));
            var knives = Gun<ShotgunWeapon>(boss, "ThrowingKnives", Bullet("Throwing Knife"), 7f);
            knives.Set("_bulletNumber", 3).Set("_bulletSpread", 30f);
            var slowingKnife = Bullet("Slowing Throwing Knife");
            slowingKnife.Set("_statusesToAfflict", new[] { new StatusAffliction { statusType = StatusType.Slow, afflictionChance = 100f } });
            var spawnPoint = Child(boss, "ChargeVfxPoint", Vector2.zero);
            boss.Set("_throwingKnives", knives).Set("_fireOffsetX", 0.2f).Set("_fireOffsetY", 0.5f)
                .Set("_slowDebuffThrowingKnifePrefab", slowingKnife)
                .Set("_chargeVFXSpawnPoint", spawnPoint.transform)
                .Set("_trailRenderer", Child(boss, "ChargeTrail", Vector2.zero, typeof(TrailRenderer)).GetComponent<TrailRenderer>())
                .Set("_smokeTrailVFX", Inactive(boss, "SmokeTrail", typeof(ParticleSystem)))
                .Set("_chargeVFX", Vfx("Apache Joe Charge"))
                .Set("_KnifeStormVFX", Vfx("Apache Joe Knife Storm"))
                .Set("_InvunerabilityIndicatoVFX", Inactive(boss, "InvulnerabilityIndicator", typeof(SpriteRenderer)));
            boss.GetComponentInChildren<TrailRenderer>().emitting = false;
        }

        /// <summary>Chris Marcos (Livespring High): keeps away from the player (running at them after a rapid fire), fires his
        /// shotgun every few seconds (every third time three shots and a slug, then a coffee break while invulnerable), and
        /// shoulder-knocks a player who comes close: the knock stuns a player it sends into something. Below half HP he moves
        /// and fires faster and the wave changes.</summary>
        static void ChrisMarcos()
        {
            var knock = Clip("ChrisMarcos_Knock", 0.8f, "knock", "ChrisMarcos_Run", ("ChargeVFX", 0.1f), ("DashTowardsPlayer", 0.2f), ("OnKnockFinished", 0.8f));
            knock.clip.SetCurve("WeaponHitboxPivot/KnockWeapon", typeof(GameObject), "m_IsActive", StageEnemies.Pulse(0.2f, 0.5f));
            var controller = Controller("ChrisMarcos Animator",
                Loop("ChrisMarcos_Run"),
                Clip("ChrisMarcos_Firing", 0.6f, "firing", "ChrisMarcos_Run", ("FireGun", 0.3f), ("OnAnimationFinished", 0.6f)),
                knock,
                Clip("ChrisMarcos_Coffee", 2f, null, "ChrisMarcos_Run", ("OnAnimationFinished", 2f)),
                Clip("ChrisMarcos_Retreat", 1.2f, null, "", ("OnDeathRunAnimationStart", 0f)),
                Hurt("ChrisMarcos_Hurt", "ChrisMarcos_Run", "ChrisMarcos_Run"));
            var boss = Boss<ChrisMarcosBoss>("ChrisMarcos", "Chris Marcos Boss", controller, new Vector2(0.6f, 1.1f));
            var pivot = Child(boss, "WeaponHitboxPivot", new Vector2(0f, 0.5f));
            var knockWeapon = Child(pivot.GetComponent<Transform>(), "KnockWeapon", new Vector2(0.5f, 0f));
            var weapon = Hitbox(knockWeapon, boss, 0.45f, knockback: 6f);
            knockWeapon.SetActive(false);
            var shotgun = Gun<ShotgunWeapon>(boss, "Shotgun", Bullet("Chris Marcos Pellet", 0.1f, 2f, 9f), 7f, "Chris Marcos Shotgun");
            shotgun.Set("_bulletNumber", 5).Set("_bulletSpread", 40f);
            var slugGun = Gun<GunWeapon>(boss, "SlugGun", Bullet("Chris Marcos Slug", 0.2f, 3f, 14f), 9f, "Chris Marcos Shotgun");
            boss.Set("<WeaponHitboxPivot>k__BackingField", pivot.transform)
                .Set("<KnockWeapon>k__BackingField", weapon)
                .Set("<Shotgun>k__BackingField", shotgun)
                .Set("<SlugGun>k__BackingField", slugGun)
                .Set("<FireOffsetY>k__BackingField", 0.6f)
                .Set("_enemyWaveFirstPhase", Asset<EnemyWaveData>("Livespring High Wave 2"))
                .Set("_enemyWaveSecondPhase", Asset<EnemyWaveData>("Livespring High Wave 3"))
                .Set("_knockVfxSpawnPoint", Child(boss, "KnockVfxPoint", new Vector2(0.4f, 0.5f)).transform)
                .Set("_knockVfxPrefab", Vfx("Chris Marcos Knock"))
                .Set("_InvunerabilityIndicatoVFX", Inactive(boss, "InvulnerabilityIndicator", typeof(SpriteRenderer)));
        }

        /// <summary>Giga Lupus (Bayou): throws grenades around the player, howls, spins firing a spiral of bullets, walks to
        /// the next corner of the room's triangle and starts over (every second time grenades all around himself). When he
        /// has lost a fifth of his HP he jumps back (invulnerable) and spins; below a fifth of his HP he throws more grenades
        /// and rests less.</summary>
        static void GigaLupus()
        {
            var controller = Controller("GigaLupus Animator",
                Loop("GigaLupus_Idle"),
                Loop("GigaLupus_WalkW"),
                Clip("GigaLupus_ThrowGrenade", 1f, null, "GigaLupus_Idle", ("ThrowGrenade", 0.5f), ("OnAnimationFinished", 1f)),
                Clip("GigaLupus_ThrowGrenadeAroundSelf", 1.6f, null, "GigaLupus_Idle", ("ThrowGrenade", 0.4f), ("ThrowGrenade", 0.8f), ("ThrowGrenade", 1.2f), ("OnAnimationFinished", 1.6f)),
                Clip("GigaLupus_Howl", 1.5f, null, "GigaLupus_Idle", ("FadeInAura", 0f), ("Howl", 0.5f), ("PlayHowlFeedback", 0.5f)),
                Loop("GigaLupus_Attack"),
                Clip("GigaLupus_JumpBack", 0.8f, null, "GigaLupus_Idle", ("JumpBack", 0.05f), ("OnAnimationFinished", 0.8f)),
                Clip("GigaLupus_Death", 1.5f, null, "", ("StopVFXs", 0f), ("ReturnToDefaultMaterial", 0f), ("OnAnimationFinished", 1.5f)),
                Hurt("GigaLupus_Hurt", "GigaLupus_Idle", "GigaLupus_Idle"));
            var boss = Boss<GigaLupusBoss>("GigaLupus", "Giga Lupus Boss", controller, new Vector2(1f, 1.6f));
            var gun = Gun<GunWeapon>(boss, "SpiralGun", Bullet("Giga Lupus Bullet"), 5f);
            var aura = Child(boss, "DarkAura", Vector2.zero, typeof(ParticleSystem));
            var howl = Child(boss, "Howl", new Vector2(0.35f, 0.7f), typeof(ParticleSystem));
            boss.Set("<GrenadeAreaIndicatorPrefab>k__BackingField", AreaIndicator("Grenade Area"))
                .Set("<GrenadeExplosionPrefab>k__BackingField", Explosion("Grenade Explosion", 1f))
                .Set("<GrenadeProjectilePrefab>k__BackingField", Grenade("Grenade", 1f, 1.5f))
                .Set("<GrenadeDamage>k__BackingField", 15f)
                .Set("<DarkAuraVFX>k__BackingField", aura.GetComponent<ParticleSystem>())
                .Set("<HowlPrefab>k__BackingField", howl.GetComponent<ParticleSystem>())
                .Set("<SwirlVFXPrefab>k__BackingField", Vfx("Giga Lupus Swirl", 2f))
                .Set("<HowlFeedback>k__BackingField", Child(boss, "HowlFeedback", Vector2.zero, typeof(MMFeedbacks)).GetComponent<MMFeedbacks>())
                .Set("<GrenadeSpawnPointTransform>k__BackingField", Child(boss, "GrenadeSpawnPoint", new Vector2(0f, 1.2f)).transform)
                .Set("<GunWeapon>k__BackingField", gun)
                .Set("<SpiralFireDuration>k__BackingField", 4f);
        }

        /// <summary>Ella Lobo (Lobo Stronghold) and her bodyguards: she laughs and calls a ring of bodyguards around her (they
        /// take half the damage she would), who keep between her and the player, shoot outward now and then, shoot the ceiling
        /// (chandeliers fall on the player) and charge the player once hurt enough; as they fall she runs off with the rest
        /// and they rapid-fire. Without bodyguards she runs away from the player to the room's far corners, then back to her
        /// spot to laugh again.</summary>
        static void EllaLobo()
        {
            var controller = Controller("EllaLobo Animator",
                Loop("EllaLobo_Idle"),
                Loop("EllaLobo_Run", "EllaLobo_Idle:isRunning", "EllaLobo_Laugh:isRunning"),
                Clip("EllaLobo_Laugh", 1.5f, "laugh", "EllaLobo_Idle", ("DespawnBodyguards", 0.2f), ("SpawnBodyguards", 0.6f), ("SwitchToIdleState", 1.5f)),
                State("EllaLobo_Angry", 0.8f, next: "EllaLobo_Idle", enteredBy: new[] { "EllaLobo_Idle:EllaLoboAngry", "EllaLobo_Run:EllaLoboAngry" },
                    events: ("FinishedAngryAnimation", 0.8f)),
                Clip("EllaLobo_Death", 1.5f, "dead", "", ("OnAnimationFinished", 1.5f)),
                Hurt("EllaLobo_Hurt", "EllaLobo_Idle", "EllaLobo_Idle", "EllaLobo_Run"));
            var boss = Boss<EllaLoboBoss>("EllaLobo", "Ella Lobo Boss", controller, new Vector2(0.6f, 1.1f));
            var orchestrator = boss.gameObject.AddComponent<LoboBodyguardOrchestrator>();
            orchestrator.Set("_ellaLoboBoss", boss).Set("_bodyguardPrefab", LoboBodyguard())
                .Set("_blockingCount", 3).Set("_angleDifference", 30f)
                .Set("_bodyguardShootNormalInterval", 5f).Set("_bodyguardShootRapidStateDuration", 3f).Set("_bodyguardShootRapidInterval", 0.25f);
            var collision = Child(boss, "BodyguardCircle", new Vector2(0f, 0.5f), typeof(CircleCollider2D), typeof(EllaLoboCollision));
            collision.GetComponent<CircleCollider2D>().isTrigger = true;
            collision.GetComponent<CircleCollider2D>().radius = 2f;
            collision.GetComponent<EllaLoboCollision>().Set("_ellaLoboBoss", boss);
            boss.Set("<LaughSpawnAmount>k__BackingField", 8).Set("<LaughSpawnRadius>k__BackingField", 1.5f).Set("<LaughStateBufferTime>k__BackingField", 12)
                .Set("_chandelierImpactAreaIndicatorPrefab", AreaIndicator("Chandelier Area"))
                .Set("_chandelierProjectilePrefab", Grenade("Chandelier", 1f, 0f))
                .Set("_chandelierExplosionPrefab", Explosion("Chandelier Crash", 1f))
                .Set("_orchestrator", orchestrator);
        }

        /// <summary>A bodyguard of Ella Lobo: keeps its place in the ring around her (turned toward the player), swings its
        /// baton now and then, shoots outward, at the ceiling, or rapidly as told, and charges the player once hurt enough.</summary>
        static LoboBodyguard LoboBodyguard()
        {
            // The baton swing (BatonThugEnemy.Attack's "attack") comes only from walking or standing in the ring, not while shooting.
            var attack = State("LoboBodyguard_Attack", 0.6f, next: "LoboBodyguard_Idle", enteredBy: new[] { "LoboBodyguard_Idle:attack", "LoboBodyguard_WalkW:attack" },
                events: new[] { ("PlayAttackAnimation", 0f), ("ShieldBashVFX", 0.2f), ("OnAnimationFinished", 0.6f) });
            attack.clip.SetCurve("WeaponHitbox", typeof(GameObject), "m_IsActive", StageEnemies.Pulse(0.2f, 0.4f));
            var controller = Controller("LoboBodyguard Animator",
                Loop("LoboBodyguard_Idle"),
                Loop("LoboBodyguard_WalkW"),
                attack,
                Clip("LoboBodyguard_ShootNormal", 0.6f, null, "LoboBodyguard_Idle", ("FireGunNormal", 0.3f), ("OnAnimationFinished", 0.6f)),
                Loop("LoboBodyguard_ShootRapid_1"),
                Clip("LoboBodyguard_ShootCeiling", 0.8f, null, "LoboBodyguard_Idle", ("FireGunAtCeilingVfx", 0.3f), ("FireGunAtCeiling", 0.3f), ("OnAnimationFinished", 0.8f)));
            var guard = Unit<LoboBodyguard>("LoboBodyguard", "Lobo Bodyguard", controller, new Vector2(0.5f, 0.9f), pathfinding: false, contact: true);
            var hitbox = Child(guard, "WeaponHitbox", new Vector2(-0.35f, 0.45f), typeof(BoxCollider2D), typeof(EnemyWeapon));
            hitbox.GetComponent<BoxCollider2D>().isTrigger = true;
            hitbox.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.5f);
            hitbox.GetComponent<EnemyWeapon>().Set("_enemy", guard).Set("_knockback", 2f).Set("damageType", DamageType.Contact);
            hitbox.SetActive(false);
            var gun = Gun<GunWeapon>(guard, "Gun", Bullet("Bodyguard Bullet"), 6f);
            guard.Set("_enemyWeaponHitbox", hitbox.transform).Set("_enemyWeaponOffsetX", 0.35f)
                .Set("_gun", gun).Set("_overriddenCooldown", 4f)
                .Set("_BashVFX", Vfx("Shield Bash")).Set("_bashFXSpawnPoint", Child(guard, "BashVfxPoint", new Vector2(0.3f, 0.4f)).transform);
            StandIn.Assets.Register("LoboBodyguard", guard.gameObject);
            return guard;
        }

        /// <summary>Teddy Lobo: chases the player, then retreats to the side wall nearest the player and sprays them with his
        /// rifle (lunging with it at a player who comes close or crosses him), every second time throwing the empty rifle.
        /// Each fifth of HP lost he jumps back (invulnerable); below half he whistles for goons; below a quarter his weapons
        /// hit twice as hard; at a tenth he turns into a familiar, heals a little and dash-punches.</summary>
        static void TeddyLobo()
        {
            var controller = Controller("TeddyLobo Animator",
                Loop("TeddyLobo_Run", "TeddyLobo_Firing:isRunning"),
                Loop("TeddyLobo_Firing", "isAttacking"),
                Clip("TeddyLobo_Lunge", 0.6f, "lunge", "TeddyLobo_Run", ("StartLungeActiveFrames", 0.1f), ("LungeVFX", 0.1f), ("StopLungeActiveFrames", 0.4f), ("OnAnimationFinished", 0.6f)),
                Clip("TeddyLobo_ThrowGun", 0.7f, "throwGun", "TeddyLobo_Run", ("SpawnAndThrowGunProjectileAtPlayer", 0.3f), ("OnAnimationFinished", 0.7f)),
                Clip("TeddyLobo_Whistle", 1.2f, "whistle", "TeddyLobo_Run", ("WhistleVFX", 0.2f), ("Whistle", 0.5f), ("OnAnimationFinished", 1.2f)),
                Clip("TeddyLobo_BecomeFamiliar", 1.5f, "becomeFamiliar", "TeddyLobo_Run", ("BecomeFamiliar", 0.5f), ("AuraVFX", 0.5f), ("OnAnimationFinished", 1.5f)),
                Clip("TeddyLobo_DashPunch", 0.7f, "dashPunch", "TeddyLobo_Run", ("DashVFX", 0f), ("StartDashPunchActiveFrames", 0.1f), ("BashVFX", 0.2f), ("StopDashPunchActiveFrames", 0.5f), ("OnAnimationFinished", 0.7f)),
                Clip("TeddyLobo_JumpBack", 0.6f, "jumpBack", "TeddyLobo_Run", ("JumpBack", 0.05f), ("OnAnimationFinished", 0.6f)),
                Clip("TeddyLobo_Retreat", 1.2f, null, "", ("OnDeathRunAnimationStart", 0f)),
                Hurt("TeddyLobo_Hurt", "TeddyLobo_Run", "TeddyLobo_Run"));
            var boss = Boss<TeddyLoboBoss>("TeddyLobo", "Teddy Lobo Boss", controller, new Vector2(0.6f, 1.1f));
            boss.AIPath.endReachedDistance = 0.2f; // short of the player: his jump back leads away from them
            var rifle = Gun<AssaultRifleWeapon>(boss, "AssaultRifle", Bullet("Teddy Lobo Bullet"), 7f, "Teddy Lobo Rifle");
            rifle.Set("_bulletNumber", 5).Set("_fireDuration", 0.5f).Set("_bulletSpread", 20f).Set("_spreadPattern", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            var thrownGun = Gun<GunWeapon>(boss, "ThrownGun", Bullet("Thrown Rifle", 0.25f, 3f, 14f), 8f);
            var lunge = BossHitbox(boss, "LungeWeapon", new Vector2(0f, 0.5f), 0.6f, 4f);
            var dashPunch = BossHitbox(boss, "DashPunchWeapon", new Vector2(0f, 0.5f), 0.6f, 6f);
            boss.Set("_thrownGunWeapon", thrownGun).Set("_assaultRifle", rifle).Set("_fireOffsetX", 0.3f).Set("_fireOffsetY", 0.5f)
                .Set("<LungeWeapon>k__BackingField", lunge).Set("<DashPunchWeapon>k__BackingField", dashPunch)
                .Set("<MoveStateDuration>k__BackingField", 5f).Set("<FireStateDuration>k__BackingField", 5f)
                .Set("_AuraVFX", Inactive(boss, "Aura", typeof(ParticleSystem)))
                .Set("_BashVFX", Vfx("Teddy Lobo Bash")).Set("_WhistleVFX", Vfx("Teddy Lobo Whistle")).Set("_DashVFX", Vfx("Teddy Lobo Dash"))
                .Set("_bashFXSpawnPoint", Child(boss, "BashVfxPoint", new Vector2(-0.27f, 0.186f)).transform)
                .Set("_lungeBashFXSpawnPoint", Child(boss, "LungeVfxPoint", new Vector2(0f, 0.5f)).transform)
                .Set("_InvunerabilityIndicatoVFX", Inactive(boss, "InvulnerabilityIndicator", typeof(SpriteRenderer)));
        }

        /// <summary>The Vampire Hunter: lunges at the player and strikes, jumps back throwing holy water, throws three axes
        /// that come back to him (every second time then drinks a healing potion). Hurt: below three quarters of his HP he is
        /// faster, below 30% he may flying-kick the player, below a quarter he goes to the room's center, spreads salt and prays
        /// (invulnerable a while); each fifth of HP lost he jumps back throwing an axe.</summary>
        static void VampireHunter()
        {
            var attack = Clip("VampireHunter_Attack", 0.9f, "VampireHunterAttack", "VampireHunter_Idle", ("LungeTowardsPlayer", 0.1f), ("BonkIndicatorVFX", 0.3f), ("OnAnimationFinished", 0.9f));
            attack.clip.SetCurve("WeaponHitbox", typeof(GameObject), "m_IsActive", StageEnemies.Pulse(0.2f, 0.5f));
            var kick = Loop("VampireHunter_FlyingKick", "VampireHunterFlyingKickStart");
            kick.clip.AddEvent(new AnimationEvent { functionName = "KickTrail", time = 0f });
            kick.clip.SetCurve("KickHitbox", typeof(GameObject), "m_IsActive", new AnimationCurve(new Keyframe(0f, 1f)));
            var controller = Controller("VampireHunter Animator",
                Loop("VampireHunter_Idle"),
                Loop("VampireHunter_Run", "VampireHunter_Idle:isRunning"),
                attack,
                Clip("VampireHunter_JumpBackThrowHolyWater", 0.8f, "VampireHunterThrowHolyWater", "VampireHunter_Idle", ("JumpBackAwayFromPlayer", 0f), ("MistIndicatorVFX", 0f), ("ThrowHolyWater", 0.4f), ("OnAnimationFinished", 0.8f)),
                Clip("VampireHunter_JumpBackThrowAxe", 0.8f, "VampireHunterThrowAxe", "VampireHunter_Idle", ("JumpBackAwayFromPlayer", 0f), ("SetTargetDirection", 0.3f), ("ThrowAxeForwardOneOff", 0.4f), ("OnAnimationFinished", 0.8f)),
                Clip("VampireHunter_AxeBoomerang", 0.8f, "VampireHunterAxeBoomerang", "VampireHunter_Idle", ("SetTargetDirection", 0.1f), ("ThrowAxeForward", 0.3f), ("ThrowAxeNinetyDegreesFromForwardDir", 0.3f), ("ThrowAxeNegativeNinetyDegreesFromForwardDir", 0.3f), ("OnAnimationFinished", 0.8f)),
                Clip("VampireHunter_DrinkPotion", 1f, "VampireHunterDrinkPotion", "VampireHunter_Idle", ("DrinkPotionVFX", 0.2f), ("HealFromPotion", 0.5f), ("OnAnimationFinished", 1f)),
                kick,
                Clip("VampireHunter_FlyingKickEnd", 0.4f, "VampireHunterFlyingKickEnd", "VampireHunter_Idle", ("OnAnimationFinished", 0.4f)),
                Clip("VampireHunter_SpreadingSalt", 1f, "VampireHunterSpreadingSalt", "VampireHunter_Pray", ("OnAnimationFinished", 1f)),
                State("VampireHunter_Pray", 0.8f, loop: true, events: new[] { ("BlessedVFX", 0f) }),
                Clip("VampireHunter_PrayEnd", 0.6f, "VampireHunterPrayEnd", "VampireHunter_Idle", ("InvincibilitySphere", 0f), ("OnAnimationFinished", 0.6f)),
                Clip("VampireHunter_Death", 1.5f, "dead", "", ("OnAnimationFinished", 1.5f)),
                Hurt("VampireHunter_Hurt", "VampireHunter_Idle", "VampireHunter_Idle", "VampireHunter_Run"));
            var boss = Boss<VampireHunterBoss>("VampireHunter", "Vampire Hunter Boss", controller, new Vector2(0.6f, 1.1f));
            BossHitbox(boss, "WeaponHitbox", new Vector2(0f, 0.5f), 0.6f, 3f);
            var kickHitbox = BossHitbox(boss, "KickHitbox", new Vector2(0f, 0.5f), 0.5f, 5f);
            var kicked = new UnityEvent();
            kicked.AddPersistentCall(boss, nameof(VampireHunterBoss.CheckIfKickedPlayer));
            kickHitbox.Set("_onHitPlayer", kicked);

            var holyWater = StandIn.Prefabs.Create("Holy Water Flask", typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(RigidbodyTravelToDestination), typeof(DelayedDestroy));
            holyWater.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            holyWater.GetComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.None);
            var splash = Child(holyWater.transform, "Splash", Vector2.zero);
            Hitbox(splash, null, 0.8f, 12f, 0f);
            splash.SetActive(false);
            var reached = new UnityEvent();
            reached.AddPersistentCall(splash, nameof(GameObject.SetActive), true);
            reached.AddPersistentCall(holyWater.GetComponent<DelayedDestroy>(), nameof(DelayedDestroy.DestroyGameObject), 0.5f);
            holyWater.GetComponent<RigidbodyTravelToDestination>().Set("_rigidbody2D", holyWater.GetComponent<Rigidbody2D>()).Set("_speed", 6f).Set("_onReachedDestination", reached);

            var axe = StandIn.Prefabs.Create("Hunter Axe", typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(DelayedDestroy), typeof(BoomerangProjectile));
            axe.GetComponent<Rigidbody2D>().gravityScale = 0f;
            axe.GetComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.None);
            Hitbox(axe, null, 0.3f, 12f, 2f);
            var returned = new UnityEvent();
            // (object): a constant zero would pick the overload that takes a listener mode.
            returned.AddPersistentCall(axe.GetComponent<DelayedDestroy>(), nameof(DelayedDestroy.DestroyGameObject), (object)0f);
            axe.GetComponent<BoomerangProjectile>().Set("_rigidbody2D", axe.GetComponent<Rigidbody2D>()).Set("_recallAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f))
                .Set("_speed", 6f).Set("_deceleration", 2f).Set("_recallDuration", 1f).Set("OnReachedOwner", returned);

            boss.Set("_holyWaterProjectilePrefab", holyWater.GetComponent<RigidbodyTravelToDestination>())
                .Set("_axeProjectilePrefab", axe.GetComponent<BoomerangProjectile>())
                .Set("_saltCirclePrefab", StandIn.Prefabs.Create("Salt Circle", typeof(SpriteRenderer)))
                .Set("_spriteTransform", boss.transform.Find("Sprite"))
                .Set("SlashVFXSpawnPoint", Child(boss, "SlashVfxPoint", new Vector2(0.4f, 0.5f)).transform)
                .Set("BiteVFXSpawnPoint", Child(boss, "BiteVfxPoint", new Vector2(0.3f, 0.8f)).transform)
                .Set("SlashVFX", Vfx("Hunter Slash").GetComponent<ParticleSystem>())
                .Set("BlessedAuraVFX", Vfx("Blessed Aura", 7f).GetComponent<ParticleSystem>())
                .Set("MistVFX", Vfx("Hunter Mist").GetComponent<ParticleSystem>())
                .Set("PotionVFX", Vfx("Hunter Potion").GetComponent<ParticleSystem>())
                .Set("InvincibilityVFX", Vfx("Invincibility Sphere", 7f).GetComponent<ParticleSystem>())
                .Set("KickVFX", Vfx("Kick").GetComponent<ParticleSystem>())
                .Set("TrailVFX", Vfx("Kick Trail", 1.5f))
                .Set("_InvunerabilityIndicatoVFX", Inactive(boss, "InvulnerabilityIndicator", typeof(SpriteRenderer)));
        }

        /// <summary>Van Helsing: dashes from corner to corner of the room shooting a bolt at the player from each, then drinks a
        /// flame potion and charges the player leaving fire behind, then from a corner throws holy water bottles at the player,
        /// then drinks a random potion (heal, speed, or steal one of the player's weapons until his next potion). Hurt enough,
        /// he vanishes in smoke and reappears in another corner.</summary>
        static void VanHelsing()
        {
            var controller = Controller("VanHelsing Animator",
                Loop("VanHelsing_Idle"),
                Loop("VanHelsing_Run", "VanHelsing_Idle:isRunning"),
                State("VanHelsing_Dash", 0.4f, loop: true, enteredBy: new[] { "VanHelsingDashStart" }, events: new[] { ("DashSpawnVFX", 0f) }),
                Clip("VanHelsing_DashEnd", 0.3f, "VanHelsingDashEnd", "VanHelsing_Idle", ("OnAnimationFinished", 0.3f)),
                Clip("VanHelsing_Shoot", 0.6f, "VanHelsingShoot", "VanHelsing_Idle", ("FireBoltGun", 0.3f), ("OnAnimationFinished", 0.6f)),
                Clip("VanHelsing_BottleThrowDown", 0.8f, "VanHelsingBottleThrowDown", "VanHelsing_Idle", ("OnThrowBottleDown", 0.4f), ("OnAnimationFinished", 0.8f)),
                Clip("VanHelsing_FullDash", 0.8f, "VanHelsingFullDash", "VanHelsing_Idle", ("OnAnimationFinished", 0.8f)),
                Clip("VanHelsing_BottleThrow", 0.3f, "VanHelsingBottleThrow", "VanHelsing_Idle"),
                Clip("VanHelsing_Death", 1.5f, "dead", "", ("OnAnimationFinished", 1.5f)),
                Hurt("VanHelsing_Hurt", "VanHelsing_Idle", "VanHelsing_Idle"));
            var boss = Boss<VanHelsingBoss>("VanHelsing", "Van Helsing Boss", controller, new Vector2(0.6f, 1.1f));
            var boltGun = Gun<GunWeapon>(boss, "BoltGun", Bullet("Crossbow Bolt", 0.1f, 4f, 20f), 9f);
            var bottle = StandIn.Prefabs.Create("Holy Water Bottle", typeof(SpriteRenderer), typeof(VanHelsingHolyWaterProjectile));
            bottle.GetComponent<VanHelsingHolyWaterProjectile>()
                .Set("_areaIndicatorPrefab", AreaIndicator("Holy Water Area"))
                .Set("_holyWaterExplosion", Hazard("Holy Water Splash", 0.8f, 12f, 0.5f));
            var stolen = StandIn.Prefabs.Create("Stolen Weapon", typeof(VanHelSingStealVFX), typeof(DelayedDestroy));
            stolen.GetComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.OnStart).Set("_delay", 1.5f);
            stolen.GetComponent<VanHelSingStealVFX>().Set("_weaponSpriteRenderer", StandIn.Prefabs.Child(stolen, "Icon", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
            boss.Set("<BoltGun>k__BackingField", boltGun)
                .Set("<CornerDashAnimationCurve>k__BackingField", AnimationCurve.Linear(0f, 0f, 1f, 1f))
                .Set("<FlamePrefab>k__BackingField", Hazard("Van Helsing Flame", 0.4f, 5f, 4f, DamageType.Lasting))
                .Set("<HolyWaterBottlePrefab>k__BackingField", bottle.GetComponent<VanHelsingHolyWaterProjectile>())
                .Set("<EnflamedSpawnFireDistanceThreshold>k__BackingField", 1f)
                .Set("<EnflamedDuration>k__BackingField", 10f)
                .Set("<CornerShotCount>k__BackingField", 4)
                .Set("SlashVFXSpawnPoint", Child(boss, "SlashVfxPoint", new Vector2(0.4f, 0.5f)).transform)
                .Set("BiteVFXSpawnPoint", Child(boss, "BiteVfxPoint", new Vector2(0.3f, 0.8f)).transform)
                .Set("SmokeBombVFX", Vfx("Smoke Bomb").GetComponent<ParticleSystem>())
                .Set("HealPotionVFX", Vfx("Heal Potion").GetComponent<ParticleSystem>())
                .Set("DashStepVFX", Vfx("Dash Step").GetComponent<ParticleSystem>())
                .Set("SpeedBuffVFX", Inactive(boss, "SpeedBuff", typeof(ParticleSystem)))
                .Set("FlameAuraVFX", Inactive(boss, "FlameAura", typeof(ParticleSystem)))
                .Set("FlamePotionVFX", Vfx("Flame Potion").GetComponent<ParticleSystem>())
                .Set("EnflamedStartVFX", Vfx("Enflamed Start").GetComponent<ParticleSystem>())
                .Set("StealWeaponVFX", stolen);
        }

        /// <summary>Dracula (Murder Room): see DraculaBoss. His three clones fly out with him as bats, take the corners he does
        /// not, and vanish when hit; his bite heals him; his beams sweep the room from a corner; his fire rains on the screen.</summary>
        static void Dracula()
        {
            var feedBite = Clip("Dracula_FeedBite", 0.7f, "DraculaFeedBite", "Dracula_Idle", ("OnAnimationFinished", 0.7f));
            feedBite.clip.SetCurve("BiteHitbox", typeof(GameObject), "m_IsActive", StageEnemies.Pulse(0.2f, 0.5f));
            var mistTransform = Clip("Dracula_MistTransform", 0.6f, "DraculaMistTransform", "Dracula_Mist", ("OnAnimationFinished", 0.6f));
            var mist = State("Dracula_Mist", 0.8f, loop: true);
            foreach (var clip in new[] { mistTransform.clip, mist.clip })
                clip.SetCurve("SmokeTrail", typeof(GameObject), "m_IsActive", new AnimationCurve(new Keyframe(0f, 1f)));
            var untransform = Clip("Dracula_UntransformAttack", 0.8f, "DraculaUntransformAttack", "Dracula_Idle", ("OnAnimationFinished", 0.8f));
            untransform.clip.SetCurve("BiteHitbox", typeof(GameObject), "m_IsActive", StageEnemies.Pulse(0.2f, 0.5f));
            var controller = Controller("Dracula Animator",
                Loop("Dracula_Idle"),
                Loop("Dracula_Run", "Dracula_Idle:isRunning", "Dracula_FeedBite:isRunning", "Dracula_Mist:isRunning"),
                feedBite,
                State("Dracula_EnergyBeam", 1f, loop: true, enteredBy: new[] { "DraculaEnergyBeam" }),
                mistTransform,
                mist,
                untransform,
                Clip("Dracula_BatTransform", 0.6f, "DraculaBatTransform", "Dracula_BatSwarm", ("OnAnimationFinished", 0.6f)),
                Loop("Dracula_BatSwarm"),
                Loop("Dracula_SummonFire", "DraculaSummonFire"),
                Clip("Dracula_Death", 1.5f, "dead", "", ("OnAnimationFinished", 1.5f)),
                Hurt("Dracula_Hurt", "Dracula_Run", "Dracula_Idle", "Dracula_Run"));
            var boss = Boss<DraculaBoss>("Dracula", "Dracula Boss", controller, new Vector2(0.6f, 1.2f));
            var bite = BossHitbox(boss, "BiteHitbox", new Vector2(0f, 0.6f), 0.6f, 3f);
            Inactive(boss, "SmokeTrail", typeof(ParticleSystem));

            var beam = StandIn.Prefabs.Create("Dracula Energy Beam", typeof(DraculaEnergyBeamProjectile));
            var beamMain = StandIn.Prefabs.Child(beam, "Beam", typeof(SpriteRenderer));
            var beamWarning = StandIn.Prefabs.Child(beam, "Warning", typeof(SpriteRenderer));
            var beamDamage = StandIn.Prefabs.Child(beam, "Damage", typeof(BoxCollider2D), typeof(EnemyWeapon));
            var beamBox = beamDamage.GetComponent<BoxCollider2D>();
            beamBox.isTrigger = true;
            beamBox.size = new Vector2(16f, 0.4f);
            beamBox.offset = new Vector2(8f, 0f);
            beamDamage.GetComponent<EnemyWeapon>().Set("_overrideDamage", 15f).Set("damageType", DamageType.Contact);
            beam.GetComponent<DraculaEnergyBeamProjectile>()
                .Set("_mainVisualsGameObject", beamMain).Set("_warningVisualsGameObject", beamWarning).Set("_damageDealingColliderGameObject", beamDamage)
                .Set("<WarningDuration>k__BackingField", 1f).Set("<AttackDuration>k__BackingField", 0.5f).Set("<PostAttackDuration>k__BackingField", 0.3f);

            var fire = Hazard("Dracula Fireball", 0.3f, 10f, 8f, DamageType.Contact, typeof(Rigidbody2D), typeof(DraculaFireballProjectile));
            fire.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            fire.GetComponent<DraculaFireballProjectile>().Set("_rigidbody", fire.GetComponent<Rigidbody2D>()).Set("<Speed>k__BackingField", 3f);

            var clones = Enumerable.Range(1, 3).Select(i => DraculaClone(boss, i)).ToArray();
            boss.Set("<EnergyBeamProjectile>k__BackingField", beam.GetComponent<DraculaEnergyBeamProjectile>())
                .Set("<FirePrefab>k__BackingField", fire.GetComponent<DraculaFireballProjectile>())
                .Set("<DraculaClones>k__BackingField", clones)
                .Set("_biteWeapon", bite)
                .Set("<BatTransformTravelAnimationCurve>k__BackingField", AnimationCurve.Linear(0f, 0f, 1f, 1f))
                .Set("<SummonFireSpawnBounds>k__BackingField", new Bounds(new Vector3(0.5f, 0.5f, 0f), new Vector3(0.8f, 0.8f, 0f)))
                .Set("_mistVFX", Vfx("Dracula Mist").GetComponent<ParticleSystem>())
                .Set("_smokeTrailVFX", boss.transform.Find("SmokeTrail").gameObject);
        }

        /// <summary>A clone of Dracula, inside his prefab and off until his bat swarm: an EnemyClone (hit, it vanishes).</summary>
        static Enemy DraculaClone(DraculaBoss dracula, int index)
        {
            var controller = Controller("Dracula Clone Animator",
                Loop("DraculaClone_Idle"),
                Loop("DraculaClone_BatSwarm", "DraculaBatSwarm"),
                Loop("DraculaClone_SummonFire", "DraculaSummonFire"),
                Loop("DraculaClone_BatTransform", "DraculaBatTransform"));
            var clone = Unit<EnemyClone>("Dracula Clone " + index, "Dracula Clone", controller, new Vector2(0.6f, 1.2f), pathfinding: false, contact: false, parent: dracula.gameObject);
            clone.gameObject.SetActive(false);
            return clone;
        }

        /// <summary>Dracula's Familiars: a still body (kinematic, weighing 1000 as every boss's, so the weapons that reach its
        /// collider do not knock it back) whose collider, for its center, lies on Ignore Raycast; it brings three familiars
        /// with it, whose HP together is its HP; it dies with the last of them. A familiar chases the player and spins into
        /// them (hitting with its whirlwind once below three quarters of its HP), may dodge a hit; its whirlwind and dodge
        /// start from Walk, so the clips whose events its code waits for play out. Below 40% of its HP (with fewer than three
        /// left) the familiars jump to the center and fire a spiral of bullets together.</summary>
        static void DraculaFamiliars()
        {
            var go = StandIn.Prefabs.Create("DraculaFamiliars", typeof(CircleCollider2D), typeof(Rigidbody2D));
            go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            go.GetComponent<Rigidbody2D>().mass = 1000f;
            go.layer = LayerMask.NameToLayer("Ignore Raycast");
            go.GetComponent<CircleCollider2D>().isTrigger = true;
            go.GetComponent<CircleCollider2D>().radius = 0.1f;
            var orchestrator = go.AddComponent<DraculaFamiliarsBossOrchestrator>();
            orchestrator.Set("_data", Asset<EnemyData>("Dracula Familiars Boss"))
                .Set("<DraculaFamiliarBossPrefab>k__BackingField", DraculaFamiliar())
                .Set("<SwirlVFXPrefab>k__BackingField", Vfx("Familiar Swirl", 2f))
                .Set("_usePathfinding", false);
            orchestrator.TargetTransform = StandIn.Prefabs.Child(go, "Target").transform;
            Configuration(go);
            StandIn.Assets.Register(go.name, go);
        }

        /// <summary>One of Dracula's familiars (see DraculaFamiliars).</summary>
        static DraculaFamiliarBoss DraculaFamiliar()
        {
            var whirlwindClip = Loop("DraculaFamiliar_Whirlwind", "Walk:attack");
            whirlwindClip.clip.AddEvent(new AnimationEvent { functionName = "PlayWhirlwindAudio", time = 0f });
            var controller = Controller("DraculaFamiliar Animator",
                Loop("Walk"),
                whirlwindClip,
                Clip("DraculaFamiliar_AttackOutro", 0.4f, "DraculaFamiliar_Whirlwind:attack_stop", "DraculaFamiliar_JumpBack", ("OnAttackOutroAnimationFinished", 0.4f)),
                Clip("DraculaFamiliar_JumpBack", 0.6f, null, "Walk", ("EnableCanAttack", 0.6f)),
                Clip("DraculaFamiliar_Dodge", 0.5f, "Walk:Dodge", "Walk", ("DisableDodge", 0.5f)),
                Clip("DraculaFamiliarCenterPosition", 1f, null, ""),
                Loop("DraculaFamiliar_Spiral_Attack"),
                Clip("Death", 1f, null, "", ("OnAnimationFinished", 1f)),
                Hurt("DraculaFamiliar_Hurt", "Walk", "Walk"));
            var familiar = Unit<DraculaFamiliarBoss>("DraculaFamiliar", "Dracula Familiar", controller, new Vector2(0.6f, 1f), pathfinding: true, contact: true);
            familiar.AIPath.endReachedDistance = 0.2f; // short of the player, as Teddy Lobo: its retreat jumps away from them
            var whirlwind = Child(familiar, "WhirlwindHitbox", new Vector2(0f, 0.5f));
            Hitbox(whirlwind, familiar, 0.7f, knockback: 3f, damageType: DamageType.Lasting);
            whirlwind.GetComponent<CircleCollider2D>().enabled = false;
            var gun = Gun<GunWeapon>(familiar, "SpiralGun", Bullet("Familiar Bullet"), 5f);
            // Local avoidance between the familiars: it steers them at the player while they are off their A* path (spinning).
            familiar.RvoController = familiar.gameObject.AddComponent<Pathfinding.RVO.RVOController>();
            familiar.Set("<GunWeapon>k__BackingField", gun)
                .Set("<CenterTravelCurve>k__BackingField", AnimationCurve.Linear(0f, 0f, 1f, 1f))
                .Set("<SpiralFireDuration>k__BackingField", 4f)
                .Set("projectileCollider", whirlwind.GetComponent<CircleCollider2D>())
                .Set("_audioSource", familiar.GetComponent<AudioSource>())
                .Set("_whirlwindSFX", Asset<AudioClip>("Familiar Whirlwind"))
                .Set("_enemyHurtSFX", Asset<AudioClip>("Familiar Hurt"));
            StandIn.Assets.Register(familiar.name, familiar.gameObject);
            return familiar;
        }
    }
}
