// The prefabs of a run, as the project's .prefab files would hold them, built from the game's own components and registered
// under the names the data assets use: the player (every character: its costume's animator controller is set at run start),
// the characters' passives, the weapons, the EXP bugs and money bags (the rooms and victims are StageRooms').
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Pawns;
using CalveDex.Weapons;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static class StagePrefabs
    {
        public static ExpBugs[] ExpBugs { get; private set; }
        public static MoneyBags[] MoneyBags { get; private set; }
        public static DraculaTeaser DraculaTeaserPrefab { get; private set; }

        /// <summary>The CharacterPassive components, one prefab each, under their class names.</summary>
        static readonly Type[] Passives =
        {
            typeof(RenfieldPassive), typeof(RebeccaPassive), typeof(MarkPassive), typeof(BatheadPassive), typeof(CheerleaderPassive),
            typeof(DraculaPassive), typeof(SunkissedDraculaPassive), typeof(GoreGolemPassive), typeof(MaestroPassive),
            typeof(MakeoverRenfieldPassive), typeof(MinaHarkerPassive), typeof(RedDeathPassive), typeof(RemyBroussardPassive),
            typeof(RichardTheWereloboPassive), typeof(SisterCharlottePassive), typeof(TeddyLoboPassive)
        };

        public static void Register()
        {
            StandIn.Assets.Register("Player", Player());
            foreach (var passive in Passives) StandIn.Assets.Register(passive.Name, StandIn.Prefabs.Create(passive.Name, passive));
            ExpBugs = new[] { ExpBug("Small EXP Bug"), ExpBug("Big EXP Bug") };
            MoneyBags = new[] { MoneyBag() };
            StageRooms.Register();
            StageEnemies.Register();
            StageSpecials.Register();
            StageWeapons.Register();
            StageBosses.Register();
            StageFamiliars.Register();
            StageProgress.Register();
            StandIn.Assets.Register("AttachedExpCounter", ExpCounter());
            StandIn.Assets.Register("LevelUpVfx", Vfx("LevelUpVfx", 1f));
            StandIn.Assets.Register("Bat Swarm", BatSwarm());
            DraculaTeaserPrefab = DraculaTeaser();
        }

        /// <summary>The player: the controller and its body, the animated sprite, and the points the weapons, power-ups,
        /// special attack and familiars hang from.</summary>
        static GameObject Player()
        {
            var go = StandIn.Prefabs.Create("Player", typeof(Rigidbody2D), typeof(CapsuleCollider2D));
            go.tag = "Player";
            go.layer = LayerMask.NameToLayer("Player");
            var body = go.GetComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            body.freezeRotation = true;
            // The body's collider is on a child: what meets the player (gates, room connectors, enemies' contact) meets its
            // hurtbox once, on the object that holds CharacterController. It reaches past the hurtbox, so that a player held at
            // a closed gate does not touch the connector there before the room is cleared.
            var movement = StandIn.Prefabs.Child(go, "Body", typeof(CircleCollider2D));
            movement.layer = go.layer;
            movement.GetComponent<CircleCollider2D>().radius = 0.55f;
            var hurtbox = go.GetComponent<CapsuleCollider2D>();
            hurtbox.size = new Vector2(0.6f, 1f);
            hurtbox.isTrigger = true;

            var sprite = StandIn.Prefabs.Child(go, "Sprite", typeof(SpriteRenderer), typeof(Animator));
            var center = StandIn.Prefabs.Child(go, "Center");
            center.transform.localPosition = new Vector3(0f, 0.5f, 0f);
            var weapons = StandIn.Prefabs.Child(center, "Weapons");
            var powerUps = StandIn.Prefabs.Child(center, "PowerUps");
            var specialAttack = StandIn.Prefabs.Child(center, "SpecialAttack");
            var familiars = StandIn.Prefabs.Child(go, "FamiliarWaypoints", typeof(FamiliarWaypointProvider));

            go.AddComponent<CharacterController>()
                .Set("_charSpriteRenderer", sprite.GetComponent<SpriteRenderer>())
                .Set("<FamiliarWaypointProvider>k__BackingField", familiars.GetComponent<FamiliarWaypointProvider>())
                .Set("_weaponTransform", weapons.transform)
                .Set("_powerupTransform", powerUps.transform)
                .Set("<SpecialAttackTransform>k__BackingField", specialAttack.transform)
                .Set("<CenterTransform>k__BackingField", center.transform)
                .Set("_collider2D", movement.GetComponent<CircleCollider2D>());
            go.AddComponent<CharacterAnimationController>()
                .Set("<Animator>k__BackingField", sprite.GetComponent<Animator>())
                .Set("<SpriteRenderer>k__BackingField", sprite.GetComponent<SpriteRenderer>());
            return go;
        }

        static ExpBugs ExpBug(string name)
        {
            var go = StandIn.Prefabs.Create(name, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(ExpBugs));
            var collider = go.GetComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = 0.3f;
            return go.GetComponent<ExpBugs>();
        }

        /// <summary>A pickup the player takes by touching it.</summary>
        static GameObject Pickup(string name, Type component)
        {
            var go = StandIn.Prefabs.Create(name, typeof(SpriteRenderer), typeof(CircleCollider2D), component);
            var collider = go.GetComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = 0.4f;
            return go;
        }

        /// <summary>A visual effect (no art): it goes after its time.</summary>
        static GameObject Vfx(string name, float duration)
        {
            var go = StandIn.Prefabs.Create(name, typeof(DelayedDestroy));
            go.GetComponent<DelayedDestroy>().Set("_delayedDestroyType", DelayedDestroyType.OnStart).Set("_delay", duration);
            return go;
        }

        /// <summary>The Endless stage's opening: Dracula appears, the camera zooms on his transformation and laugh with the HUD
        /// hidden, then the HUD comes back and the first wave starts (the player's input comes back with it).</summary>
        static DraculaTeaser DraculaTeaser()
        {
            var go = StandIn.Prefabs.Create("Dracula Teaser", typeof(SpriteRenderer), typeof(Animator));
            Animator(go, Controller("Dracula Teaser", State("Teaser", 4f, events: new[]
            {
                ("HideHUD", 0f), ("AnimateCameraZoomTransform", 0.5f), ("AnimateCameraZoomLaugh", 2f), ("ShowHUD", 3.5f), ("StartWave", 3.6f)
            }), State("Gone")));
            return go.AddComponent<DraculaTeaser>()
                .Set("_cameraZoomCurveTransform", AnimationCurve.Linear(0f, 1f, 1f, 0f))
                .Set("_zoomUpperValueTransform", 6f).Set("_zoomLowerValueTransform", 4f)
                .Set("_cameraZoomCurveLaugh", AnimationCurve.Linear(0f, 0f, 1f, 1f))
                .Set("_zoomUpperValueLaugh", 6f).Set("_zoomLowerValueLaugh", 4f);
        }

        /// <summary>Leaving Endless: bats swarm the player, who turns invisible, the view zooming in from 6 to 4, and the win
        /// screen follows.</summary>
        static GameObject BatSwarm()
        {
            var go = StandIn.Prefabs.Create("Bat Swarm", typeof(SpriteRenderer), typeof(Animator));
            Animator(go, Controller("Bat Swarm", State("Swarm", 3f, events: new[]
            {
                ("AnimateCameraZoomTransform", 0f), ("TurnCharacterInvisible", 1.5f), ("DisplayWinScreen", 3f)
            })));
            go.AddComponent<BatSwarmOnEndlessModeExit>()
                .Set("_cameraZoomCurveTransform", AnimationCurve.Linear(0f, 1f, 1f, 0f))
                .Set("_zoomUpperValueTransform", 6f).Set("_zoomLowerValueTransform", 4f);
            return go;
        }

        /// <summary>The "+N xp" counter over the player's head.</summary>
        static GameObject ExpCounter()
        {
            var go = StandIn.Prefabs.Create("AttachedExpCounter", typeof(TMPro.TextMeshPro), typeof(Animator));
            // Shown while the gained EXP counts up; then hidden, the hide clip's end clearing the count.
            Animator(go, Controller("AttachedExpCounter", State("Hidden"), State("Shown", 0.5f, loop: true, enteredBy: new[] { "GainedExpState" }),
                State("Hide", 1.5f, false, "Hidden", new[] { "Shown:!GainedExpState" }, ("OnHideAnimFinished", 1.5f))));
            var counter = go.AddComponent<AttachedExpCounter>();
            counter.text = go.GetComponent<TMPro.TextMeshPro>();
            counter.animator = go.GetComponent<Animator>();
            counter.attachmentOffset = new Vector3(0f, 1.5f, 0f);
            return go;
        }

        /// <summary>The number that pops up over a hit enemy.</summary>
        public static CombatNumberPopup DamageNumber()
        {
            var go = StandIn.Prefabs.Create("Damage Number", typeof(TMPro.TextMeshPro), typeof(Animator));
            var popup = go.AddComponent<CombatNumberPopup>();
            popup.text = go.GetComponent<TMPro.TextMeshPro>();
            popup.animator = go.GetComponent<Animator>();
            return popup;
        }

        static MoneyBags MoneyBag()
        {
            var go = StandIn.Prefabs.Create("Money Bag", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(MoneyBags));
            var collider = go.GetComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = 0.3f;
            return go.GetComponent<MoneyBags>();
        }
    }
}
