/*
 * A hazard projectile that bounces inside a room's rectangle and damages the player while touching
 * them. The spawner calls Initialize right after instantiation to store the room bounds and set
 * the starting velocity. Each FixedUpdate first reflects the velocity off any room edge the
 * collider has crossed, then applies damage if the player is in the trigger. The trigger enter and
 * exit callbacks toggle that damage flag. DestroySelf waits an optional delay, raises the end
 * event and destroys the object.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class HazardRoom_RollingFireball : MonoBehaviour
{
  [Header("Local Dependencies")]
  [SerializeField] private Rigidbody2D _rigidbody2D;
  [SerializeField] private Collider2D _collider2D;

  [Header("Events")]
  [SerializeField] private UnityEvent _onStart;
  [SerializeField] private UnityEvent _onCCFlipDirection;
  [SerializeField] private UnityEvent _onCCWFlipDirection;
  [SerializeField] private UnityEvent _onEnd;

  [Header("Settings")]
  [SerializeField, Min(0f)] private float _destroySelfDelayDuration = 1f;
  [SerializeField, Min(0f)] private float _damage = 10f;

  /// <summary>
  /// Until Initialize runs, this holds a zero-size box at the origin, so Initialize must come
  /// before the first FixedUpdate.
  /// </summary>
  private Bounds _currentRoomBounds;
  private bool _isDealingDamageToPlayer;

  public void Initialize(RoomSegments currentRoom, Vector2 startVelocity)
  {
    // Bounds is a struct, so the room rectangle is copied once here and not updated later.
    _currentRoomBounds = currentRoom.GetRoomBounds();
    _rigidbody2D.velocity = startVelocity;
  }

  private void Start()
  {
    _onStart.Invoke();
  }

  private void FixedUpdate()
  {
    UpdateMovement();
    UpdateDamageDealing();
  }

  private void UpdateMovement()
  {
    // Calculate this every fixed update call just to be safe
    Bounds ballBounds = _collider2D.bounds;
    Bounds roomBounds = _currentRoomBounds;
    Vector2 ballCenter = ballBounds.center;
    Vector2 ballExtents = ballBounds.extents;
    Vector2 roomCenter = roomBounds.center;
    Vector2 roomExtents = roomBounds.extents;

    // Standard Collision Check
    float RIGHT_X = ballCenter.x + ballExtents.x;
    float LEFT_X = ballCenter.x - ballExtents.x;
    float TOP_Y = ballCenter.y + ballExtents.y;
    float BOTTOM_Y = ballCenter.y - ballExtents.y;
    float ROOM_RIGHT_X = roomCenter.x + roomExtents.x;
    float ROOM_LEFT_X = roomCenter.x - roomExtents.x;
    float ROOM_TOP_Y = roomCenter.y + roomExtents.y;
    float ROOM_BOTTOM_Y = roomCenter.y - roomExtents.y;

    // Flip when hitting the edge
    if (RIGHT_X > ROOM_RIGHT_X)
    {
      // Move Left
      _rigidbody2D.velocity = _rigidbody2D.velocity.Set(x: Mathf.Abs(_rigidbody2D.velocity.x) * -1f);
      _onCCWFlipDirection.Invoke();
    }

    if (LEFT_X < ROOM_LEFT_X)
    {
      // Move Right
      _rigidbody2D.velocity = _rigidbody2D.velocity.Set(x: Mathf.Abs(_rigidbody2D.velocity.x));
      _onCCFlipDirection.Invoke();
    }

    if (TOP_Y > ROOM_TOP_Y)
    {
      // Move Down
      _rigidbody2D.velocity = _rigidbody2D.velocity.Set(y: Mathf.Abs(_rigidbody2D.velocity.y) * -1f);
      _onCCWFlipDirection.Invoke();
    }

    if (BOTTOM_Y < ROOM_BOTTOM_Y)
    {
      // Move Up
      _rigidbody2D.velocity = _rigidbody2D.velocity.Set(y: Mathf.Abs(_rigidbody2D.velocity.y));
      _onCCFlipDirection.Invoke();
    }
  }

  private void UpdateDamageDealing()
  {
    // ReduceHp is called on every physics step while the player overlaps: at a 0.02 s fixed
    // timestep that is 50 calls per second, each with _damage.
    if (!_isDealingDamageToPlayer)
    {
      return;
    }

    GameplayManager.Services.ReduceHp(_damage, true, false, DamageType.Contact);
  }

  public void DestroySelf()
  {
    StartCoroutine(Co_DestroySelf());
  }

  private IEnumerator Co_DestroySelf()
  {
    // For a zero delay nothing is yielded, so _onEnd and Destroy run inside the DestroySelf call
    // itself.
    if (_destroySelfDelayDuration > Mathf.Epsilon)
    {
      yield return new WaitForSeconds(_destroySelfDelayDuration);
    }

    _onEnd.Invoke();

    Destroy(gameObject);
  }

  private void OnTriggerEnter2D(Collider2D other)
  {
    // Only colliders whose object carries a CharacterController count; any other trigger contact
    // leaves the flag unchanged.
    CharacterController character = other.GetComponent<CharacterController>();
    if (character == null)
    {
      return;
    }

    _isDealingDamageToPlayer = true;
  }

  private void OnTriggerExit2D(Collider2D other)
  {
    CharacterController character = other.GetComponent<CharacterController>();
    if (character == null)
    {
      return;
    }

    _isDealingDamageToPlayer = false;
  }

  /// <summary>
  /// In the editor, missing references are filled from this GameObject, and references already set
  /// by hand are kept.
  /// </summary>
  private void OnValidate()
  {
    if (_rigidbody2D == null)
    {
      _rigidbody2D = GetComponent<Rigidbody2D>();
    }

    if (_collider2D == null)
    {
      _collider2D = GetComponent<Collider2D>();
    }
  }
}
