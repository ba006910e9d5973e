using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A money bag dropped by a defeated enemy (or given as a reward). The player picks it up by touching it and earns
/// its coins, raised by the player's Money Gain. It flies to the player when the loot is magnetized, or to whatever
/// carries it (the Winged Plunder bats).
/// </summary>
public class MoneyBags : MonoBehaviour
{
    [SerializeField, Header("Events")]
    private UnityEvent _onCollected;
    [SerializeField]
    private UnityEvent _onSpawned;

    public UnityEvent<MoneyBags> _onAfterCollected = new UnityEvent<MoneyBags>();

    [Header("Asset Dependencies")]
    [SerializeField] private GameObject _takenVfx;

    [Header("Settings")]
    [SerializeField, Min(0f)] private float _moveTowardsPlayerSpeed = 20f;

    private int _moneyValue;
    private bool _isCollected;
    private bool _isMovingTowardsPlayer;
    private Transform _playerTransform;

    private void OnEnable()
    {
        _isCollected = false;
        _isMovingTowardsPlayer = false;
        _onSpawned?.Invoke();

        if (LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.Cleared)
        {
            MoveTowardsPlayer(CharacterController.Services.transform);
        }
    }

    private void Update()
    {
        if (!_isMovingTowardsPlayer || _playerTransform == null)
        {
            return;
        }

        Vector3 targetPosition = _playerTransform.position;
        targetPosition.z = transform.position.z;
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, _moveTowardsPlayerSpeed * Time.deltaTime);
    }

    public void SetMoneyValue(int moneyValue)
    {
        _moneyValue = moneyValue;
    }

    /// <summary>
    /// Makes the bag follow the given transform: the player, or what carries the bag back to the player.
    /// </summary>
    public void MoveTowardsPlayer(Transform pTransform)
    {
        _playerTransform = pTransform;
        _isMovingTowardsPlayer = true;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        TryCollectByPlayer(other);
    }

    private void TryCollectByPlayer(Collider2D other)
    {
        if (_isCollected)
        {
            return;
        }

        if (!GameplayManager.Services.IsAlive)
        {
            return;
        }

        var state = GameplayManager.Services.GameState;
        if (state != GameplayManager.GameplayState.Playing && state != GameplayManager.GameplayState.GameOver)
        {
            return;
        }

        if (!other.gameObject.tag.Equals("Player"))
        {
            return;
        }

        Collect();
    }

    private void Collect()
    {
        _isCollected = true;

        GameplayManager.Services.AddCoins(Mathf.RoundToInt(_moneyValue * GameplayManager.Services.PlayerMoneyGain));
        CurrentRunTransientData.Get().moneyBagsCollected.Value++;

        if (_takenVfx)
        {
            Instantiate(_takenVfx, transform.position, Quaternion.identity);
        }

        _onCollected?.Invoke();
        _onAfterCollected?.Invoke(this);

        gameObject.SetActive(false);
    }
}
