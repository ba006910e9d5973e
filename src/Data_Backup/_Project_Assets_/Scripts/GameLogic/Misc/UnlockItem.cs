using TMPro;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base class for collectible unlock items that are picked up by the player.
/// </summary>
[DisallowMultipleComponent]
public abstract class UnlockItem : MonoBehaviour
{
    #region Inspector Assets and Settings

    [Header("Asset Dependencies")]
    [SerializeField] private GameObject _takenVfx;

    [SerializeField] private GameObject _idleVfx;

    [Header("Events")]
    [SerializeField] private UnityEvent _onSpawned;
    [SerializeField] private UnityEvent _onCollected;

    #endregion

    #region Abstract Methods

    /// <summary>
    /// Defines what happens when the item is collected.
    /// </summary>
    protected abstract void OnCollect();

    #endregion

    #region Unity Lifecycle

    /// <summary>
    /// The idle effect is parented to the item, so it is destroyed along with it.
    /// </summary>
    private void Start()
    {
        //Spawn item's idle state vfx to represent the item
        if (_idleVfx)
        {
            Instantiate(_idleVfx, transform);
        }

        _onSpawned?.Invoke();
    }

    #endregion

    #region Collection Logic

    /// <summary>
    /// OnCollect runs before the effects and the event, and the item is destroyed last. The taken
    /// effect is spawned unparented at the item's position so it outlives the item. Pickup only
    /// works in the Playing and GameOver states.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D col)
    {
        GameplayManager.GameplayState gameState = GameplayManager.Services.GameState;
        
        // Only allow collection during certain gameplay states
        if (gameState != GameplayManager.GameplayState.Playing && gameState != GameplayManager.GameplayState.GameOver) { return; }

        
        if (col.gameObject.tag.Equals("Player"))
        {
            OnCollect();

            if (_takenVfx)
                Instantiate(_takenVfx, transform.position, Quaternion.identity);

            _onCollected?.Invoke();

            Destroy(gameObject);
        }
    }

    #endregion
}
