using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Utilities;
using CalveDex.Weapons;
using TMPro;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Time = UnityEngine.Time;

public class ResultsScreenManager : MonoBehaviour
{
    [Header("References")]
    public Animator anim;
    public TextMeshProUGUI levelNameText;
    public TextMeshProUGUI characterNameText;
    public TextMeshProUGUI gameStatusText;
    public GameObject rebeccaSprite;
    public GameObject renfieldSprite;
    public GameObject makeoverRenfieldSprite;
    public GameObject teddyLoboSprite;
    public GameObject draculaSprite;
    public GameObject markSprite;
    public GameObject cheerleaderSprite;
    public GameObject sisterCharlotteSprite;
    public GameObject sunkissedDraculaSprite;
    public GameObject batheadSprite;
    public GameObject theMaestroSprite;
    public GameObject minaHarkerSprite;
    public GameObject richardSprite;
    public GameObject redDeathSprite;
    public GameObject goreGolemSprite;
    public GameObject remyBroussardSprite;
    public GameObject countRenfieldSprite;
    public GameObject specialAgentRebecca;
    public GameObject victoriousRobertSprite;
    public GameObject monochromeRedDeath;
    public GameObject rainbowMenaceSprite;
    public GameObject charlotteTheWhiteSprite;
    public GameObject marketingMaestroSprite;
    public GameObject bikerTeddySprite;
    public GameObject couchPotatoSprite;
    public GameObject sunProofedSprite;
    public GameObject PlantiaMinaSprite;
    public GameObject streetWolfRichardSprite;
    public GameObject scarredDraculaSprite;
    public GameObject racerRemySprite;
    public GameObject supernaturalHunterSprite;
    public GameObject hawaiianBatHeadSprite;
    public GameObject dashingGolemSprite;
    public Animator autoSaveAnimator;

    [Header("Screen 1")]
    public TextMeshProUGUI expGainedText;
    public TextMeshProUGUI bugsEatenText;
    public TextMeshProUGUI moneyEarnedText;
    public TextMeshProUGUI artifactsTakenText;
    public TextMeshProUGUI powerupsTakenText;
    public TextMeshProUGUI levelReachedText;
    public TextMeshProUGUI levelReachedNameText;
    public TextMeshProUGUI roomsClearedText;
    public TextMeshProUGUI enemiesDefeatedText;
    public TextMeshProUGUI minsText;
    public TextMeshProUGUI secsText;
    public TextMeshProUGUI miliSecsText;

    [Header("Screen 1's Weapon Header")]
    public WeaponObttainedResultScreen weaponObttainedResultScreenPrefab;
    public Transform weaponObttainedResultScreenSpawnRect;

    [Header("Screen 1's Talent Header")]
    public TalentObtainedSlot talentObtainedSlotPrefab;
    public Transform talentObtainedSlotSpawnRect;

    [Header("Screen 2")]
    public GameObject weponResultSlotObject;
    public Transform weponResultContent;

    [Header("Screen 3")]
    public TextMeshProUGUI totalVictimsSavedText;
    public TextMeshProUGUI totalVictimsDoomedText;

    [Header("Achievement Prompt")]
    public GameObject achievementPrompt;
    public TextMeshProUGUI achievementNameText;
    public TextMeshProUGUI achievementDescriptionText;
    public Image achievementIcon;
    public Animator achievementAnimator;
    public Button achievementButton;

    [Tooltip("On result screen appearing, determines how much time to wait before displaying the achievement prompt")]
    public float achievementPromptDisplayDelayTime = .5f;

    private List<ResultsItem> resultItems = new List<ResultsItem>();

    private bool achievementPressed;

    // locks up the input from starting the next scene when we have multiple pops of input
    private bool hasChangedScene;
    // locks up the input if we hold down an input (i.e. inadvertently skip through achievements)
    private float buttonCooldownTimer;

    private CharacterControls CharControls => InputManager.Instance.PInput;
    
    public void OpenResultsScreen()
    {
        if (gameStatusText != null)
        {
            if (GameplayManager.Services.GameWon)
            {
                gameStatusText.SetText("Level Complete");
            }
            else
            {
                gameStatusText.SetText("Game Over");
            }
        }

        levelNameText.text = LevelManager.Services.Data.LevelName.Localize();

        if(GameplayManager.CurrentCharacterData == null)
        {
            characterNameText.text = "Renfield";
        }
        else {
            characterNameText.text = GameplayManager.CurrentCharacterData.CharacterName.Localize();
            if (GameplayManager.Services._currentCostume.unlockedByDefault)
            {
                switch (GameplayManager.CurrentCharacterData.CharacterID)
                {
                    case PlayableCharacter.REBECCAQ:
                        rebeccaSprite.SetActive(true);
                        break;
                    case PlayableCharacter.RENFIELD:
                        renfieldSprite.SetActive(true);
                        break;
                    case PlayableCharacter.MAKEOVERRENFIELD:
                        makeoverRenfieldSprite.SetActive(true);
                        break;
                    case PlayableCharacter.TEDDYLOBO:
                        teddyLoboSprite.SetActive(true);
                        break;
                    case PlayableCharacter.DRACULA:
                        draculaSprite.SetActive(true);
                        break;
                    case PlayableCharacter.MARK:
                        markSprite.SetActive(true);
                        break;
                    case PlayableCharacter.SISTERCHARLOTTE:
                        sisterCharlotteSprite.SetActive(true);
                        break;
                    case PlayableCharacter.SUNKISSEDDRACULA:
                        sunkissedDraculaSprite.SetActive(true);
                        break;
                    case PlayableCharacter.CHEERLEADER:
                        cheerleaderSprite.SetActive(true);
                        break;
                    case PlayableCharacter.BATHEAD:
                        batheadSprite.SetActive(true);
                        break;
                    case PlayableCharacter.RICHARDTHEWEREWOLF:
                        richardSprite.SetActive(true);
                        break;
                    case PlayableCharacter.MINAHARKER:
                        minaHarkerSprite.SetActive(true);
                        break;
                    case PlayableCharacter.THEMAESTRO:
                        theMaestroSprite.SetActive(true);
                        break;
                    case PlayableCharacter.REDDEATH:
                        redDeathSprite.SetActive(true);
                        break;
                    case PlayableCharacter.GOREGOLEM:
                        goreGolemSprite.SetActive(true);
                        break;
                    case PlayableCharacter.REMYBROUSSARD:
                        remyBroussardSprite.SetActive(true);
                        break;
                }
            }
            else
            {
                switch (GameplayManager.Services._currentCostume.CostumeID)
                {
                    case CostumeID.COUNTRENFIELD:
                        countRenfieldSprite.SetActive(true);
                        break;
                    case CostumeID.SPECIALAGENTREBECCA:
                        specialAgentRebecca.SetActive(true);
                        break;
                    case CostumeID.VICTORIOUSROBERT:
                        victoriousRobertSprite.SetActive(true);
                        break;
                    case CostumeID.MONOCHROMEDEATH:
                        monochromeRedDeath.SetActive(true);
                        break;
                    case CostumeID.RAINBOWMENACE:
                        rainbowMenaceSprite.SetActive(true);
                        break;
                    case CostumeID.CHARLOTTETHEWHITE:
                        charlotteTheWhiteSprite.SetActive(true);
                        break;
                    case CostumeID.MARKETINGMAESTRO:
                        marketingMaestroSprite.SetActive(true);
                        break;
                    case CostumeID.BIKERTEDDY:
                        bikerTeddySprite.SetActive(true);
                        break;
                    case CostumeID.COUCHPOTATOMARK:
                        couchPotatoSprite.SetActive(true);
                        break;
                    case CostumeID.SUNPROFFEDDRACULA:
                        sunProofedSprite.SetActive(true);
                        break;
                    case CostumeID.PLANTIAMIA:
                        PlantiaMinaSprite.SetActive(true);
                        break;
                    case CostumeID.STREETWOLFRICHARD:
                        streetWolfRichardSprite.SetActive(true);
                        break;
                    case CostumeID.SCARREDDRACULA:
                        scarredDraculaSprite.SetActive(true);
                        break;
                    case CostumeID.RACERREMY:
                        racerRemySprite.SetActive(true);
                        break;
                    case CostumeID.SUPERNATURALHUNTERCHARLOTTE:
                        supernaturalHunterSprite.SetActive(true);
                        break;
                    case CostumeID.HAWAIIANBAT:
                        hawaiianBatHeadSprite.SetActive(true);
                        break;
                    case CostumeID.DASHINGGOLEM:
                        dashingGolemSprite.SetActive(true);
                        break;
                }
            }
        }
        
        var data = CurrentRunTransientData.Get();

        expGainedText.text = ((int)data.expGained).ToString();
        bugsEatenText.text = data.bugsEaten.Value.ToString();
        moneyEarnedText.text = data.coinsEarned.ToString();
        levelReachedText.text = data.levelReached.ToString();
        roomsClearedText.text = data.roomsCleared.ToString();
        powerupsTakenText.text = data.powerUpsPickedUp.Values.Sum().ToString(); 
        artifactsTakenText.text = data.artifactsCollected.Value.ToString();

        TimeSpan t = TimeSpan.FromSeconds(data.currentLevelTime);

        int min = (int)t.TotalMinutes;
        int s = t.Seconds;
        int ms = t.Milliseconds;

        miliSecsText.text = ms.ToString("D3");
        secsText.text = s.ToString("D2");
        minsText.text = min.ToString("D2");

        string clearedText = LevelManager.Services.EndlessMode ? "Waves Cleared".Localize() : "Rooms Cleared".Localize();
        levelReachedNameText.SetText(clearedText);

        foreach (ResultsItem r in resultItems)
        {
            if (r != null)
                Destroy(r.gameObject);
        }
        resultItems.Clear();

        foreach (WinWeaponData weaponData in data.winWeponDatas)
        {
            ResultsItem resultItem = Instantiate(weponResultSlotObject, weponResultContent).GetComponent<ResultsItem>();
            resultItem.Initialize(weaponData);
            resultItems.Add(resultItem);
        }

        totalVictimsSavedText.text = data.victimsSaved.Values.Sum().ToString();
        totalVictimsDoomedText.text = data.victimsDoomed.Values.Sum().ToString();

        if (AchievementsManager.Services.UnlockedAchievementsDuringRun.Count < 0)
        {
            CharControls.UI.Submit.performed += Submit_performed;
            CharControls.UI.Move.performed += Move_performed;
        }
        else
        {
            StartCoroutine(DisplayUnlockedAchievements());
        }
        
        // play autosave animation
        autoSaveAnimator.gameObject.SetActive(true);
        autoSaveAnimator.Play("Autosave loop"); // reset animator before showing
        autoSaveAnimator.SetTrigger("Trigger");

        ShowCurrentlyTalentEquipped();
        ShowCurrentlyWeaponEquipped();
    }

    private void Update()
    {
        if (buttonCooldownTimer > 0)
        {
            buttonCooldownTimer -= Time.deltaTime;
        }
    }

    private void OnDestroy()
    {
        CharControls.UI.Submit.performed -= Submit_performed;
        CharControls.UI.Move.performed -= Move_performed;
    }

    private IEnumerator DisplayUnlockedAchievements()
    {
        yield return new WaitForSeconds(achievementPromptDisplayDelayTime);     
        
        var unlockedAchievements = AchievementsManager.Services.UnlockedAchievementsDuringRun;
        CharControls.UI.Enable();
        
        for (var i = 0; i < unlockedAchievements.Count; i++)
        {
           
            achievementButton.GetComponent<AchievementButton>().OnPressedRelease();
            
            var ach = unlockedAchievements[i];
            var tier = ach.Tier;
            
            achievementPrompt.SetActive(true);
            
            achievementNameText.text = ach.Data.AchievementName.Localize();
            achievementDescriptionText.text = tier.Condition.GetDescription().Localize();
            achievementIcon.sprite = tier.itemIcon;
            
            AudioManager.Services.PlaySfx("ShopUnlock", AudioManager.Services.UISoundEffectsList);
            
            yield return new WaitUntil(() => achievementAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 || CharControls.UI.Submit.WasPressedThisFrame() );

            yield return new WaitUntil(() => CharControls.UI.Submit.WasPressedThisFrame() || achievementButton
                                                                                 .GetComponent<AchievementButton>().buttonPressed);
            achievementAnimator.SetTrigger("hide");
            yield return null;
            yield return new WaitUntil(() => achievementAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 || CharControls.UI.Submit.WasPressedThisFrame() );
            achievementPrompt.SetActive(false);
            yield return null;
        }
        
        yield return new WaitForSeconds(0.5f);
        
        CharControls.UI.Submit.performed += Submit_performed;
        CharControls.UI.Move.performed += Move_performed;
    }
    
    #region Input Stuff
    private void Move_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            Vector2 dir = obj.ReadValue<Vector2>();

            if (dir.x > 0f)
                NextButton();
            else if (dir.x < 0f)
                PreviousButton();
        }
    }

    private void CycleTabLeft_performed(InputAction.CallbackContext ctx)
    {
        PreviousButton();
    }
    private void CycleTabRight_performed(InputAction.CallbackContext ctx)
    {
        NextButton();
    }
    private void Submit_performed(InputAction.CallbackContext ctx)
    {
        if (hasChangedScene) return;
        AudioManager.Services.PlaySfx("Confirm", AudioManager.Services.UISoundEffectsList);
        ToMainMenu();
    }

    public void BackMenu()
    {
        if (hasChangedScene) return;
        AudioManager.Services.PlaySfx("Confirm", AudioManager.Services.UISoundEffectsList);
        ToMainMenu();
    }

    private void Cancel_performed(InputAction.CallbackContext ctx)
    {
        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);
        ToMainMenu();
    }
    #endregion

    public void NextButton()
    {
        if (buttonCooldownTimer > 0) return;
        anim.SetTrigger("Next");
        buttonCooldownTimer = 0.1f;
    }

    public void PreviousButton()
    {
        if (buttonCooldownTimer > 0) return;
        anim.SetTrigger("Prev");
        buttonCooldownTimer = 0.1f;
    }

    public void ToMainMenu()
    {
        if (hasChangedScene) return;
        CurrentRunNightmareModeData.Clear();
        hasChangedScene = true;
        anim.SetTrigger("Outro");
        StartCoroutine(CorToMainMenu());
    }

    IEnumerator CorToMainMenu()
    {
        yield return new WaitForSeconds(2);

        AudioManager.Services.StopBgm();

        CollectiblesManager.Services.ReturnAllToPools();
        TalentsManager.Services.Reset();
        
        SceneManager.LoadScene(0);
    }

    // Helper Stuff

    #region FUNCTION FOR EACH INFO
    public void ShowCurrentlyWeaponEquipped()
    {
        for (int i = 0; i < WeaponManager.Services.EquippedWeapons.Count; i++)
        {
            WeaponObttainedResultScreen weaponObttainedResult = Instantiate(weaponObttainedResultScreenPrefab,
                weaponObttainedResultScreenSpawnRect);
            weaponObttainedResult.Initialized(WeaponManager.Services.EquippedWeapons[i].Data);
        }
    }

    public void ShowCurrentlyTalentEquipped()
    {
        for (int i =0; i < TalentsManager.Services.CurrentTalents.Count; i++)
        {
            TalentObtainedSlot talentObtainedSlot = Instantiate(talentObtainedSlotPrefab,
                talentObtainedSlotSpawnRect);
            talentObtainedSlot.Initialized(TalentsManager.Services.CurrentTalents[i]);
        }
    }
    
    #endregion
}
