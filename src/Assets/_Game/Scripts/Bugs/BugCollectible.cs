using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// Base of the living bugs the player eats. A bug keeps still until something pulls it: a bug detector
/// (Entomophilia) makes it creep toward the player while it is in range, and <see cref="MoveTowardsPlayer"/>
/// makes it fly to a target. Derived bugs decide what touching the player or the environment does.
/// </summary>
public abstract class BugCollectible : MonoBehaviour
{
    private const string EnvironmentLayerName = "Environment";

    #region Inspector Assets and Settings

    [Header("Local Dependencies")]
    [SerializeField] protected SpriteRenderer _sprite;
    [SerializeField] protected Rigidbody2D _rigidbody2D;
    [SerializeField] protected Animator _animator;
    [SerializeField] protected Collider2D _collider;

    [Header("Asset Dependencies")]
    [SerializeField] private GameObject _splatVfx;

    [Header("Movement")]
    [SerializeField, Min(0f)] private float _approachSpeed = 3f;
    [SerializeField, Min(0f)] private float _moveTowardsPlayerSpeed = 20f;

    #endregion

    protected bool _isCollected;
    private Transform _moveTowardsTarget;

    /// <summary> While true, the bug creeps toward the player (set by the Entomophilia bug detector). </summary>
    public bool ApproachPlayer { get; set; }

    #region Unity Lifecycle

    protected virtual void Awake()
    {
        if (_sprite == null) _sprite = GetComponentInChildren<SpriteRenderer>();
        if (_rigidbody2D == null) _rigidbody2D = GetComponent<Rigidbody2D>();
        if (_animator == null) _animator = GetComponentInChildren<Animator>();
        if (_collider == null) _collider = GetComponent<Collider2D>();
    }

    protected virtual void OnEnable()
    {
        // Pooled bugs come back after being eaten or splatted
        _isCollected = false;
        _moveTowardsTarget = null;
        ApproachPlayer = false;

        _collider.enabled = true;
        _sprite.enabled = true;
        _rigidbody2D.velocity = Vector2.zero;
    }

    private void FixedUpdate()
    {
        if (_isCollected) return;

        _rigidbody2D.velocity = CalcVelocity();
    }

    private void Update()
    {
        if (_isCollected) return;

        UpdateAnimation();
    }

    #endregion

    #region Movement

    /// <summary>
    /// Makes the bug fly to the given transform (the player, or whatever carries it to the player) until it is collected.
    /// </summary>
    public void MoveTowardsPlayer(Transform playerTransform)
    {
        _moveTowardsTarget = playerTransform;
    }

    private Vector2 CalcVelocity()
    {
        if (_moveTowardsTarget != null)
        {
            return CalcVelocityTowards(_moveTowardsTarget.position, _moveTowardsPlayerSpeed);
        }

        if (ApproachPlayer && CharacterController.Services != null)
        {
            return CalcVelocityTowards(CharacterController.Services.transform.position, _approachSpeed);
        }

        return Vector2.zero;
    }

    private Vector2 CalcVelocityTowards(Vector2 targetPosition, float speed)
    {
        // Never overshoot the target within one physics step
        Vector2 toTarget = targetPosition - _rigidbody2D.position;
        return Vector2.ClampMagnitude(toTarget / Time.fixedDeltaTime, speed);
    }

    #endregion

    #region Visuals

    /// <summary>
    /// Faces the sprite toward the horizontal direction of movement (the art faces left).
    /// </summary>
    protected virtual void UpdateAnimation()
    {
        float horizontalVelocity = _rigidbody2D.velocity.x;
        if (Mathf.Abs(horizontalVelocity) > Mathf.Epsilon)
        {
            _sprite.flipX = horizontalVelocity > 0f;
        }
    }

    protected void PlaySplatVisuals()
    {
        if (_splatVfx)
        {
            Instantiate(_splatVfx, transform.position, Quaternion.identity);
        }
    }

    #endregion

    /// <summary>
    /// Whether the object, or one of its parents, is on the Environment layer (walls and props of the room).
    /// </summary>
    protected bool IsGameObjectOrParentsEnvironment(GameObject other)
    {
        int environmentLayer = LayerMask.NameToLayer(EnvironmentLayerName);

        for (Transform current = other.transform; current != null; current = current.parent)
        {
            if (current.gameObject.layer == environmentLayer)
            {
                return true;
            }
        }

        return false;
    }
}
