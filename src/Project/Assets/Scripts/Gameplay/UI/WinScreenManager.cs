/*
 * Runs the standard win screen. OnWin must be called after the screen is spawned: it reads the
 * run's coin totals and nightmare rank, sets the count targets and flags, and spawns unlock icons.
 * Update then animates the normal and nightmare coin counters toward those targets. Submit or the
 * Return key leaves for the results screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WinScreenManager : MonoBehaviour
{
    /// <summary>
    /// Minimum number of seconds between coin-tick sounds while counting.
    /// </summary>
    public float moneyCollectInterval = 0.2f;
    public GameObject unlockObject;
    public GameObject unlockPrefab;
    public GameObject nightMareObjects;
    public Transform unlockContent;
    [SerializeField] private NightmareModeSettingsIconsDisplay _nightmareModeSettingsIconsDisplay;
    public TextMeshProUGUI _coinsText;
    public TextMeshProUGUI _nightmareCoinText;
    public List<GameObject> nightmareUI;
    public SFXClip moneyCollectSfxClip;
    private bool hasChangedScene;
    private int coinsToCount;
    private float nightmareModeCoinsToCount;
    private float coinCounter;
    private float nightmareModeCoinCounter;
    /// <summary>
    /// OnWin replaces this with half the target, so the count always takes about two seconds.
    /// </summary>
    private float coinSpeedMultiplier = 800f;
    private float nightmareModeCoinSpeedMultiplier = 800f;
    private CharacterControls UIControls => InputManager.Instance.PInput;
    private bool startCount;
    private bool startCountOnNightmare;
    private float moneyCollectLastPlayedTimestamp;
    private float nighmareModeMoneyCollectLastPlayedTimestamp;

    private void OnEnable()
    {
        // Subscribes only while enabled. OnDisable removes the handler, which also happens when
        // ToResultsScreen destroys this object.
        UIControls.UI.Submit.performed += Submit_performed;
    }

    private void OnDisable()
    {
        UIControls.UI.Submit.performed -= Submit_performed;
    }

    public void OnWin()
    {
        hasChangedScene = false;
        coinCounter = 0;
        nightmareModeCoinCounter = 0;

        var multilplier = 0f;

        coinsToCount = CurrentRunTransientData.Get().coinsEarned;
        // The nightmare bonus is shown only when at least one nightmare setting is active and the
        // game is won. In that case the base count excludes the bonus, so the bonus can count
        // separately.
        if (NightmareModeData.Get().AllSettingsData.Any(nmsd => nmsd.IsActive()) &&
            GameplayManager.Services.GameWon)
        {
            coinsToCount = CurrentRunTransientData.Get().coinsEarnedWithoutNightmareBonus;
            // Adds 3 per rank. At total rank 4 the multiplier is 12, so 1000 base coins give a
            // nightmare count of 120.
            for (int i = 0, totalRank = NightmareModeData.Get().GetTotalRank(); i < totalRank; i++)
            {
                multilplier += 3f;
            }

            nightmareModeCoinsToCount = ((multilplier / 100.0f) * coinsToCount);
            nightmareModeCoinSpeedMultiplier = nightmareModeCoinsToCount * 0.5f;
            // MinValue makes the first frame pass the sound-interval check at once.
            nighmareModeMoneyCollectLastPlayedTimestamp = float.MinValue;
            foreach (var VARIABLE in nightmareUI)
            {
                VARIABLE.SetActive(true);
            }
        }
        else
        {
            nightMareObjects.SetActive(false);

            foreach (var VARIABLE in nightmareUI)
            {
                VARIABLE.SetActive(false);
            }
        }

        // Set in both branches. When the target is zero, Update ends the nightmare count on its
        // first frame and shows 0.
        startCountOnNightmare = true;

        // For example, 500 coins count at 250 per second, which takes about two seconds.
        coinSpeedMultiplier = coinsToCount * 0.5f;
        startCount = true;
        moneyCollectLastPlayedTimestamp = float.MinValue;
        AudioManager.Services.PlaySfx("LevelUp", AudioManager.Services.UISoundEffectsList);

        // The unlock panel shows only when the run unlocked something.
        if (CurrentRunTransientData.Get().unlockedItems.Count == 0)
        {
            unlockObject.SetActive(false);
        }
        else
        {
            unlockObject.SetActive(true);
        }

        // Each unlocked name spawns an icon from the first endScreenUnlockables entry whose
        // iconName matches. Names with no match spawn nothing.
        foreach (var unlock in CurrentRunTransientData.Get().unlockedItems)
        {
            foreach (var item in UtilityManager.Services.endScreenUnlockables)
            {
                if (unlock != item.iconName) continue;
                Debug.Log("Showing unlocked Item: " + unlock);
                Instantiate(unlockPrefab, unlockContent).GetComponent<UnlockableIcon>().Initialize(item.icon, item.iconName);
                break;
            }
        }

        if (_nightmareModeSettingsIconsDisplay != null)
        {
            _nightmareModeSettingsIconsDisplay.Initialize();
        }
    }

    private void Update()
    {
        if (startCount)
        {
            // The counter is a float and may overshoot. The display truncates it while counting,
            // and the else branch snaps the text to the exact target.
            if (coinCounter < coinsToCount)
            {
                if (Time.time > moneyCollectLastPlayedTimestamp + moneyCollectInterval)
                {
                    moneyCollectLastPlayedTimestamp = Time.time;
                    AudioManager.Services.PlaySfx(moneyCollectSfxClip);
                }

                coinCounter += (Time.deltaTime * coinSpeedMultiplier);
                _coinsText.text = ((int)coinCounter).ToString();
            }
            else
            {
                _coinsText.text = coinsToCount.ToString();
                startCount = false;
            }
        }

        if (startCountOnNightmare)
        {
            if (nightmareModeCoinCounter < nightmareModeCoinsToCount)
            {
                if (Time.time > nighmareModeMoneyCollectLastPlayedTimestamp + moneyCollectInterval)
                {
                    nighmareModeMoneyCollectLastPlayedTimestamp = Time.time;
                }

                nightmareModeCoinCounter += (Time.deltaTime * nightmareModeCoinSpeedMultiplier);
                _nightmareCoinText.text = ((int)nightmareModeCoinCounter).ToString();
            }
            else
            {
                startCountOnNightmare = false;
                _nightmareCoinText.text = ((int)nightmareModeCoinsToCount).ToString();
            }
        }

        // The legacy Return key works alongside the Input System Submit action.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            ToResultsScreen();
        }
    }

    private void Submit_performed(InputAction.CallbackContext obj)
    {
        ToResultsScreen();
    }

    public void ToResultsScreen()
    {
        // This guard stops two results screens from spawning if Return and Submit both fire.
        if (hasChangedScene) return;
        hasChangedScene = true;
        AudioManager.Services.PlaySfx("Achievement", AudioManager.Services.UISoundEffectsList);
        var screen = Instantiate(UtilityManager.Services.resultsScreenObject);
        screen.GetComponent<ResultsScreenManager>().OpenResultsScreen();
        Destroy(gameObject);
    }
}

[Serializable]
public class EndScreenUnlockable
{
    public string iconName;
    public Sprite icon;
}
