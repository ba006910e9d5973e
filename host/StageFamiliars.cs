// The familiars of a run: each familiar's prefab, built from the game's own components and registered under the name its
// FamiliarData uses; the prefabs of the familiars' passives and of the projectiles their actions shoot; Richard's special
// attack, Call of the Pack, whose wolves are familiars; and what the stage's FamiliarManager points at.
// A familiar is what its .prefab file would hold: the Familiar with its movement (a dynamic body without gravity, the circle
// the enemies' contact triggers meet, the A* agent that heads for its waypoint), its invincibility, passives controller and
// visuals (the animated sprite: blank clips, and the costume's controller under the name its CostumeData gives), its actions
// on a child each (the action, its stats binder, managed objects, damage and knockback dealers) and the center its hits and
// passives hang from. What the editor's OnValidate fills into a prefab file (the components each script finds on its own
// object or its children) is filled by running those OnValidate methods once on the built prefab.
using System;
using System.Reflection;
using CalveDex.Managers;
using CalveDex.Pawns;
using CalveDex.Weapons;
using Pathfinding;
using UnityEngine;
using UnityEngine.Events;
using static Host.SceneKit;

namespace Host
{
    public static class StageFamiliars
    {
        /// <summary>The FamiliarPassive components, one prefab each, under their class names.</summary>
        static readonly Type[] Passives =
        {
            typeof(FamiliarPassive_AddCriticalRateOnRoomClear), typeof(FamiliarPassive_AddMovementSpeed), typeof(FamiliarPassive_AddPowerOnRoomClear),
            typeof(FamiliarPassive_AddPowerUpDropRate), typeof(FamiliarPassive_AddProjectileRangeOnRoomClear)
        };

        static GameObject s_SpawnVfx, s_DeathVfx;

        public static void Register()
        {
            foreach (var passive in Passives) StandIn.Assets.Register(passive.Name, StandIn.Prefabs.Create(passive.Name, passive));
            s_SpawnVfx = Vfx("Familiar Spawn Vfx", 0.5f);
            s_DeathVfx = Vfx("Familiar Death Vfx", 0.6f);
            Hellhound();
            Shadowcat();
            SpiritOwl();
            MystiChameleon();
            WitchyToad();
            PackWolf();
            // Registered before it points at its data, whose prefab field names it.
            var callOfThePack = CallOfThePack();
            StandIn.Assets.Register("Call of the Pack", callOfThePack);
            callOfThePack.GetComponent<CallOfThePack>()._data = Asset<SpecialAttackData>("Call of the Pack");
        }

        public static void Configure(FamiliarManager familiarManager)
        {
            familiarManager.Set("_familiarCommonData", Asset<FamiliarCommonData>("Familiar Common Data"));
        }

        // ---------------- the familiars ----------------

        /// <summary>Hellhound: bites the enemy it turns to, in a narrow arc around itself.</summary>
        static void Hellhound()
        {
            var familiar = Familiar("Hellhound");
            Melee(familiar, "Bite", "Hellhound Bite", NearestEnemy(familiar, 2.5f, new DirectionProvider_FamiliarActionFacing()));
            Done(familiar);
        }

        /// <summary>Shadowcat: swipes its claws in a wide arc toward the enemy it turns to, else where the player faces.</summary>
        static void Shadowcat()
        {
            var familiar = Familiar("Shadowcat");
            Melee(familiar, "Swipe", "Shadowcat Swipe", NearestEnemy(familiar, 2.5f, PlayerFacing(familiar)));
            Done(familiar);
        }

        /// <summary>Spirit Owl: shoots a feather at an enemy in its sight, or anywhere when none is.</summary>
        static void SpiritOwl()
        {
            var familiar = Familiar("Spirit Owl");
            var shooter = Shooter(familiar, "Feathers", "Spirit Owl Feather", NearestEnemy(familiar, 7f, new DirectionProvider_Random()));
            shooter.Set("_projectilePrefab", Feather());
            Done(familiar);
        }

        /// <summary>Mysti Chameleon: its tongue lashes out the length of its range toward an enemy, hitting what it passes.</summary>
        static void MystiChameleon()
        {
            var familiar = Familiar("Mysti Chameleon");
            var shooter = Shooter(familiar, "Tongue", "Mysti Chameleon Tongue", NearestEnemy(familiar, 4f, PlayerFacing(familiar)));
            shooter.Set("_tweenProjectilePrefab", Tongue()).Set("_randomVelocityMultiplierRange", new Optional<Vector2>());
            Done(familiar);
        }

        /// <summary>Witchy Toad: sweeps a hex around itself toward an enemy; the bugs near it creep to the player (Entomophilia).</summary>
        static void WitchyToad()
        {
            var familiar = Familiar("Witchy Toad");
            var shooter = Shooter(familiar, "Hex", "Witchy Toad Hex", NearestEnemy(familiar, 3f, new DirectionProvider_Random()));
            shooter.Set("_sweepProjectilePrefabs", new[] { Hex() }).Set("_parentProjectileUnderSpawnTransform", true);
            var detector = StandIn.Prefabs.Child(familiar.gameObject, "Bug Detector", typeof(CircleCollider2D), typeof(EntomophiliaBugDetector));
            detector.GetComponent<CircleCollider2D>().isTrigger = true;
            detector.GetComponent<CircleCollider2D>().radius = 3f;
            Done(familiar);
        }

        /// <summary>A wolf of Richard's pack: dashes at an enemy with his Slash N Howl's stats, then howls around itself.</summary>
        static void PackWolf()
        {
            var familiar = Familiar("Werelobo Pack Wolf");
            var go = StandIn.Prefabs.Child(familiar.gameObject, "Slash N Howl", typeof(FamiliarAction_SlashNHowl), typeof(GeneralDamageDealer),
                typeof(GeneralDamageOverTimeAddon), typeof(CircleCollider2D), typeof(OnTriggerAddDamageableToDamageableHandlerAddon));
            var dealers = go.GetComponents<GeneralDamageDealer>();
            dealers[1].Set("_damageType", WeaponType.Secondary);
            var dash = go.GetComponent<CircleCollider2D>();
            dash.isTrigger = true;
            dash.radius = 0.5f;
            dash.enabled = false;
            go.GetComponent<FamiliarAction_SlashNHowl>()
                .Set("<Data>k__BackingField", Asset<WeaponData>("Werelobo Pack Slash"))
                .Set("_dashDamageDealer", dealers[0])
                .Set("_howlDamageDealer", dealers[1])
                .Set("_dashDamageDealingCollider", dash)
                .Set("_directionProvider", NearestEnemy(familiar, 1f, PlayerFacing(familiar)));
            Done(familiar);
        }

        /// <summary>Call of the Pack (Richard's special attack): a howl that calls the pack's wolves for its duration, the player
        /// invincible meanwhile, then the wolves die; its howl loops while it lasts. Its SpecialAttackData is "Call of the Pack".</summary>
        static GameObject CallOfThePack()
        {
            var go = StandIn.Prefabs.Create("Call of the Pack", typeof(AudioSource));
            var loop = go.GetComponent<AudioSource>();
            loop.playOnAwake = false;
            loop.loop = true;
            loop.clip = Asset<AudioClip>("Call of the Pack Howl");
            var attack = go.AddComponent<CallOfThePack>()
                .Set("_familiarData", Asset<FamiliarData>("Werelobo Pack Wolf"))
                .Set("_attackLoopAudioSource", loop);
            attack.OnSpecialAttackStopped.AddPersistentCall(loop, nameof(AudioSource.Stop));
            return go;
        }

        // ---------------- the parts every familiar has ----------------

        /// <summary>A familiar's body and the components every familiar has; its clips: Idle, Hurt (the "takeDamage" trigger) and
        /// Dead (the "dead" trigger), after which the familiar is gone.</summary>
        static Familiar Familiar(string name)
        {
            var go = StandIn.Prefabs.Create(name, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(Animator),
                typeof(Seeker), typeof(AIPath), typeof(AIDestinationSetter), typeof(DelayedDestroy), typeof(Familiar), typeof(FamiliarVisuals));
            var body = go.GetComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            body.freezeRotation = true;
            var collider = go.GetComponent<CircleCollider2D>();
            collider.radius = 0.25f;
            var controller = Controller(name + " Animator",
                State("Idle", 0.8f, loop: true),
                State("Hurt", 0.3f, next: "Idle", enteredBy: new[] { "takeDamage" }),
                State("Dead", 1f, enteredBy: new[] { "dead" }));
            StandIn.Assets.Register(controller.name, controller);
            Animator(go, controller);

            var center = StandIn.Prefabs.Child(go, "Center");
            center.transform.localPosition = new Vector3(0f, 0.3f, 0f);
            var passives = StandIn.Prefabs.Child(go, "Passives");

            go.GetComponent<FamiliarMovement>().Set("_collisionCollider", collider);
            go.GetComponent<FamiliarPassivesController>().Set("_passiveParentTransform", passives.transform);
            var familiar = go.GetComponent<Familiar>()
                .Set("_centerTransform", center.transform)
                .Set("_spawnVFX", s_SpawnVfx)
                .Set("_deathVFX", s_DeathVfx);
            var onDeath = new UnityEvent();
            onDeath.AddPersistentCall(go.GetComponent<DelayedDestroy>(), nameof(DelayedDestroy.DestroyGameObject), 1f);
            familiar.Set("_onDeath", onDeath);
            return familiar;
        }

        /// <summary>A melee action on its own child: it hits every enemy within its radius and arc around the familiar, toward
        /// the direction its provider gives.</summary>
        static void Melee(Familiar familiar, string name, string data, IDirectionProvider direction)
        {
            var go = StandIn.Prefabs.Child(familiar.gameObject, name, typeof(FamiliarAction_MeleeAttacker));
            go.GetComponent<FamiliarAction_MeleeAttacker>()
                .Set("<Data>k__BackingField", Asset<WeaponData>(data))
                .Set("_usePlayerPositionAsSpawnPosition", false)
                .Set("_usePlayerAsKnockbackOrigin", false)
                .Set("_directionProvider", direction);
        }

        /// <summary>A shooting action on its own child: its projectiles leave from the familiar toward its provider's direction.</summary>
        static FamiliarAction_ProjectileShooter Shooter(Familiar familiar, string name, string data, IDirectionProvider direction)
        {
            var go = StandIn.Prefabs.Child(familiar.gameObject, name, typeof(FamiliarAction_ProjectileShooter));
            return go.GetComponent<FamiliarAction_ProjectileShooter>()
                .Set("<Data>k__BackingField", Asset<WeaponData>(data))
                .Set("_usePlayerAsKnockbackOrigin", false)
                .Set("_projectileSpawnTransformProvider", new TransformProvider_FamiliarSelf())
                .Set("_directionProvider", direction);
        }

        /// <summary>Toward a random enemy within the radius around the familiar's center, else the fallback's direction.</summary>
        static DirectionProvider_NearestEnemy NearestEnemy(Familiar familiar, float radius, IDirectionProvider fallback) =>
            new DirectionProvider_NearestEnemy()
                .Set("_defaultRadius", radius)
                .Set("_originTransform", familiar.transform.Find("Center"))
                .Set("_fallbackDirectionProvider", fallback);

        static DirectionProvider_PlayerFacing PlayerFacing(Familiar familiar) => new DirectionProvider_PlayerFacing().Set("_familiar", familiar);

        /// <summary>The familiar is complete: what OnValidate fills is filled, and the prefab is registered under its name.</summary>
        static void Done(Familiar familiar)
        {
            Validate(familiar.gameObject);
            StandIn.Assets.Register(familiar.name, familiar.gameObject);
        }

        // ---------------- the projectiles ----------------

        /// <summary>The Spirit Owl's feather: a small trigger on a kinematic body that hits what it meets (up to its pierce) and
        /// is gone after its time.</summary>
        static GeneralProjectile Feather()
        {
            var go = Projectile("Spirit Owl Feather", 0.2f, typeof(GeneralProjectile), typeof(GeneralPierceAddon), typeof(DelayedDestroy));
            go.GetComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.OnStart).Set("_delay", 1.5f);
            Validate(go);
            return go.GetComponent<GeneralProjectile>();
        }

        /// <summary>The Mysti Chameleon's tongue: it flies its tween to the end of the lash, hitting what it meets on the way.</summary>
        static GeneralTweenProjectile Tongue()
        {
            var go = Projectile("Mysti Chameleon Tongue", 0.25f, typeof(GeneralTweenProjectile), typeof(GeneralPierceAddon));
            go.GetComponent<GeneralTweenProjectile>().Set("_tweenDuration", 0.35f);
            Validate(go);
            return go.GetComponent<GeneralTweenProjectile>();
        }

        /// <summary>The Witchy Toad's hex: a blade of light that sweeps the weapon's arc around the toad in its duration.</summary>
        static GeneralSweepProjectile Hex()
        {
            var go = StandIn.Prefabs.Create("Witchy Toad Hex", typeof(Rigidbody2D), typeof(GeneralSweepProjectile), typeof(FamiliarStatsInjectorBinder),
                typeof(GeneralDamageOverTimeAddon), typeof(GeneralKnockbackDealer), typeof(OnTriggerAddDamageableToDamageableHandlerAddon));
            go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var blade = StandIn.Prefabs.Child(go, "Damage", typeof(BoxCollider2D));
            var box = blade.GetComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(2f, 0.6f);
            box.offset = new Vector2(1f, 0f);
            var visuals = StandIn.Prefabs.Child(go, "Visuals", typeof(SpriteRenderer));
            go.GetComponent<GeneralSweepProjectile>()
                .Set("_damageDealingTransform", blade.transform)
                .Set("_visualsTransform", visuals.transform)
                .Set("_projectileScaleToTimeCurve", AnimationCurve.EaseInOut(0f, 0.5f, 1f, 1f));
            Validate(go);
            return go.GetComponent<GeneralSweepProjectile>();
        }

        /// <summary>A familiar's projectile: a kinematic body with a trigger circle, the stats binder, and the damage dealer that
        /// hits each damageable in its trigger once a hit timer (with its knockback).</summary>
        static GameObject Projectile(string name, float radius, params Type[] components)
        {
            var go = StandIn.Prefabs.Create(name, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(FamiliarStatsInjectorBinder),
                typeof(GeneralDamageOverTimeAddon), typeof(GeneralKnockbackDealer), typeof(OnTriggerAddDamageableToDamageableHandlerAddon));
            foreach (var component in components) go.AddComponent(component);
            go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var collider = go.GetComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = radius;
            return go;
        }

        /// <summary>A visual effect (no art): it goes after its time.</summary>
        static GameObject Vfx(string name, float duration)
        {
            var go = StandIn.Prefabs.Create(name, typeof(DelayedDestroy));
            go.GetComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.OnStart).Set("_delay", duration);
            return go;
        }

        /// <summary>What the editor's OnValidate puts in a prefab file: each script's OnValidate, run once on the built prefab.</summary>
        static void Validate(GameObject prefab)
        {
            foreach (var component in prefab.GetComponentsInChildren<MonoBehaviour>(true))
                for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var onValidate = t.GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                    if (onValidate == null) continue;
                    onValidate.Invoke(component, null);
                    break;
                }
        }
    }
}
