/*
 * Controls a gate on one side of a room. Initialize sizes its trigger and its two stretchable end
 * pieces, Show turns it into a visible solid barrier, and DestroySelf opens it. While the room is
 * cleared, a player who touches the gate is pushed through by override movement. Once the player
 * has left the trigger and more than 0.4 seconds have passed since entering, ResolveExitGate
 * closes the gates behind, returns control, marks the room not cleared and starts the level timer.
 * The gate just passed is stored as PrevRoomGate and ignores the player until another gate takes
 * that role.
 */
using UnityEngine;
using UnityEngine.Events;
using CalveDex.Managers;

public class RoomGate : MonoBehaviour {
    #region Classes and Enums
    public enum GateDirection {
        Top, Bottom, Right, Left
    }
    #endregion

    #region Serialize Fields
    [SerializeField]
    [Header("Local Objects")]
    private Animator _animator;
    [SerializeField]
    private BoxCollider2D _boxCollider2D;
    [SerializeField]
    private PlatformEffector2D _platformEffector2D;
    [SerializeField]
    private GameObject _visualsGameObject;
    [SerializeField]
    private SpriteRenderer _botLeftLoopSpriteRenderer;
    [SerializeField]
    private SpriteRenderer _topRightLoopSpriteRenderer;

    [SerializeField]
    [Header("Settings")]
    private float _centerPieceSize = 0.5f;

    [SerializeField]
    [Header("Events")]
    private UnityEvent _onClose;
    [SerializeField]
    private UnityEvent _onOpen;
    #endregion

    #region Private Fields
    /// <summary>
    /// Hashed once so SetBool skips a string lookup on each call.
    /// </summary>
    private static readonly int IS_DESTROYED = Animator.StringToHash("IsDestroyed");

    [HideInInspector]
    public RoomSegments _roomSegment;
    private GateDirection _direction;

    /// <summary>
    /// _isDestroyed turns off all trigger handling; _enteredGate drives the timer in Update,
    /// _exitedGate arms the resolution, and _currentTime counts seconds since entry.
    /// ResolveExitGate resets the last three.
    /// </summary>
    private bool _isDestroyed;
    private float _currentTime;
    private bool _enteredGate;
    private bool _exitedGate;
    #endregion

    #region Initialization
    /// <summary>
    /// Leaves the gate hidden and as a trigger so the player can pass while the room is open. The
    /// offset is added to the current local position, so a second call moves the gate again.
    /// </summary>
    public void Initialize(RoomSegments roomSegment, in Vector2 size, in Vector2 offset, float platformEffectorOffset, GateDirection direction) {
        _roomSegment = roomSegment;
        transform.localPosition += (Vector3)offset;

        _boxCollider2D.size = size;
        _boxCollider2D.enabled = true;
        _boxCollider2D.isTrigger = true;

        _platformEffector2D.rotationalOffset = platformEffectorOffset;

        _visualsGameObject.SetActive(false);

        _direction = direction;
        // Side gates span the height, so the end pieces are laid out along y; top and bottom gates
        // span the width along x. Example: size.y = 4 gives value 2, putting the bottom piece at y
        // = -2 and the top at y = 2, each stretched to 2 - 0.5 = 1.5 with the default center
        // piece.
        if (_direction == GateDirection.Left || _direction == GateDirection.Right) {
            float value = size.y * 0.5f;

            Transform botTransform = _botLeftLoopSpriteRenderer.transform;
            Vector3 botPosition = botTransform.localPosition;
            Vector2 botSize = _botLeftLoopSpriteRenderer.size;

            botPosition.y = -value;
            botTransform.localPosition = botPosition;
            botSize.y = value - _centerPieceSize;
            _botLeftLoopSpriteRenderer.size = botSize;

            Transform topTransform = _topRightLoopSpriteRenderer.transform;
            Vector3 topPosition = topTransform.localPosition;
            Vector2 topSize = _topRightLoopSpriteRenderer.size;

            topPosition.y = value;
            topTransform.localPosition = topPosition;
            topSize.y = value - _centerPieceSize;
            _topRightLoopSpriteRenderer.size = topSize;
        }
        else {
            float value = size.x * 0.5f;

            Transform botTransform = _botLeftLoopSpriteRenderer.transform;
            Vector3 botPosition = botTransform.localPosition;
            Vector2 botSize = _botLeftLoopSpriteRenderer.size;

            botPosition.x = -value;
            botTransform.localPosition = botPosition;
            botSize.x = value - _centerPieceSize;
            _botLeftLoopSpriteRenderer.size = botSize;

            Transform topTransform = _topRightLoopSpriteRenderer.transform;
            Vector3 topPosition = topTransform.localPosition;
            Vector2 topSize = _topRightLoopSpriteRenderer.size;

            topPosition.x = value;
            topTransform.localPosition = topPosition;
            topSize.x = value - _centerPieceSize;
            _topRightLoopSpriteRenderer.size = topSize;
        }
    }
    #endregion

    /// <summary>
    /// Turning off isTrigger makes the collider block the player instead of reporting overlaps.
    /// </summary>
    public void Show() {
        _visualsGameObject.SetActive(true);
        _boxCollider2D.isTrigger = false;
    }

    /// <summary>
    /// Disabling the collider stops both trigger callbacks, and _isDestroyed also makes them return
    /// early.
    /// </summary>
    public void DestroySelf() {
        _isDestroyed = true;
        _animator.SetBool(IS_DESTROYED, true);
        _boxCollider2D.enabled = false;
        _onOpen?.Invoke();
    }

    public void ResolveExitGate() {
        // Runs on the gate just passed: its room shows all its gates behind the player, and the
        // previous room's pathfinding data is unloaded.
        _roomSegment.ShowGates();
        _onClose?.Invoke();
        CharacterController.Services.DisableOverrideMovement();
        LevelManager.Services.RoomClearStatus = LevelManager.RoomStatus.NotCleared;
        LevelManager.Services.PreviousRoom.UnloadAStarPathNavMeshData();
        // Recording this gate makes its own trigger handlers ignore the player until a different
        // gate is recorded.
        LevelManager.Services.PrevRoomGate = this;

        LevelManager.Services.StartTimer();

        // Cleared so the gate can run its entry and exit sequence again.
        _enteredGate = false;
        _exitedGate = false;
        _currentTime = 0f;
    }

    #region MonoBehaviour Callbacks
    private void OnTriggerEnter2D(Collider2D col) {
        // Ignored while the room is not cleared, after the gate is destroyed, or for the gate just
        // passed.
        if (LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.NotCleared ||
            _isDestroyed ||
            LevelManager.Services.PrevRoomGate == this) {
            return;
        }

        if (!col.TryGetComponent<CharacterController>(out CharacterController character)) { return; }

        // The push runs opposite the gate's side, so a Top gate drives the player down and a Left
        // gate drives the player right.
        Vector2 destination = _direction switch {
            GateDirection.Top => Vector2.down,
            GateDirection.Bottom => Vector2.up,
            GateDirection.Right => Vector2.left,
            GateDirection.Left => Vector2.right,
            _ => Vector2.zero
        };

        // Room-clear modifiers are removed as the player starts through, before the override
        // movement begins.
        GameplayManager.Services.RemoveRoomClearModifiers();
        character.EnableOverrideMovement(destination, true);
        _enteredGate = true;
    }

    private void OnTriggerExit2D(Collider2D other) {
        if (LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.NotCleared ||
            _isDestroyed ||
            LevelManager.Services.PrevRoomGate == this) {
            return;
        }

        // Only a CharacterController leaving counts; familiars are moved to the player at that
        // moment so they come through too.
        if (other.TryGetComponent<CharacterController>(out CharacterController _)) {
            _exitedGate = true;
            FamiliarManager.Services.TeleportFamiliarsToPlayer();
        }
    }

    private void Update() {
        // Resolution needs both the exit and more than 0.4 seconds since entry. The check runs
        // before the increment, so it fires on the frame after the time first passes 0.4.
        if (_exitedGate && _currentTime > 0.4f) {
            ResolveExitGate();
        }

        if (_enteredGate) {
            _currentTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Fills in any missing reference from the same GameObject when values change in the Inspector.
    /// </summary>
    private void OnValidate() {
        if (_animator == null) {
            _animator = GetComponent<Animator>();
        }

        if (_boxCollider2D == null) {
            _boxCollider2D = GetComponent<BoxCollider2D>();
        }

        if(_platformEffector2D == null) {
            _platformEffector2D = GetComponent<PlatformEffector2D>();
        }
    }
    #endregion
}
