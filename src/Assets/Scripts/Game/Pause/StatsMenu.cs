/*
 * Drives a two-page stats screen that hands control back to the pause menu when closed. On enable
 * it fades in, hooks the UI Move and Cancel input, resets to the first page and shows one
 * character or costume portrait. Left and right input step currentPageIndex with wraparound, and
 * Update pushes that index to the animator every frame. OpenCurrentStats fills the current-run
 * fields from CurrentRunTransientData, while AllStats mostly adds stored playerStats totals to the
 * current run. Cancel or Hide deactivates the object, and OnDisable then unhooks input and
 * reactivates the pause menu.
 */
using CalveDex.Managers;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class StatsMenu : MonoBehaviour
{
    /// <summary>
    /// Highest page index, not a count: pages run from 0 through maxPageCount, so the value 1 gives
    /// two pages that NextButton and PreviousButton wrap between.
    /// </summary>
    private int maxPageCount = 1;

    /// <summary>
    /// anim receives currentPageIndex as its "index" integer parameter from Update every frame.
    /// </summary>
    [Header("References")]
    public Animator anim;
    /// <summary>
    /// Heading that OpenCurrentStats and AllStats set to their localized page title.
    /// </summary>
    public TextMeshProUGUI sectionText;
    public TextMeshProUGUI characterNameText;
    public PauseMenu pauseMenu;
    /// <summary>
    /// Portrait objects. OpenCharacterPortrait turns on the one matching the current character, or
    /// the matching costume portrait when the costume is not unlocked by default.
    /// </summary>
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
    public GameObject specialAgentRebeccaSprite;
    public GameObject victoriousRobertSprite;
    public GameObject monochromeRedDeathSprite;
    public GameObject rainbowMenaceSprite;
    public GameObject charlotteTheWhiteSprite;
    public GameObject marketingMaestroSprite;
    public GameObject bikerTeddySprite;
    public GameObject couchPotatoMarkSprite;
    public GameObject sunProofedDraculaSprite;
    public GameObject plantiaMinaSprite;
    public GameObject streetWolfRichardSprite;
    public GameObject scarredDraculaSprite;
    public GameObject racerRemySprite;
    public GameObject supernaturalHunterCharlotteSprite;
    public GameObject hawaiianBatSprite;
    public GameObject dashingGolemSprite;

    /// <summary>
    /// Fields filled by OpenCurrentStats from the current run only. The parent rows of the two
    /// victim fields are shown or hidden according to the route.
    /// </summary>
    [Header("Current Stats")]

    public TextMeshProUGUI currentEggHeadText;
    public TextMeshProUGUI currentKissingBugText;
    public TextMeshProUGUI currentFireflyText;
    public TextMeshProUGUI currentGrassHopperText;
    public TextMeshProUGUI currentBlackButterflyText;
    public TextMeshProUGUI currentLadyBugText;
    public TextMeshProUGUI currentRareBugText;
    public TextMeshProUGUI currentTotalVictimsSavedText;
    public TextMeshProUGUI currentTotalVictimsSacrificedText;
    public TextMeshProUGUI currentTotalDamageTakenText;
    public TextMeshProUGUI currentTotalDamageDealtText; //total damage dealt
    public TextMeshProUGUI currentTotalDamageBySpecialAttackText;
    public TextMeshProUGUI currentTotalDamageByWeaponText;
    public TextMeshProUGUI currentTotalEnemiesDefeatedBySpecialAttackText;
    public TextMeshProUGUI currentTotalEnemiesDefeatedByWeaponText;

    /// <summary>
    /// Route display: routeText is used when no route has been chosen, and routeIcon shows
    /// killSpirte or saveSprite once a route is chosen.
    /// </summary>
    public TextMeshProUGUI routeText;
    public Sprite killSpirte;
    public Sprite saveSprite;
    public Image routeIcon;

    /// <summary>
    /// Fields filled by AllStats, mostly stored totals plus the current run.
    /// </summary>
    [Header("All Stats")]

    public TextMeshProUGUI allEggHeadText;
    public TextMeshProUGUI allKissingBugText;
    public TextMeshProUGUI allFireflyText;
    public TextMeshProUGUI allGrassHopperText;
    public TextMeshProUGUI allBlackButterflyText;
    public TextMeshProUGUI allLadyBugText;
    public TextMeshProUGUI allRareBugText;
    public TextMeshProUGUI allTotalVictimsSavedText;
    public TextMeshProUGUI allTotalVictimsSacrificedText;
    public TextMeshProUGUI allTotalDamageTakenText;
    public TextMeshProUGUI allTotalDamageDealtText;
    public TextMeshProUGUI allTotalDamageBySpecialAttackText;
    public TextMeshProUGUI allTotalDamageByWeaponText;
    public TextMeshProUGUI allTotalEnemiesDefeatedBySpecialAttackText;
    public TextMeshProUGUI allTotalEnemiesDefeatedByWeaponText;

    //pages
    private int currentPageIndex;

    /// <summary>
    /// Triggered with "Play" each time the menu is enabled.
    /// </summary>
    [SerializeField]
    private Animator fadeInAnimator;

    /// <summary>
    /// Looked up through InputManager on every access instead of being cached.
    /// </summary>
    private CharacterControls CharControls => InputManager.Instance.PInput;

    /// <summary>
    /// Each opening pairs the fade trigger and the input hooks with the unhooking in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        fadeInAnimator.SetTrigger("Play");

        CharControls.UI.Move.performed += Move_performed;
        CharControls.UI.Cancel.performed += Cancel_performed;
        // Reset here so that reopening always starts on page 0 rather than on the page last shown.
        currentPageIndex = 0;
        OpenCharacterPortrait();
    }

    /// <summary>
    /// Runs whenever the object is deactivated, including through Hide. Removing the handlers keeps
    /// a closed menu from paging or closing on input, and the pause menu object is reactivated
    /// every time.
    /// </summary>
    private void OnDisable()
    {
        CharControls.UI.Move.performed -= Move_performed;
        CharControls.UI.Cancel.performed -= Cancel_performed;

        pauseMenu.gameObject.SetActive(true);
    }

    /// <summary>
    /// The animator gets the index every frame, so the paging methods only need to change the
    /// field.
    /// </summary>
    private void Update()
    {
        anim.SetInteger("index", currentPageIndex);
    }

    /// <summary>
    /// Closes the menu only for a Cancel callback in the performed phase.
    /// </summary>
    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);

        if (!obj.performed)
            return;

        Hide();
    }

    /// <summary>
    /// Closes the menu: the pause menu is made controllable again before this object is
    /// deactivated, and the deactivation runs OnDisable.
    /// </summary>
    public void Hide()
    {
        // The pause menu is touched only when the UI manager's GameObject reference is not null.
        if (GameplayUIManager.Services.gameObject != null)
        {
            GameplayUIManager.Services.PauseMenu.SetIsControllable(true);
        }

        gameObject.SetActive(false);

        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);
    }

    /// <summary>
    /// Only the horizontal part counts: positive x goes to the next page and negative x to the
    /// previous one. Zero x, as from straight up or down, does nothing.
    /// </summary>
    private void Move_performed(InputAction.CallbackContext obj)
    {
        if (!obj.performed)
            return;

        var move = obj.ReadValue<Vector2>();
        if(move.x > 0)
        {
            NextButton();
        }
        else if(move.x < 0)
        {
            PreviousButton();
        }
    }

    /// <summary>
    /// Fills the current-run page. Every value comes from CurrentRunTransientData.Get(), which is
    /// called again for each field.
    /// </summary>
    public void OpenCurrentStats()
    {
        characterNameText.text = GameplayManager.CurrentCharacterData.CharacterName.Localize();
        sectionText.text = "Current Stats".Localize();

        // Outside endless mode the route row is shown and the chosen extraction phase decides
        // which victim row appears. Endless mode hides the route row and both victim rows.
        if (!LevelManager.Services.EndlessMode)
        {
            routeText.transform.parent.gameObject.SetActive(true);
            switch (LevelManager.Services.ExtractionPhaseSelection)
            {
                // No route chosen yet: shows the localized "Extraction" label instead of an icon
                // and hides both victim counts.
                case LevelManager.ExtractionPhase.None:
                    routeText.SetText("Extraction".Localize());
                    routeIcon.gameObject.SetActive(false);
                    currentTotalVictimsSavedText.transform.parent.gameObject.SetActive(false);
                    currentTotalVictimsSacrificedText.transform.parent.gameObject.SetActive(false);
                    break;
                // Kill route: the icon replaces the text, and only the sacrificed count is shown,
                // taken from the number of entries in victimsDoomed.
                case LevelManager.ExtractionPhase.Kill:
                    routeText.SetText("");
                    routeText.gameObject.SetActive(false);
                    routeIcon.gameObject.SetActive(true);
                    routeIcon.sprite = killSpirte;
                    currentTotalVictimsSavedText.transform.parent.gameObject.SetActive(false);
                    currentTotalVictimsSacrificedText.transform.parent.gameObject.SetActive(true);
                    currentTotalVictimsSacrificedText.SetText(CurrentRunTransientData.Get().victimsDoomed.Count.ToString());
                    break;
                // Save route mirrors Kill and shows only the saved count, taken from victimsSaved.
                case LevelManager.ExtractionPhase.Save:
                    routeText.SetText("");
                    routeText.gameObject.SetActive(false);
                    routeIcon.gameObject.SetActive(true);
                    routeIcon.sprite = saveSprite;
                    currentTotalVictimsSavedText.transform.parent.gameObject.SetActive(true);
                    currentTotalVictimsSacrificedText.transform.parent.gameObject.SetActive(false);
                    currentTotalVictimsSavedText.SetText(CurrentRunTransientData.Get().victimsSaved.Count.ToString());
                    break;
            }
            
        }
        else
        {
            routeText.transform.parent.gameObject.SetActive(false);
            currentTotalVictimsSavedText.transform.parent.gameObject.SetActive(false);
            currentTotalVictimsSacrificedText.transform.parent.gameObject.SetActive(false);
        } 

        // LINQ Sum over empty Values returns 0, so a run with no recorded damage shows 0.
        currentTotalDamageTakenText.SetText(((int)CurrentRunTransientData.Get().damageTaken.Values.Sum()).ToString());
        // Damage dealt is damageDealt plus the summed special attack damage, with each part cast
        // to int before adding. If the parts are fractional, 120.7 and 30.9 show 150, not 151.
        currentTotalDamageDealtText.SetText(((int)CurrentRunTransientData.Get().damageDealt.Value + (int)CurrentRunTransientData.Get().specialAttackDamageDealt.Values.Sum()).ToString());
        currentTotalEnemiesDefeatedBySpecialAttackText.SetText(CurrentRunTransientData.Get().enemiesKilledViaSpecial.Values.Sum().ToString());
        currentTotalEnemiesDefeatedByWeaponText.SetText(CurrentRunTransientData.Get().enemiesKilledViaWeapon.Values.Sum().ToString());
        currentTotalDamageBySpecialAttackText.SetText(((int)CurrentRunTransientData.Get().specialAttackDamageDealt.Values.Sum()).ToString());
        currentTotalDamageByWeaponText.SetText(((int)CurrentRunTransientData.Get().weaponDamageDealt.Values.Sum()).ToString());

        // Power-up counts are looked up by fixed key strings, and each text shows the run's
        // counter for its key.
        currentEggHeadText.SetText(CurrentRunTransientData.Get().GetCurrentPowerUpCounter("EGGHEAD").ToString());
        currentKissingBugText.SetText(CurrentRunTransientData.Get().GetCurrentPowerUpCounter("KISSINGBUG").ToString());
        currentFireflyText.SetText(CurrentRunTransientData.Get().GetCurrentPowerUpCounter("FIREFLY").ToString());
        currentGrassHopperText.SetText(CurrentRunTransientData.Get().GetCurrentPowerUpCounter("GRASSHOPPER").ToString());
        currentBlackButterflyText.SetText(CurrentRunTransientData.Get().GetCurrentPowerUpCounter("BLACKBUTTERFLY").ToString());
        currentLadyBugText.SetText(CurrentRunTransientData.Get().GetCurrentPowerUpCounter("LADYBUG").ToString());
        currentRareBugText.SetText(CurrentRunTransientData.Get().GetCurrentPowerUpCounter("RAREBUG").ToString());
    }

    /// <summary>
    /// Fills the all-time page. Most rows add the current run's values to the stored playerStats
    /// totals, but the victim and power-up rows use the stored counters only.
    /// </summary>
    public void AllStats()
    {
        sectionText.text = "All Stats".Localize();
        characterNameText.text = GameplayManager.CurrentCharacterData.CharacterName.Localize();

        // Victim counts are read for the victim in the current level's data.
        var victim = LevelManager.Services.Data.Victim;

        allTotalVictimsSavedText.SetText(GameplayManager.playerStats.GetVictimSavedCounter(victim.victimId).ToString());
        // The doom counter is keyed by the victim id as a string, while the saved counter on the
        // line above takes the id directly.
        allTotalVictimsSacrificedText.SetText(GameplayManager.playerStats.GetVictimDoomCounter(victim.victimId.ToString()).ToString());
        // Damage dealt uses the overall playerStats.totalDamageDealt, while the rows below use
        // per-character totals for currentlyUsedCharacter. Each part is cast to int separately, as
        // on the current page.
        allTotalDamageDealtText.SetText(((int)GameplayManager.playerStats.totalDamageDealt + (int)CurrentRunTransientData.Get().damageDealt.Value + (int)CurrentRunTransientData.Get().specialAttackDamageDealt.Values.Sum()).ToString());
        allTotalDamageTakenText.SetText(((int)GameplayManager.playerStats.GetCharacterTotalDamageTaken(CurrentRunTransientData.Get().currentlyUsedCharacter) + (int)CurrentRunTransientData.Get().damageTaken.Values.Sum()).ToString());
        allTotalEnemiesDefeatedByWeaponText.SetText((GameplayManager.playerStats.GetCharacterTotalEnemiesDefeatedViaWeapon(CurrentRunTransientData.Get().currentlyUsedCharacter) + CurrentRunTransientData.Get().enemiesKilledViaWeapon.Values.Sum()).ToString());
        allTotalEnemiesDefeatedBySpecialAttackText.SetText((GameplayManager.playerStats.GetCharacterTotalEnemiesDefeatedViaSpecial(CurrentRunTransientData.Get().currentlyUsedCharacter) + CurrentRunTransientData.Get().enemiesKilledViaSpecial.Values.Sum()).ToString());
        allTotalDamageBySpecialAttackText.SetText(((int)GameplayManager.playerStats.GetCharacterTotalSpecialAttackDamageDealt(CurrentRunTransientData.Get().currentlyUsedCharacter) + (int)CurrentRunTransientData.Get().specialAttackDamageDealt.Values.Sum()).ToString());
        allTotalDamageByWeaponText.SetText(((int)GameplayManager.playerStats.GetCharacterTotalWeaponDamageDealt(CurrentRunTransientData.Get().currentlyUsedCharacter) + (int)CurrentRunTransientData.Get().weaponDamageDealt.Values.Sum()).ToString());

        allEggHeadText.SetText(GameplayManager.playerStats.GetPowerUpObtainedCounter("EGGHEAD").ToString());
        allKissingBugText.SetText(GameplayManager.playerStats.GetPowerUpObtainedCounter("KISSINGBUG").ToString());
        allFireflyText.SetText(GameplayManager.playerStats.GetPowerUpObtainedCounter("FIREFLY").ToString());
        allGrassHopperText.SetText(GameplayManager.playerStats.GetPowerUpObtainedCounter("GRASSHOPPER").ToString());
        allBlackButterflyText.SetText(GameplayManager.playerStats.GetPowerUpObtainedCounter("BLACKBUTTERFLY").ToString());
        allLadyBugText.SetText(GameplayManager.playerStats.GetPowerUpObtainedCounter("LADYBUG").ToString());
        allRareBugText.SetText(GameplayManager.playerStats.GetPowerUpObtainedCounter("RAREBUG").ToString());
    }

    /// <summary>
    /// Advances one page and wraps past the last one: with maxPageCount 1, page 0 goes to 1 and
    /// page 1 goes back to 0.
    /// </summary>
    public void NextButton()
    {
        if (currentPageIndex < maxPageCount)
        {
            currentPageIndex++;
        }
        else
            currentPageIndex = 0;
    }

    /// <summary>
    /// Steps back one page and wraps from 0 to maxPageCount, so with maxPageCount 1 the two pages
    /// simply swap.
    /// </summary>
    public void PreviousButton()
    {
        if (currentPageIndex <= 0)
            currentPageIndex = maxPageCount;
        else
            currentPageIndex--;
    }

    /// <summary>
    /// Chooses the portrait from the current costume. A costume unlocked by default is shown by its
    /// character ID, and any other costume by its CostumeID.
    /// </summary>
    public void OpenCharacterPortrait()
    {
        if (GameplayManager.Services._currentCostume.unlockedByDefault)
        {
            // A character ID without a case here activates no portrait.
            switch (GameplayManager.CurrentCharacterData.CharacterID)
            {
                case PlayableCharacter.RENFIELD:
                    renfieldSprite.SetActive(true);
                    break;
                case PlayableCharacter.MAKEOVERRENFIELD:
                    makeoverRenfieldSprite.SetActive(true);
                    break;
                case PlayableCharacter.REBECCAQ:
                    rebeccaSprite.SetActive(true);
                    break;
                case PlayableCharacter.DRACULA:
                    draculaSprite.SetActive(true);
                    break;
                case PlayableCharacter.MARK:
                    markSprite.SetActive(true);
                    break;
                case PlayableCharacter.TEDDYLOBO:
                    teddyLoboSprite.SetActive(true);
                    break;
                case PlayableCharacter.SISTERCHARLOTTE:
                    sisterCharlotteSprite.SetActive(true);
                    break;
                case PlayableCharacter.CHEERLEADER:
                    cheerleaderSprite.SetActive(true);
                    break;
                case PlayableCharacter.SUNKISSEDDRACULA:
                    sunkissedDraculaSprite.SetActive(true);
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
            // A costume without a case here activates no portrait. Neither branch deactivates any
            // portrait, so at most one is turned on per call.
            switch (GameplayManager.Services._currentCostume.CostumeID)
            {
                case CostumeID.COUNTRENFIELD:
                    countRenfieldSprite.SetActive(true);
                    break;
                case CostumeID.SPECIALAGENTREBECCA:
                    specialAgentRebeccaSprite.SetActive(true);
                    break;
                case CostumeID.VICTORIOUSROBERT:
                    victoriousRobertSprite.SetActive(true);
                    break;
                case CostumeID.MONOCHROMEDEATH:
                    monochromeRedDeathSprite.SetActive(true);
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
                    couchPotatoMarkSprite.SetActive(true);
                    break;
                case CostumeID.SUNPROFFEDDRACULA:
                    sunProofedDraculaSprite.SetActive(true);
                    break;
                case CostumeID.PLANTIAMIA:
                    plantiaMinaSprite.SetActive(true);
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
                    supernaturalHunterCharlotteSprite.SetActive(true);
                    break;
                case CostumeID.HAWAIIANBAT:
                    hawaiianBatSprite.SetActive(true);
                    break;
                case CostumeID.DASHINGGOLEM:
                    dashingGolemSprite.SetActive(true);
                    break;
            }
        }
    }
}
