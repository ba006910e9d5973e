// The enemy prefabs of the stages' waves, built from the game's own enemy components and registered under their names.
// Each is what its .prefab file would hold: the Enemy subclass with its EnemyData, the body the player's weapons hit (layer
// Enemy), the feet circle, the contact-damage trigger, the A* agent, the animated sprite (blank clips with the animation events
// the code listens for), and its weapons with their projectile prefabs; and the effects the enemies spawn on hit and death.
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Weapons;
using Pathfinding;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static class StageEnemies
    {
        /// <summary>
        /// LayerMask.NameToLayer returns -1 when no layer has that name, so the project must define
        /// a layer called Enemy.
        /// </summary>
        static int EnemyLayer => LayerMask.NameToLayer("Enemy");

        /// <summary>
        /// Every prefab is registered under its own name. Effects stays null until the last line of
        /// this method has run.
        /// </summary>
        public static void Register()
        {
            BatonThug();
            ArmoredThug();
            Abe();
            Scumbag();
            Raven();
            GreenCap();
            LionheadShotgunner();
            CorruptCop();
            CorruptDetective();
            CorruptSwat();
            RocketThug();
            Saboteur();
            SuperSaboteur();
            Cannonner();
            SuperCannonner();
            // One builder makes two prefabs. The name also names the animator and the bullet
            // prefab, so the two never share a registered asset.
            MachineGunner("MachineGunner", "Machine Gunner", gatling: false);
            MachineGunner("GatlingGunner", "Gatling Gunner", gatling: true);
            EnemyClone();

            // The elite look is a bare sprite object plus a material asset. Elite enemies use the
            // same prefabs as the others.
            StandIn.Assets.Register("EliteEnemyVfx", StandIn.Prefabs.Create("EliteEnemyVfx", typeof(SpriteRenderer)));
            StandIn.Assets.Register("EliteEnemyOutline", Asset<Material>("EliteEnemyOutline"));
            // The hit effect lasts 0.3 s and the death effect 0.6 s.
            Effects = new[] { ("EnemyHit", Vfx("EnemyHit", 0.3f)), ("EnemyDeath", Vfx("EnemyDeath", 0.6f)) };
        }

        /// <summary>The VisualEffectsManager's effects the enemies spawn by key, on hit and on death.</summary>
        public static (string key, GameObject prefab)[] Effects { get; private set; }

        /// <summary>A pooled visual effect (no art): it turns itself off after its time, which frees it for the pool.</summary>
        static GameObject Vfx(string name, float duration)
        {
            // DelayedDisable turns the object off instead of destroying it. That is what lets the
            // pool take it back after the given delay.
            var go = StandIn.Prefabs.Create(name, typeof(SpriteRenderer), typeof(DelayedDisable));
            go.GetComponent<DelayedDisable>().delay = duration;
            return go;
        }

        // ---------------- the parts every enemy has ----------------

        /// <summary>The components of an enemy's root object (see Body).</summary>
        internal static readonly Type[] BodyTypes = { typeof(Rigidbody2D), typeof(CapsuleCollider2D), typeof(Animator), typeof(AudioSource) };

        /// <summary>What every enemy, boss and the rare skeleton stand on: on layer Enemy, a dynamic body without gravity, the
        /// capsule hurtbox of that size standing on the feet, the animator, a silent audio source, the sprite that dissolves in
        /// and out (returned) and the feet circle that meets the environment.</summary>
        internal static GameObject Body(GameObject go, Vector2 hurtboxSize, RuntimeAnimatorController controller)
        {
            // Only this root capsule is on layer Enemy. The child colliders keep their own layer,
            // so weapons that look for layer Enemy find the hurtbox alone.
            go.layer = EnemyLayer;
            var body = go.GetComponent<Rigidbody2D>();
            // Zero gravity keeps the body from falling in the top-down view. Frozen rotation keeps
            // physics contacts from spinning it.
            body.gravityScale = 0f;
            body.freezeRotation = true;
            // The go must already hold every BodyTypes component. These GetComponent calls return
            // null otherwise, and the following lines would fail.
            var hurtbox = go.GetComponent<CapsuleCollider2D>();
            hurtbox.size = hurtboxSize;
            // Raising the capsule by half its height puts its bottom on the pivot at the feet. A
            // 0.5 × 0.9 hurtbox gets an offset of 0.45 and spans 0 to 0.9 above the pivot.
            hurtbox.offset = new Vector2(0f, hurtboxSize.y / 2f);
            Animator(go, controller);
            // The enemy makes no sound when it spawns; the code plays clips on this source when it
            // needs them.
            go.GetComponent<AudioSource>().playOnAwake = false;

            // This Sprite child is the renderer the enemy code tints and dissolves. Enemy<T> looks
            // it up by the name "Sprite" through transform.Find, so the name must stay.
            var sprite = StandIn.Prefabs.Child(go, "Sprite", typeof(SpriteRenderer), typeof(SpritesDissolve));
            sprite.GetComponent<SpritesDissolve>()
                .Set("_dissolveMaterial", Asset<Material>("SpriteDissolve"))
                .Set("_litDefault", Asset<Material>("Sprite-Lit-Default"));
            // The feet radius is the width divided by 2.5. For a width of 0.5 that gives 0.2,
            // narrower than the capsule's 0.25 half-width, so only the feet meet walls.
            StandIn.Prefabs.Child(go, "Feet", typeof(CircleCollider2D)).GetComponent<CircleCollider2D>().radius = hurtboxSize.x / 2.5f;
            return sprite;
        }

        /// <summary>An enemy: a dynamic body without gravity whose capsule, alone on layer Enemy, is the hurtbox the player's
        /// weapons find; the feet circle it meets the environment with; the sprite, which dissolves in and out; the contact-damage
        /// trigger; the A* agent (Seeker, AIPath, AIDestinationSetter) and the point it heads for when it does not chase the player.
        /// A kill fills the special-attack gauge by a sixth of the enemy's HP.</summary>
        static T Enemy<T>(string name, string data, RuntimeAnimatorController controller, Enemy.MovementBehavior movement,
            bool pathfinding = true, bool aiPath = true, Type contactTrigger = null) where T : Enemy
        {
            // BodyTypes supplies the components that Body reads with GetComponent.
            var go = StandIn.Prefabs.Create(name, BodyTypes);
            // Every wave enemy gets the same 0.5 × 0.9 hurtbox; only the controller differs.
            var sprite = Body(go, new Vector2(0.5f, 0.9f), controller);

            // contactTrigger must be EnemyContactDamageTrigger or a subclass of it. Otherwise the
            // GetComponent call further down finds nothing to link the enemy to.
            var contact = StandIn.Prefabs.Child(go, "ContactDamage", typeof(CircleCollider2D), contactTrigger ?? typeof(EnemyContactDamageTrigger));
            var contactCollider = contact.GetComponent<CircleCollider2D>();
            contactCollider.isTrigger = true;
            // A 0.35 radius centred 0.45 up covers 0.1 to 0.8 of the 0.9-tall body. That keeps
            // contact damage inside the sprite's height.
            contactCollider.radius = 0.35f;
            contactCollider.offset = new Vector2(0f, 0.45f);

            // This is the empty child the enemy heads for when it is not chasing the player. It is
            // handed to TargetTransform below.
            var target = StandIn.Prefabs.Child(go, "Target");

            var enemy = go.AddComponent<T>();
            // With aiPath false the enemy gets a Seeker but no AIPath or AIDestinationSetter, so
            // enemy.AIPath stays unset.
            if (pathfinding) go.AddComponent<Seeker>();
            if (pathfinding && aiPath)
            {
                enemy.AIPath = go.AddComponent<AIPath>();
                enemy.AIPath.radius = 0.25f;
                // Because endReachedDistance (0.2) is below the agent radius (0.25), the agent
                // counts a point as reached only when its edge is already past it.
                enemy.AIPath.endReachedDistance = 0.2f;
                enemy.DestinationSetter = go.AddComponent<AIDestinationSetter>();
            }
            var enemyData = Asset<EnemyData>(data);
            // A kill adds a sixth of the data's HP to the special gauge. For example, an enemy
            // with 60 HP adds 10.
            enemy.Set("_data", enemyData)
                .Set("_specialGaugeGain", enemyData.HP / 6f)
                .Set("_renderer", sprite.GetComponent<SpriteRenderer>())
                .Set("_layersToCheck", (LayerMask)LayerMask.GetMask("Player", "Enemy", "Environment", "Gate"))
                .Set("_usePathfinding", pathfinding);
            enemy.movementBehavior = movement;
            // Every enemy spawns through a door by default. Scumbag replaces this with Teleport
            // after this call returns.
            enemy.spawnBehavior = global::Enemy.SpawnBehavior.Door;
            enemy.TargetTransform = target.transform;
            // The trigger needs the enemy to know whose contact damage it deals.
            contact.GetComponent<EnemyContactDamageTrigger>().Set("_enemy", enemy);

            StandIn.Assets.Register(name, go);
            return enemy;
        }

        /// <summary>A blank controller: Run (the default, looping) and the clip the "attack" trigger plays, with the animation
        /// events that make the attack, going back to Run when it ends.</summary>
        static RuntimeAnimatorController AttackController(string name, float attackLength, params (string function, float time)[] events) =>
            Controller(name + " Animator", State("Run", 0.8f, loop: true), AttackState(attackLength, events));

        /// <summary>The attack clip: entered by the "attack" trigger, back to Run when it ends.</summary>
        static AnimatorStateDefinition AttackState(float length, params (string function, float time)[] events) =>
            State("Attack", length, next: "Run", enteredBy: new[] { "attack" }, events: events);

        /// <summary>A blank controller with Run only, for the enemies that make no attack of their own.</summary>
        static RuntimeAnimatorController RunController(string name) => Controller(name + " Animator", State("Run", 0.8f, loop: true));

        /// <summary>A child object of an enemy prefab at a local position.</summary>
        static GameObject Child(Component parent, string name, Vector2 position, params Type[] components)
        {
            // The position is local, so it is measured from the enemy's pivot at its feet.
            var child = StandIn.Prefabs.Child(parent.gameObject, name, components);
            child.transform.localPosition = position;
            return child;
        }

        /// <summary>An enemy projectile: a small trigger on a kinematic body, gone after its time or its range.</summary>
        internal static T Bullet<T>(string name, float radius, float despawnTime, float maxDistance) where T : BulletEnemyWeapon
        {
            // A kinematic body moves only by the velocity its code sets; collisions never push it.
            var go = StandIn.Prefabs.Create(name, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer));
            go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var collider = go.GetComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = radius;
            var bullet = go.AddComponent<T>();
            // Range and time together bound a shot. For example, Green Cap's bullet covers its 16
            // units at 6 units/s in about 2.7 s, inside its 4 s despawn time. The shotgun pellet
            // covers 8 units at 6 units/s in about 1.3 s, inside 2 s.
            bullet.Set("_delayDespawnTime", despawnTime);
            bullet.MaxDistance = maxDistance;
            return bullet;
        }

        /// <summary>A gun held at the enemy's center: its bullets fly at the given speed.</summary>
        static T Gun<T>(Enemy owner, string name, BulletEnemyWeapon bullet, float projectileSpeed) where T : GunWeapon
        {
            // The gun sits at the enemy's pivot. Each enemy's _fireOffsetX and _fireOffsetY move
            // the muzzle away from it.
            var gun = Child(owner, name, Vector2.zero).AddComponent<T>();
            gun.Set("_owner", owner).Set("_bulletPrefab", bullet).Set("_projectileSpeed", projectileSpeed);
            return gun;
        }

        /// <summary>A GameObject's "m_IsActive" curve: on from one time to the other of the clip.</summary>
        internal static AnimationCurve Pulse(float on, float off) => new AnimationCurve(new Keyframe(0f, 0f, 0f, float.PositiveInfinity), new Keyframe(on, 1f, float.PositiveInfinity, float.PositiveInfinity), new Keyframe(off, 0f, float.PositiveInfinity, 0f));

        // ---------------- melee ----------------

        /// <summary>Baton Thug: runs at the player and swings its baton: the attack clip turns the baton's hitbox on for a moment.</summary>
        static void BatonThug() => Thug<BatonThugEnemy>("BatonThug", "Baton Thug");

        /// <summary>Armored Thug: a Baton Thug whose armor rises while other enemies stand close to it.</summary>
        static void ArmoredThug()
        {
            var thug = Thug<ArmoredThugEnemy>("ArmoredThug", "Armored Thug");
            // An Armored Thug is still built as a thug: the same baton hitbox and attack clip,
            // plus an armor modifier of 5.
            thug.Set("_armorModifier", 5f);
            var detection = Child(thug, "Detection", Vector2.zero, typeof(CircleCollider2D));
            var collider = detection.GetComponent<CircleCollider2D>();
            collider.isTrigger = true;
            // A 1.5 radius centred 0.45 up, the same centre as the contact trigger, sets how close
            // other enemies must be to raise the armor.
            collider.radius = 1.5f;
            collider.offset = new Vector2(0f, 0.45f);
            detection.AddComponent<ArmoredThugDetection>().Set("_self", thug).Set("_collider", collider);
        }

        /// <summary>A thug: runs at the player; its attack clip turns the baton's hitbox (an EnemyWeapon) on from 0.2 to 0.4 s,
        /// on the side the thug faces.</summary>
        static T Thug<T>(string name, string data) where T : BatonThugEnemy
        {
            // The 0.6 s clip holds the 0.2–0.4 s hitbox pulse with 0.2 s to spare at the end.
            var attack = AttackState(0.6f);
            // The curve path "WeaponHitbox" must match the child created below. If either name
            // changes, the pulse no longer reaches the hitbox.
            attack.clip.SetCurve("WeaponHitbox", typeof(GameObject), "m_IsActive", Pulse(0.2f, 0.4f));
            var controller = Controller(name + " Animator", State("Run", 0.8f, loop: true), attack);
            var thug = Enemy<T>(name, data, controller, global::Enemy.MovementBehavior.RunTowardsPlayer);
            // The hitbox starts on the left at x -0.35. _enemyWeaponOffsetX carries the same 0.35
            // so the code can place the hitbox on whichever side the thug faces.
            var hitbox = Child(thug, "WeaponHitbox", new Vector2(-0.35f, 0.45f), typeof(BoxCollider2D), typeof(EnemyWeapon));
            var collider = hitbox.GetComponent<BoxCollider2D>();
            collider.isTrigger = true;
            collider.size = new Vector2(0.6f, 0.5f);
            hitbox.GetComponent<EnemyWeapon>().Set("_enemy", thug).Set("_knockback", 2f).Set("damageType", DamageType.Contact);
            // The hitbox stays off in the prefab. It can only hit during the pulse the attack clip
            // drives.
            hitbox.SetActive(false);
            thug.Set("_enemyWeaponHitbox", hitbox.transform).Set("_enemyWeaponOffsetX", 0.35f);
            return thug;
        }

        /// <summary>Abe: a plain brawler that runs at the player and strikes when it reaches it.</summary>
        static void Abe()
        {
            Enemy<Abe>("Abe", "Abe", AttackController("Abe", 0.5f), global::Enemy.MovementBehavior.RunTowardsPlayer);
        }

        /// <summary>Scumbag: appears somewhere on screen and runs straight across it, turning at its edges, at walls and at what
        /// it runs into, and hurts the player it runs over. No pathfinding.</summary>
        static void Scumbag() =>
            Enemy<ScumbagEnemy>("Scumbag", "Scumbag", RunController("Scumbag"), global::Enemy.MovementBehavior.RunInStraightLine, pathfinding: false)
                .spawnBehavior = global::Enemy.SpawnBehavior.Teleport;

        /// <summary>Raven: flies its own way (RavenEnemy.Update), turning back toward the player once off screen and chasing
        /// it when close.</summary>
        static void Raven()
        {
            var raven = Enemy<RavenEnemy>("Raven", "Raven", RunController("Raven"), global::Enemy.MovementBehavior.FlyInStraightLine, pathfinding: false);
            // The Raven chases once the player is within 1.5 units, and keeps chasing for at least
            // 3 s.
            raven.Set("_chaseDistance", 1.5f).Set("_chaseMinimumTime", 3f);
        }

        /// <summary>The clone of Ella Lobo's fight: it runs at the player; killed, it only vanishes (it is not a wave enemy).</summary>
        static void EnemyClone() =>
            Enemy<EnemyClone>("EnemyClone", "Enemy Clone", RunController("EnemyClone"), global::Enemy.MovementBehavior.RunTowardsPlayer);

        // ---------------- shooters ----------------

        /// <summary>Green Cap: keeps coming and, from a distance, fires a bullet left or right at the player's side.</summary>
        static void GreenCap()
        {
            var enemy = Enemy<GreenCapEnemy>("GreenCap", "Green Cap", AttackController("GreenCap", 0.5f, ("FireGun", 0.25f)),
                global::Enemy.MovementBehavior.RunTowardsPlayer);
            var gun = Gun<GunWeapon>(enemy, "Gun", Bullet<BulletEnemyWeapon>("Green Cap Bullet", 0.12f, 4f, 16f), 6f);
            // The bullet leaves 0.3 units to the side and 0.1 up from the pivot. Green Cap attacks
            // from 2 units away and waits 0.5 s after firing before it moves again.
            enemy.Set("_gun", gun).Set("_fireOffsetX", 0.3f).Set("_fireOffsetY", 0.1f).Set("_attackRateMultiplier", 1f)
                .Set("_attackDistance", 2f).Set("_attackWaitDurationBeforeMove", 0.5f);
        }

        /// <summary>Lionhead Shotgunner: closes in and fires a spread of three pellets straight at the player.</summary>
        static void LionheadShotgunner()
        {
            var enemy = Enemy<LionheadShotgunnerEnemy>("LionheadShotgunner", "Lionhead Shotgunner",
                AttackController("LionheadShotgunner", 0.6f, ("FireShotgun", 0.3f)), global::Enemy.MovementBehavior.RunTowardsPlayer);
            var shotgun = Gun<ShotgunWeapon>(enemy, "Shotgun", Bullet<BulletEnemyWeapon>("Shotgun Pellet", 0.1f, 2f, 8f), 6f);
            // Each attack fires three pellets spread over 40°.
            shotgun.Set("_bulletNumber", 3).Set("_bulletSpread", 40f);
            enemy.Set("_shotgun", shotgun).Set("_attackRateMultiplier", 1f).Set("_attackDistance", 4f);
        }

        /// <summary>Corrupt Cop: closes in and fires its shotgun left or right at the player's side.</summary>
        static void CorruptCop()
        {
            var enemy = Enemy<CorruptCopEnemy>("CorruptCop", "Corrupt Cop",
                AttackController("CorruptCop", 0.7f, ("FireShotgunA", 0.3f), ("FireShotgunB", 0.5f)), global::Enemy.MovementBehavior.RunTowardsPlayer);
            var shotgun = Gun<ShotgunWeapon>(enemy, "Shotgun", Bullet<BulletEnemyWeapon>("Cop Pellet", 0.1f, 2f, 8f), 6f);
            shotgun.Set("_bulletNumber", 3).Set("_bulletSpread", 50f);
            enemy.Set("_shotgun", shotgun).Set("_attackRateMultiplier", 1f).Set("_attackDistance", 4f);
        }

        /// <summary>Corrupt Detective: like the cop, with a two-shot spread; its sprite origin flips with its facing.</summary>
        static void CorruptDetective()
        {
            var enemy = Enemy<CorruptDetective>("CorruptDetective", "Corrupt Detective",
                AttackController("CorruptDetective", 0.6f, ("FireGun", 0.3f)), global::Enemy.MovementBehavior.RunTowardsPlayer);
            var shotgun = Gun<ShotgunWeapon>(enemy, "Revolver", Bullet<BulletEnemyWeapon>("Detective Bullet", 0.1f, 3f, 12f), 7f);
            shotgun.Set("_bulletNumber", 2).Set("_bulletSpread", 10f);
            // transform.Find depends on Body naming the sprite child "Sprite"; it returns null
            // under any other name.
            enemy.Set("_shotgun", shotgun).Set("_spriteOriginTransform", enemy.transform.Find("Sprite"))
                .Set("_attackRateMultiplier", 1f).Set("_attackDistance", 5f);
        }

        /// <summary>Corrupt SWAT: fires its rifle at the player from close range ("firing" plays swatFire); its orchestrator
        /// sends one now and then to rifle-butt the player ("melee" plays swatRifleButt: a lunge that hits twice as hard).</summary>
        static void CorruptSwat()
        {
            var controller = Controller("CorruptSwat Animator",
                State("Run", 0.8f, loop: true),
                State("swatFire", 0.8f, next: "Run", enteredBy: new[] { "firing" }, events: new[] { ("Attack_FireGun", 0.3f), ("MarkAsNotFiringRifle", 0.75f) }),
                State("swatRifleButt", 1f, next: "Run", enteredBy: new[] { "melee" }, events: new[] { ("ChargeAtPlayer", 0.2f), ("EndCharge", 0.8f) }));
            var enemy = Enemy<CorruptSwatEnemy>("CorruptSwat", "Corrupt Swat", controller, global::Enemy.MovementBehavior.RunTowardsPlayer,
                contactTrigger: typeof(CorruptSwatContactDamageTrigger));
            var rifle = Gun<GunWeapon>(enemy, "Rifle", Bullet<BulletEnemyWeapon>("Swat Bullet", 0.1f, 3f, 14f), 7f);
            // The rifle's bullets start at this muzzle, 0.4 units forward and 0.5 up.
            var muzzle = Child(enemy, "Muzzle", new Vector2(0.4f, 0.5f));
            enemy.Set("_gunWeapon", rifle).Set("_bulletSpawnPointTransform", muzzle.transform)
                .Set("_attackDistance", 3f).Set("_moveSpeedWhileRifleButting", 8f).Set("_rifleButtDamageMultiplier", 2f);
        }

        /// <summary>Rocket Thug: keeps its distance (its Seeker follows the player, no AIPath) and fires a rocket at where the
        /// player stands; it explodes there.</summary>
        static void RocketThug()
        {
            var enemy = Enemy<RocketThugEnemy>("RocketThug", "Rocket Thug", AttackController("RocketThug", 0.6f, ("FireGun", 0.3f)),
                global::Enemy.MovementBehavior.RunTowardsPlayerButKeepDistance, aiPath: false);
            // The rocket is not built with Bullet: it has no body and no collider. It explodes by
            // distance, 0.1 units from its target point in x or 0.3 units from the player in x.
            var rocket = StandIn.Prefabs.Create("Rocket", typeof(SpriteRenderer), typeof(RocketProjectileEnemyWeapon));
            rocket.GetComponent<RocketProjectileEnemyWeapon>().Set("_explosionRadius", 0.8f)
                .Set("_minDistanceFromTargetPositionToExplodeX", 0.1f).Set("_minDistanceFromPlayerToExplodeX", 0.3f).Set("_knockback", 3f);
            var launcher = Child(enemy, "RocketLauncher", Vector2.zero).AddComponent<RocketLauncherWeapon>();
            launcher.Set("_owner", enemy).Set("_projectilePrefab", rocket.GetComponent<RocketProjectileEnemyWeapon>()).Set("_projectileSpeed", 5f);
            enemy.Set("_weapon", launcher).Set("_fireOffsetX", 0.3f).Set("_fireOffsetY", 0.2f).Set("_attackRateMultiplier", 1f)
                .Set("_attackWaitDurationBeforeMove", 0.6f).Set("_attackDistance", 3f);
        }

        /// <summary>Saboteur: comes at the player and now and then plants a bomb at its feet; the bomb's clip ends in Explode.</summary>
        static void Saboteur()
        {
            var enemy = Enemy<Saboteur>("Saboteur", "Saboteur", AttackController("Saboteur", 0.6f, ("PlantBomb", 0.4f)),
                global::Enemy.MovementBehavior.RunTowardsPlayer);
            var bomb = StandIn.Prefabs.Create("Planted Bomb", typeof(SpriteRenderer), typeof(Animator), typeof(PlantBombAttack));
            // The Explode event sits at 2 s, the fuse clip's last instant, so the bomb bursts when
            // the fuse runs out.
            Animator(bomb, Controller("Planted Bomb Animator", State("Fuse", 2f, events: ("Explode", 2f))));
            bomb.GetComponent<PlantBombAttack>().Set("_explosionRadius", 1f).Set("_knockback", 3f);
            // The bomb is placed at this point, 0.1 units above the Saboteur's feet.
            var bombPoint = Child(enemy, "BombPoint", new Vector2(0f, 0.1f));
            var weapon = Child(enemy, "BombBag", Vector2.zero).AddComponent<SaboteurPlantBombWeapon>();
            weapon.Set("_owner", enemy).Set("_projectilePrefab", bomb.GetComponent<PlantBombAttack>());
            weapon.bombTransform = bombPoint.transform;
            // A multiplier of 0.5 is given to the Saboteur's attack rate.
            enemy.Set("_weapon", weapon).Set("_attackRateMultiplier", 0.5f);
        }

        /// <summary>Super Saboteur: walks at the player (A* agent) and throws a bomb at where the player stood; it bursts there.</summary>
        static void SuperSaboteur()
        {
            var enemy = Enemy<SuperSaboteur>("SuperSaboteur", "Super Saboteur", AttackController("SuperSaboteur", 0.8f, ("ThrowBomb", 0.3f)),
                global::Enemy.MovementBehavior.StayAway);
            // The thrown bomb is a BulletEnemyWeapon. At speed 4, its 20-unit range takes exactly
            // its 5 s despawn time.
            var bomb = Bullet<ThrowBombAttack>("Thrown Bomb", 0.15f, 5f, 20f);
            bomb.Set("_explosionRadius", 1f).Set("_minDistanceFromPlayerToExplodeX", 0.2f).Set("_minDistanceFromTargetPositionToExplodeX", 0.1f);
            var weapon = Child(enemy, "BombBag", Vector2.zero).AddComponent<SuperSaboteurThrowBombWeapon>();
            weapon.Set("_owner", enemy).Set("_projectilePrefab", bomb).Set("_projectileSpeed", 4f);
            enemy.Set("_weapon", weapon).Set("_attackRateMultiplier", 0.5f).Set("_fireOffsetX", 0.3f).Set("_fireOffsetY", 0.3f);
            enemy.attackTime = 1f;
        }

        // ---------------- the state-machine gunners ----------------
        // Their states drive the A* agent; while a state stops it (attacking), the movement behaviour is StayAway: still under
        // the states' frozen constraints, backing off otherwise.

        /// <summary>A cannon: its balls roll away left or right (EnemyCannonBullet) and hurt the player they reach.</summary>
        static EnemyCannonProjectile Cannon(Enemy owner)
        {
            var ball = Bullet<EnemyCannonBullet>("Cannonball", 0.25f, 5f, 12f);
            // The Bullet builder's kinematic body is switched to dynamic, still without gravity,
            // so the ball moves as a physics body and collisions can push it.
            ball.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            ball.GetComponent<Rigidbody2D>().gravityScale = 0f;
            // The lower-case maxDistance is set to the same 12 units as MaxDistance set in Bullet.
            ball.maxDistance = 12f;
            var cannon = Child(owner, "Cannon", Vector2.zero).AddComponent<EnemyCannonProjectile>();
            // The cannon reads the "Enemy Cannon" WeaponData asset, so that asset must exist by
            // the time this runs.
            cannon.Set("_data", Asset<WeaponData>("Enemy Cannon")).Set("_owner", owner).Set("_projectilePrefab", ball);
            return cannon;
        }

        /// <summary>Cannonner: walks at the player (A* agent); close enough, it stops and fires its cannon, waits, then retreats
        /// from the player before coming again.</summary>
        static void Cannonner()
        {
            var enemy = Enemy<CannonnerEnemy>("Cannonner", "Cannonner", AttackController("Cannonner", 0.8f, ("FireGun", 0.4f)),
                global::Enemy.MovementBehavior.StayAway);
            enemy._weapon = Cannon(enemy);
            // Only the Cannonner sets stopDuration here. The Super Cannonner keeps the value its
            // class starts with.
            enemy.stopDuration = 1f;
            // The Cannonner attacks from 5 units with an attack-rate multiplier of 5. The Super
            // Cannonner below uses 6 units and 4.
            enemy.Set("_spriteOriginTransform", enemy.transform.Find("Sprite")).Set("_attackDistance", 5f).Set("_attackRateMultiplier", 5f)
                .Set("_fireOffsetX", 0.4f).Set("_fireOffsetY", 0.3f);
        }

        /// <summary>Super Cannonner: a Cannonner that retreats after each of three shots, then comes at the player again.</summary>
        static void SuperCannonner()
        {
            var enemy = Enemy<SuperCannonnerEnemy>("SuperCannonner", "Super Cannonner", AttackController("SuperCannonner", 0.8f, ("FireGun", 0.4f)),
                global::Enemy.MovementBehavior.StayAway);
            enemy._weapon = Cannon(enemy);
            enemy.Set("_spriteOriginTransform", enemy.transform.Find("Sprite")).Set("_attackDistance", 6f).Set("_attackRateMultiplier", 4f)
                .Set("_fireOffsetX", 0.4f).Set("_fireOffsetY", 0.3f);
        }

        /// <summary>Machine Gunner: walks at the player (A* agent), stops to fire bursts of bullets, then retreats. The Gatling
        /// Gunner holds its ground where it spawned, firing bursts at the player, until its orchestrator sends it at the player.</summary>
        static void MachineGunner(string name, string data, bool gatling)
        {
            // The name prefixes the animator and the bullet, so the Machine Gunner and the Gatling
            // Gunner each get their own.
            var enemy = Enemy<MachineGunnerEnemy>(name, data, AttackController(name, 0.8f, ("FireGun", 0.2f)), global::Enemy.MovementBehavior.StayAway);
            var gun = Gun<EnemyMachineGunWeapon>(enemy, "MachineGun", Bullet<BulletEnemyWeapon>(name + " Bullet", 0.1f, 4f, 16f), gatling ? 6f : 5f);
            // Each burst fires 5 bullets spread over 20° for the Gatling Gunner, or 3 over 12° for
            // the Machine Gunner.
            gun.Set("_projectileCount", gatling ? 5 : 3).Set("_projectileSpread", gatling ? 20f : 12f);
            enemy.Set("_weapon", gun).Set("_fireOffsetX", 0.4f).Set("_fireOffsetY", 0.3f)
                .Set("_attackDistance", gatling ? 12f : 5f).Set("_attackRateMultiplier", gatling ? 1f : 2f)
                .Set("_attackIntervalDuration", gatling ? 6f : 9f).Set("_fireIntervalDuration", gatling ? 0.25f : 0.5f)
                .Set("_projectileCount", gatling ? 6f : 4f).Set("_isAimTowardsPlayer", gatling)
                .Set("<AttackDuration>k__BackingField", gatling ? 1.5f : 0.8f)
                .Set("<StopDuration>k__BackingField", gatling ? 1.5f : 2f)
                .Set("<RetreatDuration>k__BackingField", 2f)
                .Set("<HasRetreatState>k__BackingField", !gatling)
                .Set("<DefaultIsCanMove>k__BackingField", !gatling)
                .Set("<FreezeRigidbodyOnIdle>k__BackingField", true)
                .Set("<DefaultTargetDestinationType>k__BackingField", MachineGunnerEnemy.DestinationType.Player);
        }
    }
}
