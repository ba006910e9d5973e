using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Projectile of the OptionalH_Boss_NoxiousBoomerang.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class BoomerangProjectile : MonoBehaviour
{
    /// <summary>
    /// Occurs when projectile returned to the owner.
    /// </summary>
    public UnityEvent OnReachedOwner;

    /// <summary>
    /// Rigidbody used to move the projectile.
    /// </summary>
    [SerializeField]
    private Rigidbody2D _rigidbody2D;

    /// <summary>
    /// Animation curve which determine how projectile speeds up when returning to the owner.
    /// </summary>
    [SerializeField]
    private AnimationCurve _recallAnimationCurve;

    #region Private Variables

    /// <summary>
    /// Speed of the projectile when launched.
    /// </summary>
    [SerializeField]
    private float _speed = 5.0f;

    /// <summary>
    /// Deceleration of the projectile when the projectile is launched.
    /// </summary>
    [SerializeField]
    private float _deceleration = 5.0f;

    /// <summary>
    /// Duration of the return to owner motion.
    /// </summary>
    [SerializeField]
    private float _recallDuration = 2.0f;

    /// <summary>
    /// Owner of the projectile.
    /// </summary>
    private Transform _owner;

    /// <summary>
    /// True when projectile is going back to the owner.
    /// </summary>
    private bool _recalled;

    /// <summary>
    /// True when projectile return to the owner.
    /// </summary>
    private bool _returned;

    /// <summary>
    /// Time elapsed while returning to the owner.
    /// </summary>
    private float _currentTime;
    #endregion

    /// <summary>
    /// Try to find the rigidbody2D of the projectile.
    /// </summary>
    private void OnValidate()
    {
        // Editor-time fill-in only; OnValidate does not run in builds.
        if (_rigidbody2D == null)
        {
            _rigidbody2D = GetComponent<Rigidbody2D>();
        }
    }

    /// <summary>
    /// Set the owner of the projectile. The projeectile will return to this transform when Recall() is called.
    /// </summary>
    /// <param name="owner">Owner of the projectile.</param>
    public void SetOwner(Transform owner)
    {
        _owner = owner;
    }

    /// <summary>
    /// Launch the projectile to a specified direction with the speed specified in the inspector.
    /// </summary>
    /// <param name="aim">Direction to launch the projectile.</param>
    public void LaunchProjectile(Vector2 aim)
    {
        // Clears both flags so FixedUpdate goes back to decelerating after a launch.
        _recalled = false;
        _returned = false;
        // aim is not normalized, so its length scales the speed. An aim of length 2 with _speed 5
        // gives 10.
        _rigidbody2D.velocity = aim * _speed;
    }

    private void FixedUpdate()
    {
        // Once returned, the projectile stops reacting in the physics step and its velocity is
        // left as it was.
        if (_returned)
        {
            return;
        }

        if (_recalled)
        {
            MoveBackToOwner();
            return;
        }

        Decelerate();
    }

    /// <summary>
    /// Order the projectile to go back to its owner.
    /// </summary>
    public void Recall()
    {
        // MoveBackToOwner reads _owner.position, so SetOwner must be called before recalling.
        _recalled = true;
    }

    /// <summary>
    /// Reduce the speed of the projectile.
    /// </summary>
    private void Decelerate()
    {
        // Lerp clamps t to 1. With _deceleration 5 and a 0.02 step, each step keeps 90% of the
        // velocity. A product of 1 or more stops it at once.
        _rigidbody2D.velocity = Vector2.Lerp(_rigidbody2D.velocity, Vector2.zero, _deceleration * Time.fixedDeltaTime);
    }

    /// <summary>
    /// Move the projectile back to its owner.
    /// </summary>
    private void MoveBackToOwner()
    {
        _currentTime += Time.fixedDeltaTime;
        // With _recallDuration 2 and a 0.02 step, the return takes 100 physics steps.
        float recallDurationNormalized = _currentTime / _recallDuration;

        // _returned blocks later steps, so OnReachedOwner fires once per recall. The last step
        // does not move the body.
        if (recallDurationNormalized >= 1)
        {
            _returned = true;
            OnReachedOwner?.Invoke();
            return;
        }

        float curveValue = _recallAnimationCurve.Evaluate(recallDurationNormalized);
        // Lerps from the current position each step, so the curve value is a fraction of the
        // remaining distance. A value of 1 snaps onto the owner.
        Vector2 movePosition = Vector2.Lerp(transform.position, _owner.position, curveValue);
        _rigidbody2D.MovePosition(movePosition);
    }
}
