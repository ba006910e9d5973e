// What a run holds for the shop, rare bugs, achievements and the compendium, as the project's prefabs hold them: the rare
// skeleton the stages' LevelData name (an enemy that, killed, drops rare bugs), and the unlock items a run can drop (a talent's,
// a stage's, the Top Secret File), registered under the names the data assets use.
using CalveDex.Managers;
using CalveDex.Weapons;
using Pathfinding;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static class StageProgress
    {
        public static void Register()
        {
            StandIn.Assets.Register("RareSkeleton", RareSkeleton());
            StandIn.Assets.Register("Talent Unlock Item", UnlockItem("Talent Unlock Item", typeof(TalentUnlockItem)));
            StandIn.Assets.Register("Level Unlock Item", UnlockItem("Level Unlock Item", typeof(LevelUnlockItem)));
            StandIn.Assets.Register("Top Secret File", UnlockItem("Top Secret File", typeof(TopSecretFileUnlockItem)));
        }

        /// <summary>An unlock item: a sprite and the trigger the player walks into to take it.</summary>
        static GameObject UnlockItem(string name, System.Type component)
        {
            var go = StandIn.Prefabs.Create(name, typeof(SpriteRenderer), typeof(CircleCollider2D), component);
            var collider = go.GetComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = 0.4f;
            return go;
        }

        /// <summary>The rare skeleton: an enemy outside the waves (LevelManager spawns it in a room and keeps it apart) that runs at
        /// the player with its A* agent and strikes it up close; its death (OnDead) drops the rare bugs.</summary>
        static GameObject RareSkeleton()
        {
            var go = StandIn.Prefabs.Create("RareSkeleton", StageEnemies.BodyTypes);
            var sprite = StageEnemies.Body(go, new Vector2(0.5f, 0.9f), Controller("RareSkeleton Animator",
                State("Run", 0.8f, loop: true),
                State("Attack", 0.5f, next: "Run", enteredBy: new[] { "attack" }),
                State("Hurt", 0.3f, next: "Run", enteredBy: new[] { "takeDamage" })));
            var contact = StandIn.Prefabs.Child(go, "ContactDamage", typeof(CircleCollider2D), typeof(EnemyContactDamageTrigger));
            var contactCollider = contact.GetComponent<CircleCollider2D>();
            contactCollider.isTrigger = true;
            contactCollider.radius = 0.35f;
            contactCollider.offset = new Vector2(0f, 0.45f);
            var target = StandIn.Prefabs.Child(go, "Target");

            go.AddComponent<Seeker>();
            var skeleton = go.AddComponent<RareBugSkeleton>();
            skeleton.AIPath = go.AddComponent<AIPath>();
            skeleton.AIPath.radius = 0.25f;
            skeleton.AIPath.endReachedDistance = 0.2f;
            skeleton.DestinationSetter = go.AddComponent<AIDestinationSetter>();
            skeleton.Set("_data", Asset<EnemyData>("Rare Skeleton"))
                .Set("_renderer", sprite.GetComponent<SpriteRenderer>())
                .Set("_layersToCheck", (LayerMask)LayerMask.GetMask("Player", "Enemy", "Environment"))
                .Set("_usePathfinding", true)
                .Set("_attacksInterval", 1.5f);
            skeleton.movementBehavior = Enemy.MovementBehavior.RunTowardsPlayer;
            skeleton.spawnBehavior = Enemy.SpawnBehavior.Door;
            skeleton.TargetTransform = target.transform;
            skeleton.OnDead = new UnityEngine.Events.UnityEvent();
            skeleton.OnDead.AddPersistentCall(skeleton, nameof(RareBugSkeleton.SpawnRareBugs));
            contact.GetComponent<EnemyContactDamageTrigger>().Set("_enemy", skeleton);
            return go;
        }
    }
}
