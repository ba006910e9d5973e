/*
 * Scene-level helper reached through the static Services property, which looks it up lazily from
 * the game's service locator. It spawns the boss camera and boss room segments and rewires
 * LevelManager's current room and camera confiner. It picks the standard or endless win screen. It
 * creates the area-clear and wave-clear banners once and reuses them, with currentAreaClearManager
 * pointing at whichever banner was shown last.
 */
using System.Collections.Generic;
using Cinemachine;
using CalveDex.Managers;
using UnityEngine;

public class UtilityManager : MonoBehaviour
{
    private static UtilityManager _;

    public GameObject bossCam;

    public Transform bossTransform;
    public List<GameObject> bossSegments;

    public GameObject endScreenObject;

    public GameObject endlessEndScreenObject;
    public GameObject resultsScreenObject;

    public bool showUnlocksOnTitleScreen;
    public bool showCostumeUnlocksOnTitleScreen;

    public List<string> unlocksToShow = new();

    public List<string> unlocksTutorial = new();

    [Space(10)]
    public AreaClearManager currentAreaClearManager;

    public GameObject waveClearObj;
    public GameObject areaClearObj;

    [Space(10)]
    public List<EndScreenUnlockable> endScreenUnlockables;

    private AreaClearManager waveClearManager;
    private AreaClearManager areaClearManager;

    [Space(10)]
    public TutorialScreen tutorialScreenInstance;

    public static UtilityManager Services
    {
        get
        {
            // The lookup runs on first use, and again whenever Unity's null check reports the
            // cached instance gone.
            if (_ == null) _ = CalveDex.Services.Game.Services.Get<UtilityManager>();
            return _;
        }
    }

    public void SpawnBossCam()
    {
        // A blend time of 0 turns the move to the boss camera into an immediate cut.
        SetCinemachineBrainEase(0);

        var pos = bossTransform.position;
        // The boss's z is set to 0 before the camera is spawned at its position.
        pos.z = 0;
        bossTransform.position = pos;

        var cam = Instantiate(bossCam, bossTransform.position, Quaternion.identity);
        var script = cam.GetComponent<SpawnedBossCam>();
        script.SetVCamTarget(bossTransform);

    }

    public void SetCinemachineBrainEase(float eastAmt)
    {
        var script = Camera.main.GetComponent<CinemachineBrain>();
        // Does nothing when the main camera has no CinemachineBrain.
        if (script)
            script.m_DefaultBlend =
                new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, eastAmt);
    }

    public void SpawnWinScreen()
    {
        // EndlessMode picks which prefab spawns. OnWin runs right after activation so the counters
        // start on the next Update.
        if (!LevelManager.Services.EndlessMode)
        {
            var spawnedScreen = Instantiate(endScreenObject);
            spawnedScreen.SetActive(true);

            var script = spawnedScreen.GetComponent<WinScreenManager>();
            if (script) script.OnWin();
        }
        else
        {
            var spawnedScreen = Instantiate(endlessEndScreenObject);
            spawnedScreen.SetActive(true);

            var script = spawnedScreen.GetComponent<WinScreenManager_EndlessMode>();
            if (script) script.OnWin();
        }
    }

    public void SpawnBossSegment(int index, Vector3 position)
    {
        // index must lie within bossSegments.
        var go = Instantiate(bossSegments[index], position, Quaternion.identity);
        var script = go.GetComponent<RoomSegments>();

        // The confiner must read CameraBoundCollider after ChangeCurrentRoom, so that it takes the
        // new room's bounds.
        LevelManager.Services.ChangeCurrentRoom(script, true);
        
        LevelManager.Services.Confiner.m_BoundingShape2D = LevelManager.Services.CurrentRoom
            .CameraBoundCollider;
        
        // Sets RoomCount to TotalRoomCount on entering the boss segment.
        LevelManager.Services.RoomCount = LevelManager.Services.TotalRoomCount;

        LevelManager.Services.CurrentRoom.PlaceRoomGate("");
        LevelManager.Services.CurrentRoom.ShowGates();
    }

    public void SpawnAreaClear()
    {
        // Each banner is instantiated on first use and reused afterwards.
        if (areaClearManager == null)
            areaClearManager = Instantiate(areaClearObj).GetComponent<AreaClearManager>();

        if (currentAreaClearManager != areaClearManager)
            currentAreaClearManager = areaClearManager;

        if (currentAreaClearManager) InitializeAreaClearManager();
    }

    public void SpawnWaveClear()
    {
        if (waveClearManager == null)
            waveClearManager = Instantiate(waveClearObj).GetComponent<AreaClearManager>();

        if (currentAreaClearManager != waveClearManager)
            currentAreaClearManager = waveClearManager;

        if (currentAreaClearManager) InitializeAreaClearManager();
    }

    private void InitializeAreaClearManager()
    {
        // Character 0 plays a random voice from the whole ROOMCLEAR category. Other characters use
        // the specified-index call with 1. The chosen clip is passed to the banner.
        if (GameplayManager.CurrentCharacterData.CharacterID != 0)
        {
            VoiceOverManager.Services.PlayRandomVoiceFromSpecifiedIndex(VoiceOverManager.CATEGORY.ROOMCLEAR,
                1, out var voiceClip);
            currentAreaClearManager.Initialize(voiceClip);
        }
        else
        {
            VoiceOverManager.Services.PlayRandomVoiceFromCategory(VoiceOverManager.CATEGORY.ROOMCLEAR, out var voiceClip);
            currentAreaClearManager.Initialize(voiceClip);
        }
    }
}
