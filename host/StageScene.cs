// The stage scenes (one per LevelData, named as its scene reference names it): what a stage's .unity file holds: the camera
// that follows the player inside the current room's bounds, the A* object, the managers of a run with their settings (the
// enemy orchestrators beside the EnemyManager, the effects of the VisualEffectsManager), the room the run starts in, and the HUD. The player, its weapon and passive, the enemies and the pickups are prefabs (StagePrefabs).
using System.Collections.Generic;
using System.Linq;
using CalveDex.Manager;
using CalveDex.Managers;
using CalveDex.Weapons;
using CalveDex.Services;
using Cinemachine;
using Pathfinding;
using UnityEngine;
using UnityEngine.AddressableAssets;
using static Host.SceneKit;

namespace Host
{
    public static partial class StageScene
    {
        /// <summary>The stage scenes of the build, after the menu scene, by the scene names the stages' LevelData point at.</summary>
        public static readonly string[] Names = { "Level1", "Level2", "Level3", "Level4", "Level5", "Level6", "Level7", "Level8", "Endless", "Debug" };

        /// <summary>The stage camera's orthographic size, which its follow camera and the boss camera keep.</summary>
        internal const float CameraSize = 6f;

        /// <summary>The project's layers (its tag manager) that the game's code names.</summary>
        static readonly (int layer, string name)[] Layers = { (8, "Player"), (9, "Enemy"), (10, "Environment"), (11, "Gate"), (12, "EnvironmentTrigger") };

        public static void Register()
        {
            foreach (var (layer, name) in Layers) LayerMask.Names[layer] = name;
            // The layer collision matrix: an enemy's hurtbox (layer Enemy) passes walls and gates, which its feet meet.
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("Environment"));
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("Gate"));
            // Dracula's familiars' orchestrator (Ignore Raycast) only holds their HP together: the weapons (Default) pass it.
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("Ignore Raycast"));
            StagePrefabs.Register();
            for (int i = 0; i < Names.Length; i++)
            {
                string name = Names[i];
                StandIn.Player.RegisterScene(i + 1, name, () => Build(name));
            }
        }

        /// <summary>The LevelData whose scene reference names this scene.</summary>
        static LevelData LevelOf(string sceneName) =>
            LevelDataContainer.AllData.First(l => System.IO.Path.GetFileNameWithoutExtension(l.LevelScene.ScenePath) == sceneName);

        static void Build(string sceneName)
        {
            LevelData level = LevelOf(sceneName);
            Camera camera = Scenes.BuildCommon();
            camera.gameObject.AddComponent<CinemachineBrain>();
            camera.orthographic = true;
            camera.orthographicSize = CameraSize;
            var followCamera = Go("Follow Camera", null, typeof(CinemachineVirtualCamera), typeof(CinemachineConfiner));
            followCamera.GetComponent<CinemachineVirtualCamera>().m_Lens.OrthographicSize = camera.orthographicSize;

            RoomSegments room = StageRooms.StartRoom(level);

            // The level manager's root and the HUD come before the other managers: their OnDestroy, when the stage unloads,
            // still finds those managers.
            var levelManager = Go("LevelManager").AddComponent<LevelManager>();
            var hud = StageHud.Build();
            var managers = Go("Managers");
            MenuScene.BuildAudio(managers.transform);
            var gameplay = managers.AddComponent<GameplayManager>();
            gameplay.Set("_coffinTimeScaleAnimationCurve", AnimationCurve.Linear(0f, 0.2f, 1f, 1f));
            gameplay._baseStatsData = GameplayManager.CurrentCharacterData;
            gameplay._healthBarAnimator = StageHud.HealthBarAnimator;
            gameplay.damageNumberPool.Set("_popupPrefab", StagePrefabs.DamageNumber()).Set("_initialPoolSize", 20);

            levelManager.CurrentRoom = room;
            levelManager.Confiner = followCamera.GetComponent<CinemachineConfiner>();
            levelManager.timerEffectManager = Go("Dream Effect", camera.transform, typeof(FullscreenEffectLerp)).GetComponent<FullscreenEffectLerp>()
                .Set("_fullscreenMaterial", Asset<Material>("Dream Effect"));
            levelManager.Set("_levelDataAsset", new AssetReferenceT<LevelData>(level.name))
                .Set("_playerStartPosition", room.transform.Find("PlayerStart"))
                .Set("_endlessMode", level.IsEndless)
                .Set("_draculaStartPosition", Go("Dracula Start").transform)
                .Set("_draculaTeaserPrefab", StagePrefabs.DraculaTeaserPrefab)
                .Set("_batSwarmPrefabAsset", new AssetReferenceGameObject("Bat Swarm"));

            StageRooms.Configure(levelManager, level);
            Go("A*", null, typeof(AstarPath));
            var enemyManager = Go("EnemyManager", managers.transform, typeof(EnemyManager), typeof(CorruptSwatEnemyOrchestrator), typeof(GatlingGunnerOrchestrator));
            enemyManager.GetComponent<EnemyManager>().Set("_enemyModifierDataContainer", Asset<EnemyModifierDataContainer>("Enemy Modifiers"));
            enemyManager.GetComponent<CorruptSwatEnemyOrchestrator>().Set("_rifleButtInterval", 12f);
            enemyManager.GetComponent<GatlingGunnerOrchestrator>()
                .Set("_moveTowardsPlayerOnRoomProgressThreshold", 0.75f)
                .Set("_moveTowardsPlayerOnNoMoreEnemiesSpawning", true)
                .Set("_gatlingGunnerDataAssets", new List<AssetReferenceT<EnemyData>> { new AssetReferenceT<EnemyData>("Gatling Gunner") });
            var collectibles = Go("CollectiblesManager", managers.transform, typeof(CollectiblesManager)).GetComponent<CollectiblesManager>();
            StageWeapons.ConfigureCollectibles(collectibles);
            StageSpecials.ConfigureCollectibles(collectibles);
            StageBosses.ConfigureCollectibles(collectibles);
            collectibles
                .Set("_bugsList", StagePrefabs.ExpBugs.ToList())
                .Set("_moneyBagsList", StagePrefabs.MoneyBags.ToList())
                .Set("_moneyBagWeight", 20f)
                .Set("_powerUpChance", 0.1f)
                .Set("_topSecretFileData", Asset<TopSecretFileData>("Top Secret File"));
            Go("WeaponManager", managers.transform, typeof(WeaponManager));
            Go("EvolutionManager", managers.transform, typeof(EvolutionManager));
            StageSpecials.ConfigureTalents(Go("TalentsManager", managers.transform, typeof(TalentsManager)).GetComponent<TalentsManager>());
            Go("SpecialAttackManager", managers.transform, typeof(SpecialAttackManager));
            Go("CraftSpecialAttack", managers.transform, typeof(CraftSpecialAttack));
            var statuses = Label<StatusData>("statuses");
            Go("StatusManager", managers.transform, typeof(StatusManager)).GetComponent<StatusManager>()
                .Set("_statuses", System.Enum.GetNames(typeof(StatusType)).Select(type => statuses.FirstOrDefault(s => s.name == type)).ToArray());
            StageSpecials.ConfigurePowerUps(Go("PowerUpsManager", managers.transform, typeof(PowerUpsManager)).GetComponent<PowerUpsManager>());
            StageFamiliars.Configure(Go("FamiliarManager", managers.transform, typeof(FamiliarManager)).GetComponent<FamiliarManager>());
            Go("GatewayManager", managers.transform, typeof(GatewayManager));
            var effects = new SerializableDictionary<string, GameObject>()
                .Set("_keys", StageEnemies.Effects.Select(e => e.key).ToList())
                .Set("_values", StageEnemies.Effects.Select(e => e.prefab).ToList());
            Go("VisualEffectsManager", managers.transform, typeof(VisualEffectsManager)).GetComponent<VisualEffectsManager>().Set("_vfxPrefabs", effects);
            Go("CursorManager", managers.transform, typeof(CursorManager));
            Go("NightmareModeTracker", managers.transform, typeof(NightmareModeInGameTracker));
            BuildTutorials(hud, managers.transform);
            BuildOptionsAndDebug(hud, managers.transform);
        }

        /// <summary>The run's tutorial popups (StageScene.Tutorials.cs).</summary>
        static partial void BuildTutorials(GameplayUIManager hud, Transform managers);

        /// <summary>The run's options screen and the debug panel (StageScene.Options.cs).</summary>
        static partial void BuildOptionsAndDebug(GameplayUIManager hud, Transform managers);
    }
}
