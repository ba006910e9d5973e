using CalveDex.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace CalveDex.Services.Game
{
    public static partial class Services
    {
        /// <summary>The prefab (in Resources) of the services that live for the whole game: the achievements manager and its popups.</summary>
        private const string PersistentServicesPrefab = "PersistentServices";

        /// <summary>
        /// The game's start-up, before the splash screen: every data container loads its assets (the unlock systems after
        /// them) and the character to start with is chosen. The audio manager of each scene applies the saved volumes when
        /// its scene is loaded.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSplashScreen)]
        private static void LoadGame()
        {
            CostumeDataContainer.Initialize();
            CharacterDataContainer.Initialize();
            WeaponDataContainer.Initialize();
            EvolveDataContainer.Initialize();
            TalentDataContainer.Initialize();
            StatUpgradeDataContainer.Initialize();
            CoffinDataContainer.Initialize();
            LevelDataContainer.Initialize();
            VictimDataContainer.Initialize();
            EnemyDataContainer.Initialize();
            EnemyBossDataContainer.Initialize();
            FamiliarDataContainer.Initialize();
            FamiliarStatUpgradeDataContainer.Initialize();
            PowerUpDataContainer.Initialize();
            RareBugStatUpgradeDataContainer.Initialize();
            TutorialDataContainer.Initialize();
            AchievementDataContainer.Initialize();
            NightmareModeData.Initialize();
            PartnerSystemData.Initialize();
            RareBug.Initialize();

            GameplayManager.OnBeforeSplashScreen();

            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (AudioManager.Services != null)
                {
                    AudioManager.Services.Initialize();
                }
            };
        }

        /// <summary>
        /// Before the first scene: the persistent services are built (the save's validation looks achievements up through
        /// them), then the save and the settings are read, so that the first scene's objects find them from their Awake on.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void LoadSave()
        {
            Object.DontDestroyOnLoad(Object.Instantiate(Resources.Load<GameObject>(PersistentServicesPrefab)));
            SaveSystem.LoadAll();
        }
    }
}
