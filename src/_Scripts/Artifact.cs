/*
 * A collectible that flies toward the player once its room is cleared. It is collected when a
 * Player-tagged collider touches it while the player is alive and the game is Playing or GameOver.
 * Collecting counts the artifact in the run, adds its coin value, removes it from
 * CollectiblesManager, spawns the taken effect, fires both events and disables the object.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

public class Artifact : MonoBehaviour
{
    [SerializeField, Header("Events")]
    private UnityEvent _onCollected;
    [SerializeField]
    private UnityEvent _onSpawned;

    /// <summary>
    /// Fired after _onCollected, with this artifact as the argument.
    /// </summary>
    public UnityEvent<Artifact> _onAfterCollected;

    public ArtifactData artifactData;
    public GameObject takenVfx;
    public GameObject idleVfx;

    private void Start() {
        if (idleVfx) {
            // The idle effect is parented to the artifact, so it follows the artifact as it moves.
            Instantiate(idleVfx, transform);
        }
    }

    bool _isMovingTowardsPlayer;
    Transform _playerTransform;

    private void OnEnable() {
        // Homing is reset on every enable. If the room is already cleared, homing starts at once.
        _isMovingTowardsPlayer = false;
        _onSpawned?.Invoke();
        if (LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.Cleared) {
            MoveTowardsPlayer(CharacterController.Services.transform);
        }
    }

    void Update() {
        if (!_isMovingTowardsPlayer) {
            return;
        }
        // Fetches the player transform again if the stored one was lost.
        if (_playerTransform == null) _playerTransform = CharacterController.Services.transform;
        if (_playerTransform) {
            // Moves at 20 units per second. MoveTowards stops exactly on the target instead of
            // overshooting it.
            transform.position = Vector3.MoveTowards(transform.position, _playerTransform.position, 20f * Time.deltaTime);
        }
    }

    public void MoveTowardsPlayer(Transform pTransform) {
        _playerTransform = pTransform;
        _isMovingTowardsPlayer = true;
    }

    public void StopMoving() {
        _isMovingTowardsPlayer = false;
    }

    /// <summary>
    /// Uses Stay rather than Enter, so an artifact already overlapping the player is picked up as
    /// soon as the state checks start to pass.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other) {
        TryCollectByPlayer(other);
    }

    void TryCollectByPlayer(Collider2D other) {
        if (!GameplayManager.Services.IsAlive) {
            return;
        }

        var state = GameplayManager.Services.GameState;
        // GameOver is allowed as well, so contact still collects after the game ends as long as
        // the player is alive.
        if (state != GameplayManager.GameplayState.Playing && state != GameplayManager.GameplayState.GameOver) {
            return;
        }

        if (!other.gameObject.tag.Equals("Player")) {
            return;
        }

        Collect();
    }

    void Collect() {
        // Rewards are granted first and the effects second, and the object is disabled last, which
        // stops further trigger callbacks.
        OnCollect();

        PlayFeedbacks();

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Virtual, so a subclass can replace what collection grants.
    /// </summary>
    protected virtual void OnCollect() {
        CurrentRunTransientData.Get().artifactsCollected.Value++;
        GameplayManager.Services.AddCoins(artifactData.currencyValue);

        CollectiblesManager.Services.RemoveArtifact(this);
    }

    IEnumerator DelayDestroy()
    {
        yield return new WaitForSeconds(0.1f);
        Destroy(this.gameObject);
    }

    private void PlayFeedbacks()
    {
        if (takenVfx)
        {
            Instantiate(takenVfx, transform.position, Quaternion.identity);
        }

        _onCollected?.Invoke();
        _onAfterCollected?.Invoke(this);
    }
    
}
