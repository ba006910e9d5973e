/*
 * Drives the in-game tutorial prompts. It listens to gameplay and level events from OnEnable, asks
 * the matching ShouldShow method whether a prompt is due, and then shows it in one of three ways:
 * as a queued text popup through the TutorialPopupDisplayManager, as an Animator panel, or as a
 * spawned movement-controls prefab. Each prompt marks a flag on the player persistence stats when
 * shown, and the inspector "always show" switches make a prompt ignore that saved flag. The second
 * victim phase pauses the game and stays open until the UI Submit action or a room change closes
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialCanvas : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance; nothing here clears it when the
    /// component is destroyed.
    /// </summary>
    public static TutorialCanvas Instance;

    // Dependency
    private CharacterControls Controls => InputManager.Instance.PInput;

    //Inspector
    [Header("Settings")]
    [SerializeField] bool _alwaysShowMovementControlsTutorial = true;
    /// <summary>
    /// When a switch like this is true, the prompt shows even if the saved flag says it was done;
    /// where a per-run flag exists, it still limits the prompt to once for this instance.
    /// </summary>
    [SerializeField] bool _alwaysShowFirstRunObjectiveTutorial = true;
    [SerializeField] bool _alwaysShowSpecialAttackFillToShowGainValueTutorial = true;
    /// <summary>
    /// Fraction of SpecialAttackCeil the bar must reach to show the gain tutorial; with a ceiling
    /// of 100 and 0.25, a value of 25 or more qualifies.
    /// </summary>
    [SerializeField] [Range(0,1)] float _specialAttackFillToShowGainValueTutorial = 0.25f;
    [SerializeField] bool _alwaysShowSpecialAttackFillToShowReduceValueTutorial = true;
    /// <summary>
    /// Fraction of SpecialAttackCeil at or below which a falling bar shows the drain tutorial; with
    /// a ceiling of 100 and 0.75, a drop from 80 to 75 qualifies but 80 to 76 gives 0.76 and does
    /// not.
    /// </summary>
    [SerializeField] [Range(0,1)] float _specialAttackFillToShowReduceValueTutorial = 0.75f;
    /// <summary>
    /// The approach prompt has no per-run flag, so while this is true it can show again on each
    /// cleared room in the victim area where the objective popup is not due.
    /// </summary>
    [SerializeField] bool _alwaysShowApproachVictimPrompt = true;

    [Header("Local Dependencies")]
    [SerializeField] private TutorialPopupDisplayManager _tutorialPopupDisplayManager;
    [SerializeField] private TutorialMovementControlsDisplay _tutorialMovementControlsDisplayPrefab;

    public LayoutGroup[] layoutGroupsToRefresh;

    public Animator specialAttackTutorial;
    public Animator victimTutorial;

    /// <summary>
    /// True from ShowVictimTutorialPhaseTwo until the panel is hidden; OnRoomChanged reads it to
    /// close phase two when the player leaves the room.
    /// </summary>
    private bool _showingVictimTutorialPhaseTwo;
    
    private bool _hasShownFirstRunObjectiveTutorialThisRun;
    private bool _hasShownGainingSpecialAttackTutorialThisRun;
    private bool _hasShownReducingSpecialAttackTutorialThisRun;

    /// <summary>
    /// Both Animator panels start inactive and are only activated by their Show methods.
    /// </summary>
    void Awake()
    {
        Instance = this;
        specialAttackTutorial.gameObject.SetActive(false);
        victimTutorial.gameObject.SetActive(false);
    }

    /// <summary>
    /// These subscriptions mirror the removals in OnDisable, so a disabled canvas reacts to none of
    /// these events.
    /// </summary>
    void OnEnable()
    {
        GameplayManager.Services.OnRoomCleared.AddListener(OnRoomCleared);
        GameplayManager.Services.OnCoffinUsed.AddListener(TryShowCoffinTutorial);
        GameplayManager.Services.SpecialAttack.ValueChanged += OnSpecialAttackValueChanged;
        LevelManager.Services.OnRareSkeletonAppear.AddListener(TryShowRareBugSkeletonTutorial);
        LevelManager.Services.onPlayerChangedRoom.AddListener(OnRoomChanged);
        LevelManager.Services.OnLevelStart.AddListener(OnLevelStart);
    }

    void OnDisable()
    {
        GameplayManager.Services.OnRoomCleared.RemoveListener(OnRoomCleared);
        GameplayManager.Services.SpecialAttack.ValueChanged -= OnSpecialAttackValueChanged;
        GameplayManager.Services.OnCoffinUsed.RemoveListener(TryShowCoffinTutorial);
        LevelManager.Services.onPlayerChangedRoom.RemoveListener(OnRoomChanged);
        LevelManager.Services.OnLevelStart.RemoveListener(OnLevelStart);
        LevelManager.Services.OnRareSkeletonAppear.RemoveListener(TryShowRareBugSkeletonTutorial);
    }

    /// <summary>
    /// The objective popup wins when both are due, so at most one of the two prompts shows per
    /// cleared room.
    /// </summary>
    void OnRoomCleared()
    {
        //Show objective explanation
        if (ShouldShowFirstRunObjectiveTutorial())
        {
            ShowFirstRunObjectiveTutorial();
        }
        //Show approach victim prompt
        else if (ShouldShowVictimTutorialPhaseOne())
        {
            ShowVictimTutorialPhaseOne();
        }
    }

    private bool ShouldShowFirstRunObjectiveTutorial()
    {
        //safeguard to prevent tutorial prompting if the game somehow loads in again
        if (_hasShownFirstRunObjectiveTutorialThisRun) { return false; }

        // Only the VictimArea extraction phase qualifies, and endless mode is excluded on the next
        // check.
        if (LevelManager.Services.ExtractionPhaseSelection != LevelManager.ExtractionPhase.VictimArea) { return false; }

        if(LevelManager.Services.EndlessMode) { return false; }

        return _alwaysShowFirstRunObjectiveTutorial || !GameplayManager.GetPlayerPersistenceStats().hasDoneFirstRunObjectiveTutorial;
    }

    public void ShowFirstRunObjectiveTutorial()
    {
        string title = "Objective".Localize();
        string description = "There is a victim here somewhere! Search the area until you find them. But what will you do with them when you do?".Localize();

        ShowPopupTutorial(title,description);

        // Both the per-run flag and the saved flag are set after queuing, so the next check
        // returns false unless the always switch overrides the saved one.
        _hasShownFirstRunObjectiveTutorialThisRun = true;
        GameplayManager.GetPlayerPersistenceStats().hasDoneFirstRunObjectiveTutorial = true;
    }

    /// <summary>
    /// Runs on every bar change and checks the gain tutorial first, so the drain tutorial is only
    /// considered when the gain one is not due, for example after it has already shown or while the
    /// bar is under the gain threshold.
    /// </summary>
    private void OnSpecialAttackValueChanged(float prevValue, float nextValue)
    {
        //Show the player how to gain the special attack value in an indirect way
        if (ShouldShowGainingSpecialAttackTutorial(nextValue))
        {
            ShowGainingSpecialAttackTutorial();
        }
        else if(ShouldShowReduceSpecialAttackTutorial(prevValue, nextValue))
        {
            ShowReduceSpecialAttackTutorial();
        }
    }

    /// <summary>
    /// Looks only at the new value, not the direction, so a bar that is falling but still at or
    /// above the threshold also qualifies.
    /// </summary>
    private bool ShouldShowGainingSpecialAttackTutorial(float specialAttackValue)
    {
        //safeguard to prevent tutorial prompting if the game somehow loads in again
        if (_hasShownGainingSpecialAttackTutorialThisRun) { return false; }

        //Exit out if special attack bar is not full enough to prompt tutorial
        if (specialAttackValue / GameplayManager.Services.SpecialAttackCeil < _specialAttackFillToShowGainValueTutorial) { return false; }

        return _alwaysShowSpecialAttackFillToShowGainValueTutorial || !GameplayManager.GetPlayerPersistenceStats().hasDoneGainingSpecialAttackTutorial;
    }

    public void ShowGainingSpecialAttackTutorial()
    {
        string specialAttackButton = SpriteAssetManager.GetDisplaySprite(WhatButton.CHARACTER_SPECIAL_ATTACK);
        string title = "Tutorial".Localize();
        // The sentence is localized first and the literal <button> token is replaced afterwards
        // with the sprite markup of the current special-attack binding, so translations must keep
        // that token unchanged.
        string description = "Quickly eliminating enemies fills up the special attack bar! When it is full, press <button> to activate it.".Localize().Replace("<button>", specialAttackButton);

        ShowPopupTutorial(title,description);

        _hasShownGainingSpecialAttackTutorialThisRun = true;

        GameplayManager.GetPlayerPersistenceStats().hasDoneGainingSpecialAttackTutorial = true;
    }
    
    /// <summary>
    /// A strict drop is required: an unchanged or rising value never shows the drain tutorial,
    /// whatever the fill.
    /// </summary>
    private bool ShouldShowReduceSpecialAttackTutorial(float prevSpecialAttackValue, float nextSpecialAttackValue)
    {
        //safeguard to prevent tutorial prompting if the game somehow loads in again
        if (_hasShownReducingSpecialAttackTutorialThisRun) { return false; }

        //Exit out special attack gauge is not being drained
        if (nextSpecialAttackValue >= prevSpecialAttackValue) { return false; }

        //Exit out if special attack bar is not low enough to prompt tutorial
        if ((nextSpecialAttackValue / GameplayManager.Services.SpecialAttackCeil) > _specialAttackFillToShowReduceValueTutorial) { return false; }

        return _alwaysShowSpecialAttackFillToShowReduceValueTutorial || !GameplayManager.GetPlayerPersistenceStats().hasDoneReducingSpecialAttackTutorial;
    }

    public void ShowReduceSpecialAttackTutorial()
    {
        string title = "Tutorial".Localize();
        string description = "If you wait too long before defeating more enemies, the bar will drain.".Localize();

        ShowPopupTutorial(title,description);

        _hasShownReducingSpecialAttackTutorialThisRun = true;

        GameplayManager.GetPlayerPersistenceStats().hasDoneReducingSpecialAttackTutorial = true;
    }

    /// <summary>
    /// The popup is not created here: AddPopupDisplay enqueues the info and registers the manager
    /// with PopupDisplayOrchestrator, and the popups are built only when StartPopupDisplay or
    /// RefreshPopupDisplay runs.
    /// </summary>
    private void ShowPopupTutorial(string title, string description)
    {
        ObjectiveTutorialPopupInfo info = new ObjectiveTutorialPopupInfo(title,description);

        _tutorialPopupDisplayManager.AddPopupDisplay(info);
    }

    ////////////////////////////////////////////////

    //Special tutorial
    public void TryShowSpecialAttackTutorial()
    {
        // No always switch and no per-run flag apply here; only the saved flag decides.
        if (!GameplayManager.GetPlayerPersistenceStats().hasDoneSpecialTutorial)
        {
            ShowSpecialAttackTutorial();
        }
    }
    // Opening Special tutorial
    public void ShowSpecialAttackTutorial()
    {
        // The object is activated before Play so the Animator can enter the Show state.
        specialAttackTutorial.gameObject.SetActive(true);
        specialAttackTutorial.Play("Show");

        GameplayManager.GetPlayerPersistenceStats().hasDoneSpecialTutorial = true;
        // All of CorrectLayout's work happens inside this call, because its only yield comes after
        // the rebuild and the toggle.
        StartCoroutine(CorrectLayout());
    }

    /////////////////////////////////
    /// VICTIM / SCORE TUTORIAL   ///
    /////////////////////////////////

    #region Victim / Score Tutorial

    private bool ShouldShowVictimTutorialPhaseOne()
    {
        // Shares the VictimArea condition with the objective popup but does not exclude endless
        // mode.
        if (LevelManager.Services.ExtractionPhaseSelection != LevelManager.ExtractionPhase.VictimArea) { return false; }

        return _alwaysShowApproachVictimPrompt || !GameplayManager.GetPlayerPersistenceStats().hasDoneVictimTutorialPhaseOne;
    }

    private void TryShowRareBugSkeletonTutorial()
    {
        // Guarded only by the saved flag, which is set right after queuing, so the popup shows
        // once while that flag holds; TryShowCoffinTutorial below follows the same pattern.
        if(!GameplayManager.GetPlayerPersistenceStats().hasDoneRareBugsSkeletonTutorial)
        {
            string title = "Objective".Localize();
            string description = "Leave now or bring this Skeleton down for a Rare Bug reward - the choice is yours!".Localize();
            
            ShowPopupTutorial(title, description);

            GameplayManager.GetPlayerPersistenceStats().hasDoneRareBugsSkeletonTutorial = true;
        }
    }

    public void TryShowCoffinTutorial()
    {
        if(!GameplayManager.GetPlayerPersistenceStats().hasUsedCoffinTutorial)
        {
            string title = "Tutorial".Localize();
            string description = "Buy multiple coffins and get another chance at life! Only one coffin is active per run.".Localize();
            
            ShowPopupTutorial(title, description);

            GameplayManager.GetPlayerPersistenceStats().hasUsedCoffinTutorial = true;
        }
    }

    // First Phase Victim / Score tutorial (appears after player completes their first room successfully)
    public void ShowVictimTutorialPhaseOne()
    {
        victimTutorial.gameObject.SetActive(true);
        victimTutorial.SetTrigger("ShowStepOne");

        // The saved flag is set even when the always switch caused the prompt.
        GameplayManager.GetPlayerPersistenceStats().hasDoneVictimTutorialPhaseOne = true;
    }

    /// <summary>
    /// When phase two was already done, the panel left open by phase one is hidden with the same
    /// Hide trigger CloseTutorialSecondPhase uses, but no Submit handler is touched.
    /// </summary>
    public void TryShowVictimTutorialPhaseTwo()
    {
        if (!GameplayManager.GetPlayerPersistenceStats().hasDoneVictimTutorial) { ShowVictimTutorialPhaseTwo(); }
        else
        {
            _showingVictimTutorialPhaseTwo = false;

            victimTutorial.SetTrigger("Hide");
        }
    }

    // Second Phase Victim / Score tutorial
    public void ShowVictimTutorialPhaseTwo()
    {
        victimTutorial.gameObject.SetActive(true);
        victimTutorial.SetTrigger("ShowStepTwo");

        _showingVictimTutorialPhaseTwo = true;

        // Removed again in CloseTutorialSecondPhase; calling this method twice without a close in
        // between adds the handler twice.
        Controls.UI.Submit.performed += OnTutorialConfirmPressed;

        GameplayManager.GetPlayerPersistenceStats().hasDoneVictimTutorial = true;

        // The game stays paused until OnTutorialConfirmPressed sets it back to Playing.
        GameplayManager.Services.SetGameState(GameplayManager.GameplayState.Paused);
    }

    private void OnTutorialConfirmPressed(InputAction.CallbackContext context)
    {
        GameplayManager.GameplayState gameState = GameplayManager.Services.GameState;
        // During LevelingUp or GameOver the press is ignored entirely, so the game state and the
        // panel are left to that other flow.
        if (gameState == GameplayManager.GameplayState.LevelingUp || gameState == GameplayManager.GameplayState.GameOver) { return; }

        GameplayManager.Services.SetGameState(GameplayManager.GameplayState.Playing);

        CloseTutorialSecondPhase();
    }

    private void OnRoomChanged()
    {
        // Leaving the room closes phase two, but the game state is not set back to Playing here.
        if(_showingVictimTutorialPhaseTwo) { CloseTutorialSecondPhase(); }

        if(ShouldShowChallengeRoomTutorial())
        {
            ShowChallengeRoomTutorial();
        }
    }

    /// <summary>
    /// Check is type of room the player is currently in has a new challenge room tutorial for the player to see based on what was set in the save file
    /// </summary>
    public bool ShouldShowChallengeRoomTutorial()
    {
        RoomSegments.RoomType roomType = LevelManager.Services.CurrentRoom.Type;

        Dictionary<RoomSegments.RoomType, bool> ChallengeRoomTutorialsCompleted = GameplayManager.GetPlayerPersistenceStats().challengeRoomTutorialsCompleted;
        // A null dictionary turns off every challenge-room popup.
        if(ChallengeRoomTutorialsCompleted == null) { return false; }

        // The first check for a room type that is not yet in the dictionary inserts it as false
        // and therefore returns true.
        if(!ChallengeRoomTutorialsCompleted.ContainsKey(roomType)) { ChallengeRoomTutorialsCompleted.Add(roomType, false); }

        return !ChallengeRoomTutorialsCompleted[roomType];
    }

    public void ShowChallengeRoomTutorial()
    {
        RoomSegments.RoomType roomType = LevelManager.Services.CurrentRoom.Type;

        string title = "";
        string description = "";
        // Each challenge room type needs its own case here to get localized text.
        switch(roomType)
        {
            case RoomSegments.RoomType.FamiliarSummoning:
                title = "Familiar Summoning Room".Localize();
                description = "Complete the room within the given time to summon a Familiar!".Localize();
                break;
            case RoomSegments.RoomType.VaultOfValuables:
                title = "Vault of Valuables".Localize();
                description = "Storm through the enemies in this room to get increased money bags in the next room!".Localize();
                break;
            case RoomSegments.RoomType.HallOfSurvival:
                title = "Hall of Survival".Localize();
                description = "Stay alive until the end to get a handsome financial reward and healing bugs! But be careful—enemies will pour in, and no power-ups will spawn!".Localize();
                break;
            case RoomSegments.RoomType.EclipsedChamber:
                title = "Eclipsed Chamber".Localize();
                description = "Lights out! Watch where you step in this room and defeat all enemies to bring back the light!".Localize();
                break;
            case RoomSegments.RoomType.HazardRoom:
                title = "Hazard Room".Localize();
                description = "Beware the deadly hazards here! Survive and you’ll reap big money and XP rewards.".Localize();
                break;
        }

        ShowPopupTutorial(title, description);

        if(!GameplayManager.GetPlayerPersistenceStats().hasEncounterNewChallengeRoom) { GameplayManager.GetPlayerPersistenceStats().hasEncounterNewChallengeRoom = true; }

        // Once this entry is true, ShouldShowChallengeRoomTutorial returns false for this room
        // type from then on.
        GameplayManager.GetPlayerPersistenceStats().challengeRoomTutorialsCompleted[roomType] = true;
    }

    public void DEBUG_ShowVanHelsingStealWeaponWarning()
    {
        // Unlike the other popups, these warning strings are passed without Localize.
        string title = "Warning";
        string description = "Dr. Sweet Stake stole one of your weapons.";

        ShowPopupTutorial(title, description);
    }

    public void DEBUG_ShowVanHelsingDisorientWarning()
    {
        string title = "Warning";
        string description = "Your controls are now reversed because of Dr. Sweet Stake's potion.";

        ShowPopupTutorial(title, description);
    }

    public void DEBUG_ShowVanHelsingSpeedBuffWarning()
    {
        string title = "Warning";
        string description = "Dr. Sweet Stake gained a movement buff.";

        ShowPopupTutorial(title, description);
    }

    private void CloseTutorialSecondPhase()
    {
        GameplayManager.GameplayState gameState = GameplayManager.Services.GameState;

        //prevents overriding leveling up logic so that controls enable again once player levels up
        if (gameState == GameplayManager.GameplayState.LevelingUp || gameState == GameplayManager.GameplayState.GameOver) { return; }

        // In LevelingUp or GameOver everything below is skipped, so the flag stays true, the panel
        // stays visible and Submit stays subscribed until a later close succeeds.
        _showingVictimTutorialPhaseTwo = false;

        victimTutorial.SetTrigger("Hide");

        Controls.UI.Submit.performed -= OnTutorialConfirmPressed;
    }

    #endregion

    private void OnLevelStart()
    {
        if (ShouldShowControlsTutorial())
        {
            ShowMovementControlsTutorial();
        }
    }

    private bool ShouldShowControlsTutorial()
    {
        // While the switch is on, the hint is spawned at every level start; otherwise it spawns
        // only until the prefab sets the saved flag.
        return _alwaysShowMovementControlsTutorial || !GameplayManager.GetPlayerPersistenceStats().hasDoneMovementControlsTutorial;
    }

    public void ShowMovementControlsTutorial()
    {
        // The prefab handles its own delay, device choice, fades and saved flag, and the returned
        // instance is not kept.
        var instance = Instantiate(_tutorialMovementControlsDisplayPrefab, CharacterController.Services.transform);
    }

    private IEnumerator CorrectLayout()
    {
        // Force a layout calculation on tutorial menu
        foreach (LayoutGroup layout in layoutGroupsToRefresh)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(layout.transform as RectTransform);
        }

        //Turn the layout groups off and on again to avoid the layout bug
        foreach (LayoutGroup layout in layoutGroupsToRefresh)
        {
            layout.enabled = false;
        }

        //Turn them back on and will be ok if fonts are pre-loaded
        foreach (LayoutGroup layout in layoutGroupsToRefresh)
        {
            layout.enabled = true;
        }

        yield return null;
    }

    void OnValidate()
    {
        // Runs in the editor and fills an empty reference from the children; a reference that is
        // already assigned is kept.
        if(_tutorialPopupDisplayManager == null) { _tutorialPopupDisplayManager = GetComponentInChildren<TutorialPopupDisplayManager>(); }
    }
}
