using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An EXP bug dropped by a defeated enemy (small, or big above the manager's value threshold). The player eats it
/// by touching it and gains its EXP. Pooled by the CollectiblesManager, which keeps the live ones in a list to cap
/// their count and to magnetize them to the player when a room is cleared.
/// </summary>
public class ExpBugs : MonoBehaviour
{
    #region Inspector Assets and Settings

    [Header("Magnetize Settings")]
    [SerializeField, Min(0f)] private float _magnetizeStartSpeed = 5f;
    [SerializeField, Min(0f)] private float _magnetizeAcceleration = 40f;

    [Header("Events")]
    [SerializeField] private UnityEvent _onCollected;

    #endregion

    private float _expValue;
    private bool _isBig;
    private bool _isCollected;

    private Transform _magnetizeTarget;
    private float _magnetizeSpeed;

    public float ExpValue => _expValue;

    #region Unity Lifecycle

    private void OnEnable()
    {
        _isCollected = false;
        _magnetizeTarget = null;

        CollectiblesManager.Services.AddAliveExpBug(this);

        // Dropped after the room was cleared: nothing left to fight, so it comes straight to the player
        if (LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.Cleared)
        {
            MagnetizeTo(CharacterController.Services.transform);
        }
    }

    private void OnDisable()
    {
        if (CollectiblesManager.Services != null)
        {
            CollectiblesManager.Services.RemoveAliveExpBug(this);
        }
    }

    private void Update()
    {
        if (_isCollected || _magnetizeTarget == null) return;

        _magnetizeSpeed += _magnetizeAcceleration * Time.deltaTime;

        Vector3 targetPosition = _magnetizeTarget.position;
        targetPosition.z = transform.position.z;
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, _magnetizeSpeed * Time.deltaTime);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        TryCollectByPlayer(other);
    }

    #endregion

    /// <summary>
    /// Sets the EXP this bug gives; <paramref name="isBig"/> counts it as a big EXP bug when eaten.
    /// </summary>
    public void SetExpBugValues(float expValue, bool isBig)
    {
        _expValue = expValue;
        _isBig = isBig;
    }

    /// <summary>
    /// Makes the bug fly, faster and faster, to the target until the player eats it.
    /// </summary>
    public void MagnetizeTo(Transform target)
    {
        if (_magnetizeTarget == null)
        {
            _magnetizeSpeed = _magnetizeStartSpeed;
        }

        _magnetizeTarget = target;
    }

    /// <summary>
    /// Removes the bug without giving its EXP: the limit of live EXP bugs was reached and its value went to a newer bug.
    /// </summary>
    public void DisableFromExpBugLimit()
    {
        gameObject.SetActive(false);
    }

    #region Collection Logic

    private void TryCollectByPlayer(Collider2D other)
    {
        if (_isCollected) return;

        if (!GameplayManager.Services.IsAlive) return;

        var state = GameplayManager.Services.GameState;
        if (state != GameplayManager.GameplayState.Playing && state != GameplayManager.GameplayState.GameOver) return;

        if (!other.gameObject.tag.Equals("Player")) return;

        Collect();
    }

    private void Collect()
    {
        _isCollected = true;

        GameplayManager.Services.AddExp(_expValue);
        CurrentRunTransientData.Get().AddExpPickedUp(_isBig);

        _onCollected?.Invoke();

        gameObject.SetActive(false);
    }

    #endregion
}
