/*
 * Runs the endless-mode win screen. OnWin sets the targets from the room count, the coins earned
 * and the summed kill counts, and picks the character portrait. Update then counts waves, coins
 * and enemies one after another, each padded to ten digits. Submit or Return leaves for the
 * results screen.
 */
using System.Linq;
using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class WinScreenManager_EndlessMode : MonoBehaviour
{
    public float moneyCollectInterval = 0.2f;
    public TextMeshProUGUI _waveText;
    public TextMeshProUGUI _coinsText;
    public TextMeshProUGUI _enemyText;
    public SFXClip moneyCollectSfxClip;
    public Image PortraitImage;

    private int wavesToCount;
    private int coinsToCount;
    private int enemiesToCount;

    private float waveCounter;
    private float coinCounter;
    private float enemyCounter;

    private bool hasChangedScene;

    /// <summary>
    /// Waves and enemies count at fixed rates. OnWin resets the coin rate so coins take about two
    /// seconds.
    /// </summary>
    private float waveSpeedMultiplier = 200f;
    private float coinSpeedMultiplier = 800f;
    private float enemySpeedMultiplier = 400f;

    private CharacterControls UIControls => InputManager.Instance.PInput;

    private bool startWaveCount;
    private bool startCoinsCount;
    private bool startEnemyCount;

    private float moneyCollectLastPlayedTimestamp;

    private void OnEnable()
    {
        UIControls.UI.Submit.performed += Submit_performed;
    }

    private void OnDisable()
    {
        UIControls.UI.Submit.performed -= Submit_performed;
    }

    public void OnWin()
    {
        hasChangedScene = false;

        waveCounter = 0;
        coinCounter = 0;
        enemyCounter = 0;

        wavesToCount = LevelManager.Services.RoomCount;
        coinsToCount = CurrentRunTransientData.Get().coinsEarned;
        // Sums the kill counts across every entry, giving the total enemies killed.
        enemiesToCount = CurrentRunTransientData.Get().enemiesKilledCount.Values.Sum();

        coinSpeedMultiplier = coinsToCount * .5f;

        startWaveCount = true;
        startCoinsCount = true;
        startEnemyCount = true;
        // MinValue makes the first coin frame play the tick sound at once.
        moneyCollectLastPlayedTimestamp = float.MinValue;

        var costumeIndex = GameplayManager.CurrentCharacterData.costumeIndex;
        // Costume 0 uses the character's endless portrait. Any other index uses that costume's
        // shop icon from CharacterCostume.
        PortraitImage.sprite = costumeIndex == 0 ? GameplayManager.CurrentCharacterData.EndlessPortraitSprite : GameplayManager.CurrentCharacterData.CharacterCostume[costumeIndex].ShopIcon;

        AudioManager.Services.PlaySfx("LevelUp", AudioManager.Services.UISoundEffectsList);
    }

    private void Update()
    {
        // The else-if chain runs one counter at a time: waves first, then coins, then enemies.
        if (startWaveCount)
        {
            // The counter is incremented before the comparison, so a small target can finish on
            // the first frame.
            waveCounter += Time.deltaTime * waveSpeedMultiplier;
            if (waveCounter < wavesToCount)
            {
                // The ten-zero format pads to ten digits, so 42 shows as 0000000042.
                _waveText.text = ((int)waveCounter).ToString("0000000000");
            }
            else
            {
                _waveText.text = wavesToCount.ToString("0000000000");
                startWaveCount = false;
            }
        }
        else if (startCoinsCount)
        {
            if (coinCounter < coinsToCount)
            {
                if (Time.time > moneyCollectLastPlayedTimestamp + moneyCollectInterval)
                {
                    moneyCollectLastPlayedTimestamp = Time.time;
                    AudioManager.Services.PlaySfx(moneyCollectSfxClip);
                }

                coinCounter += (Time.deltaTime * coinSpeedMultiplier);
                _coinsText.text = ((int)coinCounter).ToString("0000000000");
            }
            else
            {
                _coinsText.text = coinsToCount.ToString("0000000000");
                startCoinsCount = false;
            }
        }
        else if (startEnemyCount)
        {
            // Enemies tick at 400 per second, so 2000 kills take about five seconds.
            enemyCounter += Time.deltaTime * enemySpeedMultiplier;
            if (enemyCounter < enemiesToCount)
            {
                _enemyText.text = ((int)enemyCounter).ToString("0000000000");
            }
            else
            {
                _enemyText.text = enemiesToCount.ToString("0000000000");
                startEnemyCount = false;
            }
        }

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
        // This guard stops a second results screen when Return and Submit arrive together.
        if (hasChangedScene) return;
        hasChangedScene = true;
        AudioManager.Services.PlaySfx("Achievement", AudioManager.Services.UISoundEffectsList);
        var screen = Instantiate(UtilityManager.Services.resultsScreenObject);
        screen.GetComponent<ResultsScreenManager>().OpenResultsScreen();
        Destroy(gameObject);
    }
}
