using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A power-up bug (Firefly, Egghead, Bloodsucker, Grasshopper, Black Butterfly, Ladybug, Kissing Bug, Rare Bug).
/// The player eats it by touching it: its power-up takes effect and the run counts it.
/// </summary>
public class PowerUpCollectible : BugCollectible
{
    #region Inspector Assets and Settings

    [Header("Data")]
    [SerializeField] private PowerUps _powerUpData;

    [Header("Asset Dependencies")]
    [SerializeField] private GameObject _takenVfx;

    [Header("Events")]
    [SerializeField] private UnityEvent _onCollected;

    #endregion

    /// <summary>
    /// Set by the CollectiblesManager when it hands this bug out as a rolled power-up drop; cleared when the bug
    /// leaves the level (eaten or returned to its pool).
    /// </summary>
    public bool AlreadySpawned { get; set; }

    #region Unity Lifecycle

    private void OnDisable()
    {
        AlreadySpawned = false;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (_isCollected) return;

        var gameState = GameplayManager.Services.GameState;
        if (gameState != GameplayManager.GameplayState.Playing
            && gameState != GameplayManager.GameplayState.GameOver)
        {
            return;
        }

        if (col.gameObject.tag.Equals("Player"))
        {
            Collect();
        }
    }

    #endregion

    #region Collection Logic

    private void Collect()
    {
        _isCollected = true;

        ApplyPowerUp();

        PowerUpID powerUpId = _powerUpData.powerUpId;
        CurrentRunTransientData.Get().AddPowerUpPickedUp(powerUpId);
        GameplayManager.GetPlayerPersistenceStats().SetPowerUpDiscover(powerUpId);

        if (_takenVfx)
        {
            Instantiate(_takenVfx, transform.position, Quaternion.identity);
        }

        _onCollected?.Invoke();

        gameObject.SetActive(false);
    }

    private void ApplyPowerUp()
    {
        GameplayManager gameplayManager = GameplayManager.Services;

        switch (_powerUpData.powerUpId)
        {
            case PowerUpID.FIREFLY:
                CurrentRunTransientData.Get().firefliesConsumed.Value++;
                gameplayManager.ApplyStatus(StatusType.Firefly);
                break;
            case PowerUpID.EGGHEAD:
                CurrentRunTransientData.Get().eggheadsConsumed.Value++;
                gameplayManager.ApplyStatus(StatusType.Egghead);
                break;
            case PowerUpID.BLOODSUCKER:
                gameplayManager.ApplyStatus(StatusType.Bloodsucker);
                break;
            case PowerUpID.GRASSHOPPER:
                gameplayManager.ApplyStatus(StatusType.Grasshopper);
                break;
            case PowerUpID.BLACKBUTTERFLY:
                gameplayManager.ApplyStatus(StatusType.BlackButterfly);
                break;
            case PowerUpID.LADYBUG:
                gameplayManager.ApplyStatus(StatusType.Ladybug);
                break;
            case PowerUpID.KISSINGBUG:
                // Effect: HP restored outright; BonusEffect: share of the missing HP restored on top
                float missingHp = gameplayManager.PlayerMaxHealth - gameplayManager.CurrentHP;
                gameplayManager.AddHp(_powerUpData.Effect + missingHp * _powerUpData.BonusEffect);
                break;
            case PowerUpID.RAREBUG:
                // Permanently raises one of the character's stats, and applies it to this run at once
                RareBugData rareBugData = GameplayManager.CurrentCharacterData.RareBugData;
                rareBugData.ObtainRareBug(rareBugData.RandomizedRareBugStatsID());
                gameplayManager.AddRareShopUpgrades();
                break;
        }
    }

    #endregion
}
