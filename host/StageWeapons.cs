// The weapon prefabs (every weapon the level-up can offer, and the evolved ones), built from the game's own weapon components,
// their projectiles and add-ons, and registered under the names their WeaponData use; the crown the CollectiblesManager drops.
// Each Weapon component of a weapon's prefabs (the weapon, its projectiles, explosions, clouds, curses...) reads the weapon's
// WeaponData, set once every prefab is registered (the data assets name the prefabs). A part that hurts on contact holds a
// trigger collider, the PlayerWeapon that deals the hit (primary, secondary or tertiary stats), the add-on that adds what enters
// the trigger to the damage-over-time add-on, and, where the weapon knocks back, the knockback add-on; a part that moves by
// its velocity holds a kinematic body. Art is blank: visuals are empty sprites.
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Weapons;
using CalveDex.Weapons.ScriptableConditions;
using UnityEngine;
using UnityEngine.Events;
using static Host.SceneKit;
using Object = UnityEngine.Object;

namespace Host
{
    public static class StageWeapons
    {
        /// <summary>The WeaponData the prefabs being built read, and every prefab built with the data it reads.</summary>
        static string s_Data;
        /// <summary>
        /// While a weapon is being built, every Prefab call records the data name that
        /// Weapon&lt;T&gt; last set. A weapon's parts must therefore be built after its own
        /// Weapon&lt;T&gt; call and before the next weapon's. Prefabs made with
        /// StandIn.Prefabs.Create directly are never recorded.
        /// </summary>
        static readonly List<(GameObject prefab, string data)> s_Built = new List<(GameObject, string)>();

        public static void Register()
        {
            ShadowClaw();
            StandardIssue();
            DarkAura();
            Fork();
            GreenBat();
            RedBat();
            BlackBat();
            PurpleBat();
            Gumbo();
            Sunlight();
            SymbolOfEvil();
            VoodooDoll();
            WolfBite();
            CrawFish();
            DecorativePlatter();
            Akimbo();
            Armchaku();
            BatForm();
            BurningBatBurst();
            CardCascade();
            CenturyPistol();
            CoastingGuillotine();
            CriticalCutter();
            DevouringTome();
            DivineDoves();
            FleurDeLys();
            HolyShotgun();
            LimbSpears();
            MaceratedHurl();
            MarbleCatStatue();
            MardiGrasBeads();
            Minigun();
            NoseCandy();
            PlagueRat();
            PomPomFlail();
            Praline();
            RapidBubblePopper();
            RatSwarm();
            RefectoryTable();
            ResonantRingburst();
            ReverseRaticide();
            RubyDashstorm();
            SeveredHead();
            SoccerBall();
            StakeCrossbow();
            Trumpet();
            UnholyConduit();
            ABlackerDeath();
            Trident();
            SpectralBatBlitz();
            SolarStorm();
            SinisterSymbiosis();
            MutagenicMenace();
            SummonSnare();
            WingedPlunder();
            SonicScreech();
            WingedVortex();
            VitalHits();
            StakeCascade();
            SkullStrike();
            CursedCranium();
            SymphonysSurprise();
            SlashNHowl();
            ClawShield();
            StoneCold();
            ZeroHour();
            ThornyPursuit();
            Traverse();
            BlazeTrail();
            BackstabBounty();

            // The data is handed out only after every weapon exists, because the data assets name
            // the prefabs.
            foreach (var (prefab, data) in s_Built)
            {
                var weaponData = Asset<WeaponData>(data);
                // The true argument includes inactive children, so hidden visuals and any Weapon
                // component under them get the data as well. Every Weapon component on the prefab
                // gets the same data, including its projectiles and explosions.
                foreach (var weapon in prefab.GetComponentsInChildren<Weapon>(true)) weapon.Set("_data", weaponData);
            }
            // Clearing the list lets a second Register start from nothing instead of setting the
            // old prefabs' data again.
            s_Built.Clear();
        }

        /// <summary>The crown an elite enemy drops while a weapon waits at max level for its evolution.</summary>
        public static void ConfigureCollectibles(CollectiblesManager collectibles)
        {
            var go = StandIn.Prefabs.Create("Crown", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(CrownArtifact));
            var collider = go.GetComponent<CircleCollider2D>();
            collider.isTrigger = true;
            // The crown is picked up when the player enters its 0.4-radius trigger.
            collider.radius = 0.4f;
            go.GetComponent<CrownArtifact>().artifactData = Asset<ArtifactData>("Crown");
            collectibles.Set("_crownArtifactPrefab", go.GetComponent<CrownArtifact>());
        }

        // ---- the pieces every weapon is made of ----

        /// <summary>A weapon's prefab, registered under the name its WeaponData gives, with the weapon's component first.</summary>
        static T Weapon<T>(string prefab, string data, params Type[] components) where T : Weapon
        {
            // s_Data must be set before Prefab runs, because Prefab records it with the new
            // object.
            s_Data = data;
            // The weapon's own component comes first, ahead of the extra types.
            var go = Prefab(prefab, new[] { typeof(T) }.Concat(components).ToArray());
            StandIn.Assets.Register(prefab, go);
            return go.GetComponent<T>();
        }

        /// <summary>A prefab of the weapon being built (its projectile, explosion...), which reads the same WeaponData.</summary>
        static GameObject Prefab(string name, params Type[] components)
        {
            var go = StandIn.Prefabs.Create(name, components);
            // Every prefab made here is recorded, including empty roots such as Traverse's, so
            // their children get the data too.
            s_Built.Add((go, s_Data));
            return go;
        }

        static T Part<T>(string name, params Type[] components) where T : Component =>
            Prefab(name, new[] { typeof(T) }.Concat(components).ToArray()).GetComponent<T>();

        static GameObject Child(Component parent, string name, params Type[] components) => StandIn.Prefabs.Child(parent.gameObject, name, components);

        /// <summary>An empty sprite: what the camera sees of a weapon's part.</summary>
        static SpriteRenderer Sprite(Component parent, string name = "Sprite") => Child(parent, name, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

        /// <summary>The PlayerWeapon that deals this part's hits with the stats of that rank.</summary>
        static PlayerWeapon Hits(Component part, WeaponType type = WeaponType.Primary) =>
            part.gameObject.AddComponent<PlayerWeapon>().Set("_weaponType", type);

        static CircleCollider2D Circle(Component part, float radius)
        {
            var circle = part.gameObject.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = radius;
            return circle;
        }

        static BoxCollider2D Box(Component part, Vector2 size, Vector2 offset = default)
        {
            var box = part.gameObject.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = size;
            box.offset = offset;
            return box;
        }

        /// <summary>A capsule along the part's right: the reach of a swing or a clock hand.</summary>
        static CapsuleCollider2D Capsule(GameObject go, float length, float width)
        {
            var capsule = go.AddComponent<CapsuleCollider2D>();
            capsule.isTrigger = true;
            capsule.direction = CapsuleDirection2D.Horizontal;
            capsule.size = new Vector2(length, width);
            // Shifting the capsule by half its length makes it start at the pivot and reach along
            // +x. For example, a length of 2.8 covers 0 to 2.8 in front of the part.
            capsule.offset = new Vector2(length / 2f, 0f);
            return capsule;
        }

        /// <summary>Hurts what its triggers touch, again every hit timer while it stays: the PlayerWeapon (unless the part has
        /// one), the damage-over-time add-on and the add-on that feeds it from the triggers; and the knockback add-on.</summary>
        static PlayerWeapon Contact(Component part, WeaponType type = WeaponType.Primary, bool knockback = true)
        {
            var hits = part.GetComponent<PlayerWeapon>() ?? Hits(part, type);
            // The damage-over-time add-on hits again every hit timer. The add-on added after it
            // fills it with whatever enters the trigger, so a part needs both to hurt by contact.
            part.gameObject.AddComponent<WeaponAutoDamageOverTimeAddon>();
            part.gameObject.AddComponent<OnTriggerAddDamageableToDamageableHandlerAddon>();
            // Knockback must come after every Hits call on the part. It keeps the PlayerWeapons
            // present at the time it is created and never sees any added later.
            if (knockback) Knockback(part, type);
            return hits;
        }

        /// <summary>Pushes the enemies this part's PlayerWeapons hit away from the part (or from the weapon that owns it).</summary>
        static WeaponKnockbackAddon Knockback(Component part, WeaponType type = WeaponType.Primary) =>
            part.gameObject.AddComponent<WeaponKnockbackAddon>()
                .Set("_weapon", part.GetComponent<Weapon>())
                .Set("_knockbackOriginTransform", part.transform)
                .Set("_playerWeapons", part.GetComponents<PlayerWeapon>())
                .Set("_weaponType", type);

        /// <summary>A kinematic body: the part moves by the velocity its code gives it.</summary>
        static Rigidbody2D Body(Component part)
        {
            var body = part.gameObject.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            body.gravityScale = 0f;
            return body;
        }

        /// <summary>A shot: a kinematic body, a contact hitbox, gone after hitting as many enemies as its pierce, or once out of
        /// range (the rank's radius) or out of the room.</summary>
        static PlayerWeapon Bullet(Component part, float radius, WeaponType type = WeaponType.Primary, bool range = true, bool knockback = true)
        {
            // A shot is built in this order: a kinematic body, then its trigger circle, then the
            // contact hits (with knockback, if any), then the add-ons that end it. The range
            // add-on reads the part's Weapon, which Part<T> has already added.
            Body(part);
            Circle(part, radius);
            var hits = Contact(part, type, knockback);
            part.gameObject.AddComponent<WeaponPierceAddon>();
            // With range false the shot is not ended by the rank's radius. It still ends by its
            // pierce or by leaving the room.
            if (range) part.gameObject.AddComponent<WeaponDestroySelfAfterRadiusAddon>().Set("_weapon", part.GetComponent<Weapon>()).Set("_weaponType", type);
            part.gameObject.AddComponent<DestroyOutsideRoomAddon>();
            Sprite(part);
            return hits;
        }

        /// <summary>Destroys the part after a time, or after its weapon's duration of that rank.</summary>
        static void Lifetime(Component part, DelayedDestroyType type, float delay = 0f) =>
            part.gameObject.AddComponent<DelayedDestroy>().Set("_delayedDestroyType", type).Set("_delay", delay);

        /// <summary>A visual effect (no art) that goes after its time.</summary>
        static GameObject Vfx(string name, float life = 0.5f)
        {
            // Effects built here go straight through StandIn.Prefabs.Create. They are not recorded
            // and get no WeaponData.
            var go = StandIn.Prefabs.Create(name, typeof(SpriteRenderer), typeof(DelayedDestroy));
            go.GetComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.OnStart).Set("_delay", life);
            return go;
        }

        /// <summary>The visuals by level (one per level, and one for the crown evolution): the same blank visual.</summary>
        static WeaponLevelingVisualsAddon LevelVisuals(Component part, GameObject visual, Transform under = null) =>
            part.gameObject.AddComponent<WeaponLevelingVisualsAddon>()
                .Set("_visualsByLevelPrefabs", Enumerable.Repeat(visual, WeaponData.MAX_LEVEL + 1).ToArray())
                .Set("_visualsTransform", under ?? part.transform);

        /// <summary>
        /// Blank visuals are not recorded either, so they get no WeaponData.
        /// </summary>
        static GameObject BlankVisual(string name) => StandIn.Prefabs.Create(name, typeof(SpriteRenderer));

        static SFXClip Sound(string name) => Asset<SFXClip>(name);

        static Transform Point(Component parent, string name, Vector2 position)
        {
            var go = Child(parent, name);
            go.transform.localPosition = position;
            return go.transform;
        }

        /// <summary>Calls a method of a target (no arguments) when the event fires, as the prefab's inspector sets it.</summary>
        static void On(UnityEventBase unityEvent, Object target, string method) =>
            unityEvent.AddPersistentCall(target, method, PersistentListenerMode.Void);

        /// <summary>
        /// The curve goes from 0.5 at t = 0 to 1 at t = 1, so a swung part grows from half size to
        /// full size over its normalised time.
        /// </summary>
        static readonly AnimationCurve Grow = AnimationCurve.Linear(0f, 0.5f, 1f, 1f);

        // ---- melee swings and bites ----

        /// <summary>Shadow Claw: a claw swipe in front of the player that hits every enemy in its arc.</summary>
        static void ShadowClaw()
        {
            // The PlayerWeapon is added with the weapon, so Knockback finds it and pushes away the
            // enemies it hits.
            var weapon = Weapon<ShadowClawWeapon>("ShadowClaw", "Shadow Claw", typeof(PlayerWeapon));
            Knockback(weapon);
        }

        /// <summary>Wolf Bite: a bite behind the player that marks the enemies it hits.</summary>
        static void WolfBite() => Knockback(Weapon<WolfBiteWeapon>("WolfBite", "Wolf Bite", typeof(PlayerWeapon)));

        /// <summary>Backstab Bounty: Wolf Bite whose every sixth bite raises the drops of the enemies it hits.</summary>
        static void BackstabBounty() => Knockback(Weapon<BackstabBounty>("BackstabBounty", "Backstab Bounty", typeof(PlayerWeapon)));

        /// <summary>A swing: the weapon keeps a kinematic body so that the triggers of its swung children hit through it; one
        /// capsule per swung part, off until the swing.</summary>
        static CapsuleCollider2D Swing(Component weapon, string name, float reach)
        {
            var go = Child(weapon, name);
            // Each swung part has its own 0.6-wide capsule. The weapon's code switches it on for
            // the swing.
            Capsule(go, reach, 0.6f);
            return go.GetComponent<CapsuleCollider2D>();
        }

        static void Swinger(Component weapon)
        {
            // A kinematic body on the root is what makes the child capsules count as parts of it.
            // Contact then reuses the PlayerWeapon added with the weapon rather than adding a
            // second one.
            Body(weapon);
            Contact(weapon);
        }

        /// <summary>Armchaku: an arm on a chain swung through the arc in front of the player.</summary>
        static void Armchaku()
        {
            var weapon = Weapon<ArmchakuWeapon>("Armchaku", "Armchaku", typeof(PlayerWeapon));
            var capsule = Swing(weapon, "Damage Dealing", 2.8f);
            var arm = Child(weapon, "Arm", typeof(ArmchakuProjectile)).GetComponent<ArmchakuProjectile>();
            // The attachment point must be set before the rope is linked below, because the rope
            // reads arm.RopeAttachmentTransform.
            arm.Set("<RopeAttachmentTransform>k__BackingField", Point(arm, "Rope Attachment", Vector2.zero));
            Sprite(arm);
            var rope = Child(weapon, "Rope", typeof(LineRenderer), typeof(ArmchakuRope)).GetComponent<ArmchakuRope>();
            rope.Set("_lineRenderer", rope.GetComponent<LineRenderer>()).Set("_endTransformA", weapon.transform).Set("_endTransformB", arm.RopeAttachmentTransform);
            weapon.Set("_damageDealingTriggerCollider", capsule).Set("_projectileA", arm).Set("_projectileScaleToTimeCurve", Grow);
            // Swinger runs last, after the capsules exist, so its knockback sees the single
            // PlayerWeapon on the root.
            Swinger(weapon);
        }

        /// <summary>Pom Pom Flail: two pom-poms swung at once, one on each side.</summary>
        static void PomPomFlail()
        {
            var weapon = Weapon<PomPomFlailWeapon>("PomPomFlail", "Pom Pom Flail", typeof(PlayerWeapon));
            var a = Child(weapon, "Pom Pom A", typeof(ArmchakuProjectile)).GetComponent<ArmchakuProjectile>();
            var b = Child(weapon, "Pom Pom B", typeof(ArmchakuProjectile)).GetComponent<ArmchakuProjectile>();
            Sprite(a);
            Sprite(b);
            weapon.Set("_damageDealingTriggerCollider", Swing(weapon, "Damage Dealing A", 2.6f))
                .Set("_damageDealingTriggerCollider2", Swing(weapon, "Damage Dealing B", 2.6f))
                .Set("_projectileA", a).Set("_projectileB", b)
                .Set("_projectileScaleToTimeCurve", Grow);
            Swinger(weapon);
        }

        /// <summary>Vital Hits: two limbs swung through a wide arc.</summary>
        static void VitalHits()
        {
            var weapon = Weapon<VitalHitsWeapon>("VitalHits", "Vital Hits", typeof(PlayerWeapon));
            var colliders = new List<CapsuleCollider2D> { Swing(weapon, "Damage Dealing A", 3.2f), Swing(weapon, "Damage Dealing B", 3.2f) };
            var limbs = new List<VitalHitsProjectile>();
            // The rotations 0 and 180 put the two limbs on opposite sides.
            foreach (var (name, rotation) in new[] { ("Limb A", 0f), ("Limb B", 180f) })
            {
                var limb = Child(weapon, name, typeof(VitalHitsProjectile)).GetComponent<VitalHitsProjectile>().Set("_addedRotationZ", rotation);
                limb.Set("<RopeAttachmentTransform>k__BackingField", Point(limb, "Rope Attachment", Vector2.zero));
                Sprite(limb);
                limbs.Add(limb);
            }
            weapon.Set("_damageDealingTriggerColliders", colliders).Set("_projectiles", limbs).Set("_projectileScaleToTimeCurve", Grow);
            Swinger(weapon);
        }

        /// <summary>Slash N' Howl: a dash that hurts what it crosses (the player unhurt), then a howl in front.</summary>
        static void SlashNHowl()
        {
            var weapon = Weapon<SlashNHowlWeapon>("SlashNHowl", "Slash N' Howl", typeof(PlayerWeapon));
            // The dash's circle has a radius of 1. Contact reuses the PlayerWeapon that came with
            // the weapon, and the field below points at that same component.
            var dash = Circle(weapon, 1f);
            Contact(weapon);
            weapon.Set("_playerWeapon", weapon.GetComponent<PlayerWeapon>())
                .Set("_dashDamageDealingCollider", dash)
                .Set("_afterImageVfxPrefab", BlankVisual("Slash N' Howl After Image"));
        }

        /// <summary>Claw Shield: claws around the player that hurt and push away the enemies near, while projectiles cannot hurt
        /// the player; each guard lasts the weapon's duration.</summary>
        static void ClawShield()
        {
            var weapon = Weapon<ClawShieldWeapon>("ClawShield", "Claw Shield");
            var claws = Part<ClawShieldProjectile>("Claw Shield Claws");
            Circle(claws, 2.2f);
            // The claws' trigger has a radius of 2.2 around the player. They last the weapon's
            // primary duration.
            Contact(claws);
            Lifetime(claws, DelayedDestroyType.OnAttachedWeaponDurationPrimary);
            Sprite(claws);
            weapon.Set("_clawShieldProjectilePrefab", claws).Set("_immunityToDamageType", DamageType.Projectile);
        }

        /// <summary>Bat Form: the player turns into bats that bite all around; the crown evolution's critical form changes the
        /// costume's animator, and the bats heal the player late in the form.</summary>
        static void BatForm()
        {
            var weapon = Weapon<BatFormWeapon>("BatForm", "Bat Form");
            var visuals = Child(weapon, "Visuals");
            var evolveVisuals = Child(weapon, "Evolve Visuals");
            var bats = Part<BatFormProjectile>("Bat Form Bats");
            // Hits is called before Contact, so Contact reuses it. That makes the PlayerWeapon
            // whose event heals the player the same one that deals the bats' hits.
            var hits = Hits(bats);
            var circle = Circle(bats, 1.6f);
            Contact(bats);
            // The event is a private field, reached by name through reflection. If it is renamed,
            // GetField returns null and this line fails.
            On(hits.GetType().GetField("_onAfterEnemyDamaged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(hits) as UnityEventBase,
                bats, nameof(BatFormProjectile.GainHP));
            var core = Child(bats, "Bat Core", typeof(ParticleSystem));
            bats.Set("_playerWeapon", hits).Set("_circleCollider", circle).Set("batCore", core).Set("_visuals", Sprite(bats, "Visuals").gameObject);
            weapon.Set("_batFormProjectile", bats)
                .Set("_batFormController", Controller("Bat Form", State("Idle", 0.5f, true)))
                .Set("_visualsGameObject", visuals)
                .Set("_evolveVisualsGameObject", evolveVisuals);
        }

        // ---- auras and pools around the player ----

        /// <summary>An aura around the player for the weapon's duration: a circle that grows to the weapon's radius.</summary>
        static T Aura<T>(string name) where T : Weapon
        {
            var aura = Part<T>(name);
            // The radius starts at 0 because the aura grows to the weapon's radius.
            Circle(aura, 0f);
            Contact(aura);
            Sprite(aura);
            return aura;
        }

        /// <summary>Dark Aura: a dark circle around the player that hurts what stays in it.</summary>
        static void DarkAura()
        {
            var weapon = Weapon<DarkAuraWeapon>("DarkAura", "Dark Aura");
            var aura = Aura<DarkAuraProjectile>("Dark Aura Projectile");
            // The projectile keeps its own circle so it can resize it.
            aura._circleCollider = aura.GetComponent<CircleCollider2D>();
            weapon.Set("_darkAuraProjectilePrefab", aura).Set("_visuals", Hidden(weapon, "Visuals"));
        }

        /// <summary>Sonic Screech: Dark Aura's screech, which also draws the power-ups in its reach to the player.</summary>
        static void SonicScreech()
        {
            var weapon = Weapon<SonicScreechWeapon>("SonicScreech", "Sonic Screech");
            var screech = Aura<SonicScreechProjectile>("Sonic Screech Projectile");
            screech._circleCollider = screech.GetComponent<CircleCollider2D>();
            var pull = Child(screech, "Power-Up Pull", typeof(SonicScreechCollision));
            // The pull circle is a plain trigger with a radius of 4. It has no PlayerWeapon and
            // deals no damage.
            Circle(pull.transform, 4f);
            weapon.Set("sonicScreechProjectile", screech).Set("_visuals", Hidden(weapon, "Visuals"));
        }

        /// <summary>Winged Vortex: a vortex around the player that hurts, and raises the power-ups' drop chance while it spins.</summary>
        static void WingedVortex()
        {
            var weapon = Weapon<WingedVortexWeapon>("WingedVortex", "Winged Vortex");
            var vortex = Aura<WingedVortexProjectile>("Winged Vortex Projectile");
            vortex._circleCollider = vortex.GetComponent<CircleCollider2D>();
            weapon.Set("_wingedVortexProjectilePrefab", vortex).Set("_visuals", Hidden(weapon, "Visuals"));
        }

        /// <summary>
        /// These visuals start switched off; the weapon's code turns them on.
        /// </summary>
        static GameObject Hidden(Component parent, string name)
        {
            var go = Child(parent, name, typeof(SpriteRenderer));
            go.SetActive(false);
            return go;
        }

        /// <summary>Resonant Ringburst: a ring that swells, closes and bursts; only the burst knocks back.</summary>
        static void ResonantRingburst()
        {
            var weapon = Weapon<ResonantRingburstWeapon>("ResonantRingburst", "Resonant Ringburst");
            var ring = Aura<ResonantRingBurstProjectile>("Resonant Ringburst Projectile");
            ring.Set("_circleCollider", ring.GetComponent<CircleCollider2D>());
            ring.visualsVFX = new List<Transform> { Child(ring, "Inner Ring").transform, Child(ring, "Outer Ring").transform };
            weapon.Set("_resonantRingBurstProjectile", ring);
        }

        /// <summary>Praline: a sugar wave that spreads from where the player stood.</summary>
        static void Praline()
        {
            var weapon = Weapon<PralineWeapon>("Praline", "Praline");
            var wave = Aura<PralineProjectile>("Praline Projectile");
            wave.Set("_circleCollider", wave.GetComponent<CircleCollider2D>());
            Lifetime(wave, DelayedDestroyType.OnAttachedWeaponDurationPrimary);
            weapon.Set("_pralineProjectilePrefab", wave);
        }

        /// <summary>A weapon that hurts the enemies its circle holds within an arc: the circle tells the weapon what enters it,
        /// the weapon hands the ones in its arc to the damage-over-time add-on.</summary>
        static void ArcPool(Weapon weapon)
        {
            // The arc weapons get no add-on that feeds the damage-over-time add-on from the
            // trigger. The weapon itself passes on only the enemies inside its arc, out of what
            // its 3-radius circle holds.
            var circle = Circle(weapon, 3f);
            // Hits is added before Knockback so that the knockback sees this PlayerWeapon.
            Hits(weapon);
            weapon.gameObject.AddComponent<WeaponAutoDamageOverTimeAddon>();
            Knockback(weapon);
            weapon.Set("_circleCollider", circle);
        }

        /// <summary>Gumbo: scalding gumbo spilled in the arc in front of the player.</summary>
        static void Gumbo()
        {
            var weapon = Weapon<GumboWeapon>("Gumbo", "Gumbo");
            ArcPool(weapon);
            weapon.Set("_visuals", Hidden(weapon, "Visuals"));
        }

        /// <summary>Unholy Conduit: power flowing out in four arcs around the player.</summary>
        static void UnholyConduit()
        {
            var weapon = Weapon<UnholyConduitWeapon>("UnholyConduit", "Unholy Conduit");
            ArcPool(weapon);
            // The four visuals are listed in the order Right, Left, Up, Down.
            weapon.Set("_visuals", new[] { "Right", "Left", "Up", "Down" }.Select(n => Hidden(weapon, n)).ToList());
        }

        /// <summary>A circle drawn under the player that hurts the enemies in it for the weapon's duration and tells its weapon
        /// when the player stands inside.</summary>
        static T Circle<T>(string name, float radius) where T : Weapon
        {
            var circle = Part<T>(name);
            Circle(circle, radius);
            // The circles never knock back. They last the weapon's primary duration.
            Contact(circle, knockback: false);
            Lifetime(circle, DelayedDestroyType.OnAttachedWeaponDurationPrimary);
            Sprite(circle);
            return circle;
        }

        /// <summary>Symbol Of Evil: evil circles under the player; once crown-evolved, standing in one raises the armor.</summary>
        static void SymbolOfEvil()
        {
            var weapon = Weapon<SymbolOfEvilWeapon>("SymbolOfEvil", "Symbol Of Evil");
            LevelVisuals(weapon, BlankVisual("Symbol Of Evil Armor"));
            weapon.Set("_symbolOfEvilProjectilePrefab", Circle<SymbolOfEvilProjectile>("Symbol Of Evil Projectile", 2f))
                .Set("_projectileSpawnTransform", weapon.transform);
        }

        /// <summary>Summon Snare: a great snare; standing in it raises the armor; its loop sounds while a snare lasts.</summary>
        static void SummonSnare()
        {
            var weapon = Weapon<SummonSnareWeapon>("SummonSnare", "Summon Snare", typeof(AudioSource), typeof(SFXClipPlayer));
            // The clip player needs the weapon's AudioSource for the snare's loop sound.
            weapon.GetComponent<SFXClipPlayer>().Set("_sfxAudioSource", weapon.GetComponent<AudioSource>());
            LevelVisuals(weapon, BlankVisual("Summon Snare Armor"));
            weapon.Set("_symbolOfEvilProjectilePrefab", Circle<SummonSnareProjectile>("Summon Snare Projectile", 3f))
                .Set("_attackLoopSfxClip", Sound("Summon Snare Loop"))
                .Set("_projectileSpawnTransform", weapon.transform);
        }

        // ---- orbiting parts ----

        /// <summary>A part that circles the player and hurts what it touches.</summary>
        static T Orbiter<T>(string name, float radius = 0.4f) where T : Weapon
        {
            var part = Part<T>(name);
            Circle(part, radius);
            // The orbiting parts hurt on contact but never knock back.
            Contact(part, knockback: false);
            return part;
        }

        /// <summary>Black Bat: bats circling the player.</summary>
        static void BlackBat()
        {
            var weapon = Weapon<BlackBatWeapon>("BlackBat", "Black Bat");
            var bat = Orbiter<BlackBatObject>("Black Bat Object");
            bat.Set("_spriteRenderer", Sprite(bat));
            weapon.Set("_blackBatObjectPrefab", bat);
        }

        /// <summary>Winged Plunder: bats that circle the player, chase the enemies on the screen and bring back money bags and
        /// artifacts.</summary>
        static void WingedPlunder()
        {
            var weapon = Weapon<WingedPlunderWeapon>("WingedPlunder", "Winged Plunder");
            var bat = Orbiter<WingedPlunderObject>("Winged Plunder Object");
            bat.gameObject.AddComponent<WingedPlunderCollision>();
            bat.goldTransform = Child(bat, "Gold").transform;
            Sprite(bat);
            weapon.Set("_wingedPlunderObject", bat);
        }

        /// <summary>Critical Cutter: blades weaving around the player (the loop sound plays while the game does).</summary>
        static void CriticalCutter()
        {
            var weapon = Weapon<CriticalCutterWeapon>("CriticalCutter", "Critical Cutter", typeof(AudioSource));
            var blade = Orbiter<CriticalCutterProjectile>("Critical Cutter Projectile");
            blade.Set("_normalVisuals", Sprite(blade, "Normal").gameObject).Set("_additionalEffectsVisuals", Hidden(blade, "Critical"));
            weapon.Set("_projectilePrefab", blade).Set("_attackLoopAudioSource", weapon.GetComponent<AudioSource>());
        }

        /// <summary>Mardi Gras Beads: strings of beads whirling around the player, each showing one of the level's bead sprites.</summary>
        static void MardiGrasBeads()
        {
            var weapon = Weapon<MardiGrasBeadsWeapon>("MardiGrasBeads", "Mardi Gras Beads", typeof(AudioSource));
            var beads = Orbiter<MardiGrasBeadsProjectile>("Mardi Gras Beads Projectile");
            // The bead sprite is a plain prefab made with StandIn.Prefabs.Create, so it is not
            // recorded. Its three children are the bead colours it chooses from.
            var sprite = StandIn.Prefabs.Create("Mardi Gras Beads Sprite", typeof(MardiGrasBeadsProjectileSprite));
            sprite.GetComponent<MardiGrasBeadsProjectileSprite>().Set("_mardiGrasBeads",
                new[] { "Gold", "Green", "Purple" }.Select(n => StandIn.Prefabs.Child(sprite, n, typeof(SpriteRenderer))).ToArray());
            LevelVisuals(beads, sprite);
            weapon.Set("_mardiGrasBeadsProjectilePrefab", beads).Set("_attackLoopAudioSource", weapon.GetComponent<AudioSource>());
        }

        /// <summary>Zero Hour: a clock hand that sweeps a full turn around the player and slows the enemies it cuts.</summary>
        static void ZeroHour()
        {
            var weapon = Weapon<ZeroHourWeapon>("ZeroHour", "Zero Hour");
            var hand = Part<ZeroHourObject>("Zero Hour Clock Hand");
            // A 3-long capsule reaches from the player's centre out to 3 units. The hand sweeps
            // that whole length.
            hand._capsuleCollider = Capsule(hand.gameObject, 3f, 0.4f);
            var hits = Contact(hand, knockback: false);
            // The status dealer is added after Contact so it can point at the PlayerWeapon that
            // Contact returned.
            hand.gameObject.AddComponent<WeaponStatusDealerAddon>()
                .Set("_weapon", hand)
                .Set("_playerWeapon", hits)
                .Set("_beforeEnemyDamagedStatusesToApply", StatusDealing(StatusType.ZeroHourMovementSpeedDebuff, Asset<WeaponScriptableCondition>("Zero Hour Slow Chance")))
                .Set("_afterEnemyDamagedStatusesToApply", StatusDealing());
            hand.Set("_spriteRenderer", Sprite(hand));
            weapon.Set("_zeroHourObjectPrefab", hand);
        }

        /// <summary>The statuses a WeaponStatusDealerAddon applies (its private struct), each with its conditions.</summary>
        static Array StatusDealing(params object[] statusThenConditions)
        {
            // The struct is private, so it is found by name. GetNestedType returns null if it is
            // renamed.
            var infoType = typeof(WeaponStatusDealerAddon).GetNestedType("DealStatusInfo", System.Reflection.BindingFlags.NonPublic);
            var list = new List<object>();
            for (int i = 0; i < statusThenConditions.Length; i++)
            {
                if (!(statusThenConditions[i] is StatusType status)) continue;
                var conditions = new List<WeaponScriptableCondition>();
                // Conditions are taken until the next non-condition argument. i moves past them so
                // the outer loop never reads them again.
                while (i + 1 < statusThenConditions.Length && statusThenConditions[i + 1] is WeaponScriptableCondition c)
                {
                    conditions.Add(c);
                    i++;
                }
                // The struct lives in an object box, so setting its fields through reflection
                // changes the boxed copy that is then stored in the array.
                object info = Activator.CreateInstance(infoType);
                infoType.GetField("<StatusType>k__BackingField", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(info, status);
                infoType.GetField("_applyConditions", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(info, conditions);
                list.Add(info);
            }
            // The array is typed to the struct rather than object[], so it can be assigned to the
            // add-on's field of that type.
            var array = Array.CreateInstance(infoType, list.Count);
            for (int i = 0; i < list.Count; i++) array.SetValue(list[i], i);
            return array;
        }

        // ---- shots ----

        /// <summary>Standard Issue: police rounds at the closest enemy in front; crown-evolved, each hit also blows up.</summary>
        static void StandardIssue()
        {
            var weapon = Weapon<StandardIssueWeapon>("StandardIssue", "Standard Issue");
            var round = Part<StandardIssueProjectile>("Standard Issue Projectile");
            Bullet(round, 0.2f);
            // The explosion type is looked up by its full name in the weapon assembly.
            var explosionType = typeof(StandardIssueProjectile).Assembly.GetType("CalveDex.Weapons.StandardIssueProjectileExplosion");
            var explosion = Prefab("Standard Issue Explosion", explosionType).GetComponent(explosionType);
            explosion.Set("_playerWeapon", Hits(explosion));
            // The explosion is removed 0.5 s after it starts.
            Lifetime(explosion, DelayedDestroyType.OnStart, 0.5f);
            round.Set("_projectileExplosion", explosion);
            weapon.Set("_standardIssueProjectilePrefab", round).Set("_projectileSpawnPointTransform", Point(weapon, "Muzzle", new Vector2(0.4f, 0f)));
        }

        /// <summary>Akimbo: twin shots; at max level they aim at the enemies with the most HP, marked by crosshairs.</summary>
        static void Akimbo()
        {
            var weapon = Weapon<AkimboWeapon>("Akimbo", "Akimbo");
            var shot = Part<AkimboProjectile>("Akimbo Projectile");
            // The twin shots do not knock back.
            Bullet(shot, 0.2f, knockback: false);
            // The crosshair is made with StandIn.Prefabs.Create, so it gets no WeaponData.
            var crosshair = StandIn.Prefabs.Create("Akimbo Crosshair", typeof(SpriteRenderer), typeof(CrosshairAkimbo));
            weapon.Set("_akimboProjectile", shot);
            weapon.firePoint = Point(weapon, "Fire Point", new Vector2(0.4f, 0f));
            weapon._crosshair = crosshair.GetComponent<CrosshairAkimbo>();
        }

        /// <summary>Minigun: a hail of bullets swept across the front and back.</summary>
        static void Minigun()
        {
            var weapon = Weapon<Minigun>("Minigun", "Minigun");
            var bullet = Part<MinigunProjectile>("Minigun Projectile");
            Bullet(bullet, 0.15f, knockback: false);
            weapon.Set("_minigunProjectile", bullet).Set("_projectileSpawnPointTransform", Point(weapon, "Muzzle", new Vector2(0.4f, 0f)));
        }

        /// <summary>Century Pistol: a shot in the facing direction; a kill quickens the player, and crown-evolved it also
        /// shortens the other weapons' cooldowns.</summary>
        static void CenturyPistol()
        {
            var weapon = Weapon<CenturyPistolWeapon>("CenturyPistol", "Century Pistol");
            var shot = Part<CenturyPistolProjectile>("Century Pistol Projectile");
            // range is false, so the shot is ended only by its pierce or by leaving the room.
            var hits = Bullet(shot, 0.2f, range: false, knockback: false);
            shot.Set("_rigidbody2D", shot.GetComponent<Rigidbody2D>()).Set("_playerWeapon", hits);
            weapon.Set("_centuryPistolProjectilePrefab", shot);
        }

        /// <summary>A spread of shots in front of the player.</summary>
        static T Pellet<T>(string name, float radius = 0.2f, bool knockback = false) where T : Weapon
        {
            var pellet = Part<T>(name);
            Bullet(pellet, radius, knockback: knockback);
            return pellet;
        }

        /// <summary>
        /// The receiver Weapon&lt;...&gt; is evaluated before the argument, so s_Data already names
        /// Holy Shotgun when the pellet is recorded.
        /// </summary>
        static void HolyShotgun() => Weapon<HolyShotgunWeapon>("HolyShotgun", "Holy Shotgun")
            .Set("_projectilePrefab", Pellet<HolyShotgunProjectile>("Holy Shotgun Projectile", knockback: true));

        /// <summary>Nose Candy: a spread of candy that stuns (by its stun chance) and slows the enemies it hits.</summary>
        static void NoseCandy()
        {
            var weapon = Weapon<NoseCandyWeapon>("NoseCandy", "Nose Candy");
            var candy = Pellet<NoseCandyProjectile>("Nose Candy Projectile");
            candy.Set("_rigidbody2D", candy.GetComponent<Rigidbody2D>());
            candy.gameObject.AddComponent<WeaponStatusDealerAddon>()
                .Set("_weapon", candy)
                .Set("_playerWeapon", candy.GetComponent<PlayerWeapon>())
                .Set("_beforeEnemyDamagedStatusesToApply", StatusDealing(StatusType.NoseCandyStun, Asset<WeaponScriptableCondition>("Stun Chance")))
                .Set("_afterEnemyDamagedStatusesToApply", StatusDealing(StatusType.NoseCandyMovementSpeedDebuff));
            weapon.Set("_projectilePrefab", candy);
        }

        /// <summary>Divine Doves: doves in a fan that set the enemies they hit ablaze; the burn hurts its enemy until it ends, and
        /// crown-evolved a kill by the burn spreads it.</summary>
        static void DivineDoves()
        {
            var weapon = Weapon<DivineDovesWeapon>("DivineDoves", "Divine Doves");
            var dove = Pellet<DivineDovesProjectile>("Divine Doves Projectile");
            dove.Set("_playerWeapon", dove.GetComponent<PlayerWeapon>());
            var burn = Part<DivineDovesBurn>("Divine Doves Burn");
            // The burn deals secondary hits and lasts the secondary duration. The only things that
            // feed its damage-over-time add-on are in the burn's own code.
            var hits = Hits(burn, WeaponType.Secondary);
            burn.Set("_playerWeapon", hits).Set("_weaponAutoDamageOverTimeAddon", burn.gameObject.AddComponent<WeaponAutoDamageOverTimeAddon>());
            Lifetime(burn, DelayedDestroyType.OnAttachedWeaponDurationSecondary);
            Sprite(burn);
            weapon.Set("_projectilePrefab", dove).Set("_burnPrefab", burn);
        }

        /// <summary>Stone Cold: stones in a spread (and behind); a stone about to hit whips up a whirlwind that hurts what it holds.</summary>
        static void StoneCold()
        {
            var weapon = Weapon<StoneColdWeapon>("StoneCold", "Stone Cold");
            var stone = Pellet<StoneColdStoneProjectile>("Stone Cold Stone");
            // The private event is found by name on the pellet's PlayerWeapon. If it is renamed,
            // GetField returns null and this line fails.
            On(stone.GetComponent<PlayerWeapon>().GetType().GetField("_onBeforeEnemyDamaged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(stone.GetComponent<PlayerWeapon>()) as UnityEventBase, stone, nameof(StoneColdStoneProjectile.OnPreHit));
            // A plain Weapon component is still enough for the whirlwind to be given the Stone
            // Cold data.
            var whirlwind = Part<Weapon>("Stone Cold Whirlwind");
            Circle(whirlwind, 1.5f);
            // The whirlwind hits with secondary stats and lasts the secondary duration.
            Contact(whirlwind, WeaponType.Secondary, knockback: false);
            Lifetime(whirlwind, DelayedDestroyType.OnAttachedWeaponDurationSecondary);
            Sprite(whirlwind);
            stone.Set("_whirlWindProjectile", whirlwind.gameObject);
            weapon.Set("stoneProjectilePrefab", stone);
        }

        /// <summary>Severed Head: heads thrown at random enemies in range.</summary>
        static void SeveredHead()
        {
            var weapon = Weapon<SeveredHeadWeapon>("SeveredHead", "Severed Head");
            weapon.Set("_severedHeadProjectile", Head<SeveredHeadProjectile>("Severed Head Projectile"));
        }

        static T Head<T>(string name) where T : SeveredHeadProjectile
        {
            var head = Pellet<T>(name, 0.3f);
            // The head has no renderer of its own. GetComponentInChildren finds the Sprite child
            // that Bullet added.
            head.Set("_rigidbody2D", head.GetComponent<Rigidbody2D>()).Set("_headSr", head.GetComponentInChildren<SpriteRenderer>());
            return head;
        }

        /// <summary>Cursed Cranium: Severed Head's heads explode when they go; each kill by a head makes its blast stronger, and
        /// a blast that kills heals the player.</summary>
        static void CursedCranium()
        {
            // Cursed Cranium reuses the SeveredHeadWeapon component, with its own prefab name and
            // data.
            var weapon = Weapon<SeveredHeadWeapon>("CursedCranium", "Cursed Cranium");
            var head = Head<CursedCraniumProjectile>("Cursed Cranium Projectile");
            var blast = Part<CursedCraniumProjectileExplosion>("Cursed Cranium Explosion");
            Hits(blast, WeaponType.Secondary);
            Lifetime(blast, DelayedDestroyType.OnStart, 0.5f);
            head.Set("_explosion", blast);
            // Reflection on a derived type does not return a base class's private fields, which is
            // why the field is read from BaseType.
            On(head.GetType().BaseType.GetField("_onDestroy", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(head) as UnityEventBase,
                head, nameof(CursedCraniumProjectile.InstantiateExplosion));
            weapon.Set("_severedHeadProjectile", head);
        }

        /// <summary>A shot from the fire point that goes once it is farther than the weapon's radius.</summary>
        static T FirePointShot<T>(string name) where T : Weapon
        {
            var shot = Part<T>(name);
            Bullet(shot, 0.25f, range: false, knockback: false);
            return shot;
        }

        /// <summary>Burning Bat Burst: three burning bats spat in a fan; crown-evolved, each one explodes when it goes.</summary>
        static void BurningBatBurst()
        {
            var weapon = Weapon<BurningBatBurstWeapon>("BurningBatBurst", "Burning Bat Burst");
            var bat = FirePointShot<BurningBatBurstProjectile>("Burning Bat Burst Projectile");
            var explosion = Part<BurningBatBurstExplosion>("Burning Bat Burst Explosion");
            // The explosion uses a radius multiplier of 1.2 and is removed 0.5 s after it starts.
            explosion.Set("_playerWeapon", Hits(explosion)).Set("_radiusMultiplier", 1.2f);
            Lifetime(explosion, DelayedDestroyType.OnStart, 0.5f);
            bat.Set("_projectileExplosion", explosion);
            weapon.Set("_burningBatBurstProjectile", bat);
            // The fire point sits 0.4 units to the left of the weapon.
            weapon.firePoint = Point(weapon, "Fire Point", new Vector2(-0.4f, 0f));
        }

        /// <summary>Thorny Pursuit: a fan of thorns that slow the enemies they pierce.</summary>
        static void ThornyPursuit()
        {
            var weapon = Weapon<ThornyPursuitWeapon>("ThornyPursuit", "Thorny Pursuit");
            var thorn = FirePointShot<ThornyPursuitProjectile>("Thorny Pursuit Projectile");
            thorn.gameObject.AddComponent<WeaponStatusDealerAddon>()
                .Set("_weapon", thorn)
                .Set("_playerWeapon", thorn.GetComponent<PlayerWeapon>())
                .Set("_beforeEnemyDamagedStatusesToApply", StatusDealing())
                .Set("_afterEnemyDamagedStatusesToApply", StatusDealing(StatusType.ThornyPursuitMovementSpeedDebuff));
            weapon.Set("_thornyPursuitProjectile", thorn);
            weapon.firePoint = Point(weapon, "Fire Point", new Vector2(-0.4f, 0f));
        }

        /// <summary>Rats that run across the room in up to four directions, hurting what they cross.</summary>
        static T Rats<T>(string name) where T : Weapon
        {
            var rats = Part<T>(name);
            Body(rats);
            // The rats' circle has a radius of 0.8, and they are removed once outside the room.
            rats.Set("_circleCollider", Circle(rats, 0.8f));
            Contact(rats, knockback: false);
            rats.gameObject.AddComponent<DestroyOutsideRoomAddon>();
            Sprite(rats);
            return rats;
        }

        static void RatSwarm() => Weapon<RatSwarmWeapon>("RatSwarm", "Rat Swarm").Set("_ratSwarmProjectilePrefab", Rats<RatSwarmProjectile>("Rat Swarm Projectile"));

        /// <summary>Reverse Raticide: Rat Swarm's rats (with their squeaking); the enemies that spawn may die of fright.</summary>
        static void ReverseRaticide()
        {
            var weapon = Weapon<ReverseRaticideWeapon>("ReverseRaticide", "Reverse Raticide");
            var rats = Rats<ReverseRaticideProjectile>("Reverse Raticide Projectile");
            rats.Set("vfxObj", Child(rats, "Vfx")).Set("audioSource", rats.gameObject.AddComponent<AudioSource>());
            // fearBonusStats is set to 0.02.
            weapon.Set("_ratSwarmProjectilePrefab", rats).Set("fearBonusStats", 0.02f);
        }

        /// <summary>Blaze Trail: burning wheels that roll out in front, one after the other, for the weapon's duration.</summary>
        static void BlazeTrail()
        {
            var weapon = Weapon<BlazeTrail>("BlazeTrail", "Blaze Trail");
            var wheel = Part<BlazeTrailProjectile>("Blaze Trail Wheel");
            Circle(wheel, 0.5f);
            Contact(wheel, knockback: false);
            Sprite(wheel);
            weapon.Set("wheelsPrefab", wheel);
        }

        // ---- thrown parts that fly out and back, leap or bounce ----

        /// <summary>A part that flies out and comes back (or lands), hurting what it crosses.</summary>
        static T Thrown<T>(string name, float radius = 0.4f, bool knockback = true) where T : Weapon
        {
            var part = Part<T>(name);
            Circle(part, radius);
            Contact(part, knockback: knockback);
            Sprite(part);
            return part;
        }

        static void DecorativePlatter()
        {
            var weapon = Weapon<DecorativePlatterWeapon>("DecorativePlatter", "Decorative Platter");
            weapon.Set("_decorativePlatterProjectilePrefab", Thrown<DecorativePlatterProjectile>("Decorative Platter Projectile"))
                .Set("_projectileSpawnPt", weapon.transform);
        }

        /// <summary>Coasting Guillotine: blades that coast out and back; a critical hit may be doubled.</summary>
        static void CoastingGuillotine()
        {
            var weapon = Weapon<CoastingGuillotineWeapon>("CoastingGuillotine", "Coasting Guillotine");
            var blade = Thrown<CoastingGuillotineProjectile>("Coasting Guillotine Projectile", knockback: false);
            blade.Set("_playerWeapon", blade.GetComponent<PlayerWeapon>());
            weapon.Set("_projectilePrefab", blade).Set("_projectileSpawnPt", weapon.transform);
        }

        static void CardCascade()
        {
            var weapon = Weapon<CardCascadeWeapon>("CardCascade", "Card Cascade");
            weapon.Set("_cardCascadeProjectile", Thrown<CardCascadeProjectile>("Card Cascade Projectile", 0.3f))
                .Set("_projectileSpawnPt", weapon.transform);
        }

        /// <summary>Red Bat: bats that fly out from spawn points around the player and back; they bite on the way back only once
        /// crown-evolved.</summary>
        static void RedBat()
        {
            var weapon = Weapon<RedBatWeapon>("RedBat", "Red Bat");
            var bat = Thrown<RedBatObject>("Red Bat Object");
            bat.Set("_spriteVisualsAddon", LevelVisuals(bat, BlankVisual("Red Bat Sprite"))).Set("_collider2D", bat.GetComponent<CircleCollider2D>());
            weapon.Set("_redBatObjectPrefab", bat)
                .Set("_redBatSpawnPts", Enumerable.Range(0, 12).Select(i => Point(weapon, "Spawn " + (i + 1),
                    Quaternion.Euler(0f, 0f, 30f * i) * Vector2.right * 0.5f)).ToArray());
        }

        /// <summary>Craw Fish: crawfish that scuttle out from the player in four directions.</summary>
        static void CrawFish() => Weapon<CrawFishWeapon>("CrawFish", "Craw Fish")
            .Set("_crawFishProjectilePrefab", Thrown<CrawFishProjectile>("Craw Fish Projectile")).Set("_distanceFromPlayer", 3f);

        /// <summary>Rapid Bubble Popper: bubbles that float out and pop; an enemy is hurt by one pop at a time.</summary>
        static void RapidBubblePopper()
        {
            var weapon = Weapon<RapidBubblePopperWeapon>("RapidBubblePopper", "Rapid Bubble Popper");
            var bubble = Part<RapidBubblePopperProjectile>("Rapid Bubble Popper Projectile");
            Sprite(bubble);
            var pop = Part<RapidBubblePopperExplosion>("Rapid Bubble Popper Explosion");
            // The pop's reach uses a radius multiplier of 1.5. It is removed 0.5 s after it
            // starts.
            pop.Set("_playerWeapon", Hits(pop)).Set("_radiusMultiplier", 1.5f);
            Lifetime(pop, DelayedDestroyType.OnStart, 0.5f);
            bubble.Set("_projectileExplosion", pop);
            weapon.Set("_rapidBubblePopperProjectile", bubble).Set("_distanceFromPlayer", 2f);
        }

        /// <summary>An explosion that hurts the enemies in its radius when it starts (or when its code says).</summary>
        static T Blast<T>(string name, WeaponType type = WeaponType.Primary) where T : Weapon
        {
            var blast = Part<T>(name);
            Hits(blast, type);
            // Each blast is removed 1 s after it starts.
            Lifetime(blast, DelayedDestroyType.OnStart, 1f);
            Sprite(blast);
            return blast;
        }

        /// <summary>Limb Spears: limbs thrown in an arc that hurt and push what they cross, then lie until the duration ends.</summary>
        static void LimbSpears()
        {
            var weapon = Weapon<LimbSpearsWeapon>("LimbSpears", "Limb Spears");
            var spear = Part<LimbSpearsProjectile>("Limb Spears Projectile");
            var box = Box(spear, new Vector2(1f, 0.3f));
            Contact(spear);
            // The spear points at the knockback add-on that Contact just added.
            spear.Set("_damageDealingTriggerCollider", box).Set("_weaponKnockbackAddon", spear.GetComponent<WeaponKnockbackAddon>());
            Lifetime(spear, DelayedDestroyType.OnAttachedWeaponDurationPrimary);
            Sprite(spear);
            weapon.Set("_limbSpearsPrefab", spear);
        }

        /// <summary>Macerated Hurl: a lump thrown in an arc that bursts (at half damage) where it lies.</summary>
        static void MaceratedHurl()
        {
            var weapon = Weapon<MaceratedHurlWeapon>("MaceratedHurl", "Macerated Hurl");
            var lump = Part<MaceratedHurlProjectile>("Macerated Hurl Projectile");
            var box = Box(lump, new Vector2(0.6f, 0.6f));
            Contact(lump);
            var burst = Blast<MaceratedHurlProjectileExplosion>("Macerated Hurl Explosion");
            // The burst's explosionRadius is 1.2.
            burst.Set("_playerWeapon", burst.GetComponent<PlayerWeapon>()).Set("explosionRadius", 1.2f);
            lump.Set("_damageDealingTriggerCollider", box).Set("_weaponKnockbackAddon", lump.GetComponent<WeaponKnockbackAddon>()).Set("_projectileExplosion", burst);
            Sprite(lump);
            weapon.Set("_maceratedHurlProjectile", lump);
        }

        /// <summary>Marble Cat Statue: a statue dropped on the closest enemy; at max level it also hurts the enemies around.</summary>
        static void MarbleCatStatue()
        {
            var weapon = Weapon<MarbleCatStatueWeapon>("MarbleCatStatue", "Marble Cat Statue");
            var statue = Part<MarbleCatStatueProjectile>("Marble Cat Statue Projectile");
            var target = Hits(statue);
            var others = Hits(statue, WeaponType.Secondary);
            // Knockback comes after both Hits calls, so it pushes the enemies hit by the target's
            // PlayerWeapon and by the others' PlayerWeapon alike.
            statue.Set("_playerWeaponForTarget", target).Set("_playerWeaponForOthers", others).Set("_weaponKnockbackAddon", Knockback(statue));
            Lifetime(statue, DelayedDestroyType.OnStart, 1f);
            Sprite(statue);
            weapon.Set("_marbleCatStatueProjectilePrefab", statue);
        }

        /// <summary>Plague Rat: a rat that leaps on an enemy (or ahead), bursts, and leaves a cloud that hurts for the weapon's
        /// duration.</summary>
        static void PlagueRat()
        {
            var weapon = Weapon<PlagueRatWeapon>("PlagueRat", "Plague Rat");
            // The rat carries its renderer on its root instead of in a Sprite child.
            var rat = Part<PlagueRatProjectile>("Plague Rat Projectile", typeof(SpriteRenderer));
            var cloud = Part<PlagueRatProjectileCloud>("Plague Rat Cloud");
            cloud.Set("_circleCollider", Circle(cloud, 1.2f));
            // The Plague Rat cloud hits with tertiary stats, but still lasts the primary duration.
            Contact(cloud, WeaponType.Tertiary, knockback: false);
            Lifetime(cloud, DelayedDestroyType.OnAttachedWeaponDurationPrimary);
            Sprite(cloud);
            rat.Set("_plagueRatProjectileExplosionPrefab", Blast<PlagueRatProjectileExplosion>("Plague Rat Explosion", WeaponType.Secondary))
                .Set("_plagueRatProjectileCloudPrefab", cloud);
            weapon.Set("_plagueRatProjectilePrefab", rat);
        }

        /// <summary>A Blacker Death: Plague Rat's rats on several enemies at once, with larger bursts and clouds.</summary>
        static void ABlackerDeath()
        {
            var weapon = Weapon<ABlackerDeathWeapon>("ABlackerDeath", "A Blacker Death");
            var rat = Part<ABlackerDeathProjectile>("A Blacker Death Projectile", typeof(SpriteRenderer));
            var cloud = Part<ABlackerDeathProjectileCloud>("A Blacker Death Cloud");
            cloud.Set("_circleCollider", Circle(cloud, 2f));
            Contact(cloud, knockback: false);
            Lifetime(cloud, DelayedDestroyType.OnAttachedWeaponDurationPrimary);
            Sprite(cloud);
            rat.Set("_plagueRatProjectileExplosionPrefab", Blast<ABlackerDeathProjectileExplosion>("A Blacker Death Explosion", WeaponType.Secondary))
                .Set("_plagueRatProjectileCloudPrefab", cloud);
            weapon.Set("_plagueRatProjectilePrefab", rat);
        }

        /// <summary>A bat that leaps on an enemy, bursts, and leaves what hurts for its secondary duration.</summary>
        static void GreenBat()
        {
            var weapon = Weapon<GreenBatWeapon>("GreenBat", "Green Bat");
            var bat = Part<GreenBatProjectile>("Green Bat Projectile");
            var cone = Part<GreenBatProjectileCone>("Green Bat Cone");
            // Offsetting the 1-radius circle by 1 places it from 0 to 2 along x, in front of the
            // bat.
            Circle(cone, 1f).offset = new Vector2(1f, 0f);
            Contact(cone, WeaponType.Secondary, knockback: false);
            Sprite(cone);
            bat.Set("_greenBatProjectileExplosionPrefab", Blast<GreenBatProjectileExplosion>("Green Bat Explosion"))
                .Set("_greenBatProjectileConePrefab", cone)
                .Set("_visualsTransform", Sprite(bat, "Visuals").transform);
            weapon.Set("_greenBatProjectilePrefab", bat);
        }

        /// <summary>Mutagenic Menace: Green Bat's bats burst into puddles scattered around where they land.</summary>
        static void MutagenicMenace()
        {
            var weapon = Weapon<MutagenicMenaceWeapon>("MutagenicMenace", "Mutagenic Menace");
            var bat = Part<MutagenicMenaceProjectile>("Mutagenic Menace Projectile");
            var puddle = Thrown<MutagenicMenaceProjectileSub>("Mutagenic Menace Puddle", 0.8f, knockback: false);
            // The puddle is switched to secondary stats after Thrown. knockback is false, so no
            // knockback add-on is left set to Primary.
            puddle.GetComponent<PlayerWeapon>().Set("_weaponType", WeaponType.Secondary);
            bat.Set("_projectileExplosionPrefab", Blast<MutagenicMenaceProjectileExplosion>("Mutagenic Menace Explosion"))
                .Set("_projectileSubPrefab", puddle)
                .Set("_visualsTransform", Sprite(bat, "Visuals").transform);
            weapon.Set("_projectilePrefab", bat);
        }

        /// <summary>A projectile that jumps from enemy to enemy and hits with an explosion at each stop.</summary>
        static void Bouncer<TProjectile, TExplosion>(Weapon weapon, string name, string projectileField) where TProjectile : Weapon where TExplosion : Weapon
        {
            var ball = Part<TProjectile>(name + " Projectile");
            var vfx = Sprite(ball, "Vfx").transform;
            ball.Set("_vfxTransform", vfx);
            var explosion = Blast<TExplosion>(name + " Explosion");
            // The Soccer Ball projectile names its explosion field differently from the other
            // bouncers.
            ball.Set(typeof(TProjectile) == typeof(SoccerBallProjectile) ? "_soccerBallProjectileExplosionPrefab" : "_projectileExplosionPrefab", explosion);
            weapon.Set(projectileField, ball);
        }

        static void SoccerBall() =>
            Bouncer<SoccerBallProjectile, SoccerBallProjectileExplosion>(Weapon<SoccerBallWeapon>("SoccerBall", "Soccer Ball"), "Soccer Ball", "_soccerBallProjectilePrefab");

        static void DevouringTome() =>
            Bouncer<DevouringTomeProjectile, DevouringTomeProjectileExplosion>(Weapon<DevouringTomeWeapon>("DevouringTome", "Devouring Tome"), "Devouring Tome", "_projectilePrefab");

        /// <summary>Ruby Dashstorm: a ruby that dashes from enemy to enemy; at each stop it hits its target (and the objects it
        /// crossed) with an explosion.</summary>
        static void RubyDashstorm()
        {
            var weapon = Weapon<RubyDashstormWeapon>("RubyDashstorm", "Ruby Dashstorm");
            var ruby = Part<RubyDashstormProjectile>("Ruby Dashstorm Projectile");
            Circle(ruby, 0.4f);
            ruby.gameObject.AddComponent<OnTriggerAddDamageableToDamageableHandlerAddon>();
            ruby.Set("_rubyDashStormExplosion", Blast<RubyDashstormExplosion>("Ruby Dashstorm Explosion"))
                .Set("_vfxTransform", Child(ruby, "Vfx").transform)
                .Set("_sprRenderer", Sprite(ruby));
            weapon.Set("_rubyDashstormProjectile", ruby);
        }

        /// <summary>Trumpet's notes: they jump from enemy to enemy, each hit a little stronger; the destructibles they cross are hit
        /// at each stop.</summary>
        static T Note<T>(string name) where T : TrumpetProjectile
        {
            var note = Part<T>(name);
            Circle(note, 0.4f);
            // The note's hits have no damage-over-time add-on. The feeder add-on only gathers what
            // the note crosses, for its code to hit at each stop.
            Hits(note);
            note.gameObject.AddComponent<OnTriggerAddDamageableToDamageableHandlerAddon>();
            note.Set("_bounceSfxClips", new[] { Sound("Trumpet Note 1"), Sound("Trumpet Note 2"), Sound("Trumpet Note 3") });
            Sprite(note);
            return note;
        }

        static void Trumpet() => Weapon<TrumpetWeapon>("Trumpet", "Trumpet").Set("_trumpetProjectilePrefab", Note<TrumpetProjectile>("Trumpet Projectile"));

        /// <summary>Symphony's Surprise: Trumpet's notes stun and push each enemy they first hit.</summary>
        static void SymphonysSurprise() => Weapon<TrumpetWeapon>("SymphonysSurprise", "Symphony's Surprise")
            .Set("_trumpetProjectilePrefab", Note<SymphonysSurpriseProjectile>("Symphony's Surprise Projectile"));

        // ---- homing and targeted strikes ----

        /// <summary>Fork: a fork thrown at the enemy with the most HP in range, hitting the ones it crossed (up to its pierce).</summary>
        static void Fork()
        {
            var weapon = Weapon<ForkWeapon>("Fork", "Fork");
            var fork = Part<ForkProjectile>("Fork Projectile");
            Hits(fork);
            Box(fork, new Vector2(1.2f, 0.3f));
            fork.gameObject.AddComponent<OnTriggerAddDamageableToDamageableHandlerAddon>();
            fork.Set("_tipTransform", Point(fork, "Tip", new Vector2(0.6f, 0f))).Set("_visualsTransform", Sprite(fork, "Visuals").transform);
            weapon.Set("_forkProjectilePrefab", fork).Set("_forkMuzzlePrefab", BlankVisual("Fork Muzzle"));
        }

        /// <summary>Trident: lightning on the enemy with the most HP in range, then tridents thrown at it.</summary>
        static void Trident()
        {
            var weapon = Weapon<TridentWeapon>("Trident", "Trident");
            var trident = Part<TridentProjectile>("Trident Projectile");
            Hits(trident);
            Box(trident, new Vector2(1.4f, 0.3f));
            trident.gameObject.AddComponent<OnTriggerAddDamageableToDamageableHandlerAddon>();
            trident.Set("_tipTransform", Point(trident, "Tip", new Vector2(0.7f, 0f))).Set("_visualsTransform", Sprite(trident, "Visuals").transform);
            weapon.Set("_tridentProjectilePrefab", trident)
                .Set("_forkMuzzlePrefab", BlankVisual("Trident Muzzle"))
                .Set("_forkImpactPrefab", Vfx("Trident Impact"))
                .Set("_lightningProjectilePrefab", Vfx("Trident Lightning"))
                .Set("_bonusCastChance", 0.1f);
        }

        /// <summary>A doll or curse bolt flying at the enemy with the most HP; the curse it leaves on the enemy lasts the duration.</summary>
        static void VoodooDoll()
        {
            var weapon = Weapon<VoodooDollWeapon>("VoodooDoll", "Voodoo Doll");
            var doll = Part<VoodooDollProjectile>("Voodoo Doll Projectile");
            Sprite(doll);
            var curse = Part<VoodooDollCurse>("Voodoo Doll Curse");
            var circle = Circle(curse, 1.2f);
            var hits = Contact(curse, knockback: false);
            curse.Set("_circleCollider2D", circle).Set("_playerWeapon", hits);
            Sprite(curse);
            doll.Set("_voodooDollCursePrefab", curse);
            weapon.Set("_voodooDollProjectilePrefab", doll);
        }

        /// <summary>Sinister Symbiosis: Voodoo Doll's curses hurt the enemies around their host and throw it back when they end.</summary>
        static void SinisterSymbiosis()
        {
            var weapon = Weapon<SinisterSymbiosisWeapon>("SinisterSymbiosis", "Sinister Symbiosis");
            var bolt = Part<SinisterSymbiosisProjectile>("Sinister Symbiosis Projectile");
            Sprite(bolt);
            var curse = Part<SinisterSymbiosisCurse>("Sinister Symbiosis Curse");
            Circle(curse, 1.5f);
            curse.Set("_playerWeapon", Contact(curse, knockback: false));
            Sprite(curse);
            bolt.Set("_cursePrefab", curse);
            weapon.Set("_projectilePrefab", bolt);
        }

        /// <summary>A strike that appears on an enemy and hits the ones in its radius.</summary>
        static void Sunlight()
        {
            var weapon = Weapon<SunlightWeapon>("Sunlight", "Sunlight");
            var beam = Part<SunlightProjectile>("Sunlight Projectile");
            Hits(beam);
            Lifetime(beam, DelayedDestroyType.OnStart, 1f);
            Sprite(beam);
            weapon.Set("_sunlightProjectilePrefab", beam);
        }

        /// <summary>Solar Storm: suns that gather over enemies on the screen and explode after the duration.</summary>
        static void SolarStorm()
        {
            var weapon = Weapon<SolarStormWeapon>("SolarStorm", "Solar Storm");
            var sun = Part<SolarStormProjectile>("Solar Storm Projectile");
            sun.Set("_playerWeapon", Hits(sun));
            Lifetime(sun, DelayedDestroyType.OnStart, 3f);
            Sprite(sun);
            weapon.Set("_projectilePrefab", sun);
        }

        /// <summary>Fleur De Lys: the charge shows in stages around the player (orb, vortex, charge-up), then every enemy on the
        /// screen is hit with the level's burst.</summary>
        static void FleurDeLys()
        {
            var weapon = Weapon<FleurDeLysWeapon>("FleurDeLys", "Fleur De Lys", typeof(PlayerWeapon));
            var fleur = StandIn.Prefabs.Create("Fleur De Lys Charge");
            foreach (var stage in new[] { "Orb", "Petal 1", "Petal 2", "Vortex", "Charge Up" })
                StandIn.Prefabs.Child(fleur, stage, typeof(ParticleSystem));
            // There is one burst per level, MAX_LEVEL entries in all, with no extra crown entry as
            // LevelVisuals has.
            weapon.Set("_onAttackVfxPrefabs", Enumerable.Range(1, WeaponData.MAX_LEVEL).Select(i => Vfx("Fleur De Lys Burst " + i, 1f).transform).ToArray())
                .Set("_preAttackSfxClip", Sound("Fleur De Lys Charge"))
                .Set("_indicatorVfxPrefabs", new[] { Child(weapon, "Indicator", typeof(ParticleSystem)).GetComponent<ParticleSystem>() })
                .Set("_fleurVfxPrefab", fleur);
        }

        /// <summary>Refectory Table: tables dropped on random points of the screen; each hits what is under it as it lands.</summary>
        static void RefectoryTable()
        {
            var weapon = Weapon<RefectoryTableWeapon>("RefectoryTable", "Refectory Table");
            var table = Part<RefectoryTableProjectile>("Refectory Table Projectile");
            table.Set("_playerWeapon", Hits(table)).Set("_projectileVisualsTransform", Falling(table));
            Lifetime(table, DelayedDestroyType.OnStart, 1.5f);
            weapon.Set("_refectoryTableProjectilePrefab", table);
        }

        /// <summary>The visuals of a falling part, high above the point it lands on.</summary>
        static Transform Falling(Component part)
        {
            var visuals = Sprite(part, "Visuals").transform;
            // The visuals start 6 units above the landing point.
            visuals.localPosition = new Vector3(0f, 6f, 0f);
            return visuals;
        }

        /// <summary>Stake Cascade: a stake shot up, then stakes rain on the enemies with the most HP on the screen.</summary>
        static void StakeCascade()
        {
            var weapon = Weapon<StakeCascadeWeapon>("StakeCascade", "Stake Cascade");
            var stake = Part<StakeCascadeProjectile>("Stake Cascade Projectile");
            stake.Set("_playerWeapon", Hits(stake)).Set("_projectileVisualsTransform", Falling(stake));
            weapon.Set("_projectilePrefab", stake).Set("_mainProjectileVisualsPrefab", BlankVisual("Stake Cascade Volley"));
        }

        /// <summary>A part shot in an arc onto a target point, hitting (up to its pierce) what it lands on.</summary>
        static T Lobbed<T>(string name) where T : Weapon
        {
            var part = Part<T>(name);
            part.Set("_playerWeapon", Hits(part)).Set("_visualsTransform", Sprite(part, "Visuals").transform);
            return part;
        }

        static void StakeCrossbow() => Weapon<StakeCrossbowWeapon>("StakeCrossbow", "Stake Crossbow")
            .Set("_stakeCrossbowProjectilePrefab", Lobbed<StakeCrossbowProjectile>("Stake Crossbow Projectile"));

        /// <summary>Skull Strike: skulls that arc onto the farthest enemies in front, then bounce on to the next one.</summary>
        static void SkullStrike()
        {
            var weapon = Weapon<SkullStrikeWeapon>("SkullStrike", "Skull Strike");
            var skull = Lobbed<SkullStrikeProjectile>("Skull Strike Projectile");
            skull.Set("_targetIndicatorPrefab", Vfx("Skull Strike Target", 0.5f));
            weapon.Set("_skullStrikeProjectilePrefab", skull);
        }

        /// <summary>A bat that follows the player at its origin point and spits bats at the closest enemy.</summary>
        static void PurpleBat()
        {
            var weapon = Weapon<PurpleBatWeapon>("PurpleBat", "Purple Bat", typeof(AudioSource));
            var bat = Part<PurpleBatObject>("Purple Bat Object");
            var shot = Pellet<PurpleBatProjectile>("Purple Bat Projectile");
            bat.Set("_purpleBatProjectilePrefab", shot).Set("_spriteRenderer", Sprite(bat));
            weapon.Set("_purpleBatObjectPrefab", bat)
                .Set("_purpleBatObjectOriginTransform", Point(weapon, "Bat Origin", new Vector2(-0.8f, 0.8f)))
                .Set("_attackLoopAudioSource", weapon.GetComponent<AudioSource>());
        }

        /// <summary>Spectral Bat Blitz: Purple Bat's ghostly bat; having it raises the player's max HP.</summary>
        static void SpectralBatBlitz()
        {
            var weapon = Weapon<SpectralBatBlitzWeapon>("SpectralBatBlitz", "Spectral Bat Blitz", typeof(AudioSource));
            var bat = Part<SpectralBatBlitzObject>("Spectral Bat Blitz Object");
            var shot = Pellet<SpectralBatBlitzProjectile>("Spectral Bat Blitz Projectile");
            LevelVisuals(shot, BlankVisual("Spectral Bat Blitz Sprite"));
            bat.Set("_purpleBatProjectilePrefab", shot).Set("_batTransform", Sprite(bat, "Bat").transform).Set("_batSmokeGO", Child(bat, "Smoke"));
            weapon.Set("_purpleBatObjectPrefab", bat)
                .Set("_purpleBatObjectOriginTransform", Point(weapon, "Bat Origin", new Vector2(-0.8f, 0.8f)))
                .Set("_attackLoopAudioSource", weapon.GetComponent<AudioSource>());
        }

        /// <summary>Traverse: a wall that sweeps across the screen and back for the weapon's duration, hurting what it crosses.</summary>
        static void Traverse()
        {
            var weapon = Weapon<TraverseWeapon>("Traverse", "Traverse");
            // The wall's root has no components of its own, but it is recorded so that the Wall
            // child gets the Traverse data.
            var root = Prefab("Traverse Wall");
            var wall = StandIn.Prefabs.Child(root, "Wall", typeof(TraverseProjectile)).GetComponent<TraverseProjectile>();
            // A 1 × 14 box spans the screen's height as it sweeps across.
            Box(wall, new Vector2(1f, 14f));
            Contact(wall, knockback: false);
            Sprite(wall);
            weapon.Set("_traverseProjectilePrefab", root);
        }
    }
}
