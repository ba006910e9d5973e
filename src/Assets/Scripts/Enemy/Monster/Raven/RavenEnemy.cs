/*
 * Controls a flying enemy that never attacks. On spawn it drifts in a random unit direction. Each
 * frame it can flip facing at the camera's horizontal edges, and it starts a chase coroutine when
 * the player is within _chaseDistance. While off screen and not heading toward the player, it
 * re-aims toward the player with a random angular spread. Every normal frame ends by writing
 * _desiredVelocity to the rigidbody, so the chase coroutine and ChangeDirection steer only through
 * that field.
 */
using System.Collections;
using CalveDex.Managers;
using Pathfinding;
using UnityEngine;
using Random = UnityEngine.Random;

public class RavenEnemy : Enemy
{
    [Header("Movement Settings")]
    [SerializeField] private float _chaseDistance = 1f;
    [SerializeField] private float _chaseMinimumTime = 3;
    
    private float _attacksIntervalCountdown;
    private Vector2 _desiredVelocity;
    private Coroutine _chaseRoutine;


    protected override void OnEnable()
    {
        _attacksIntervalCountdown = UnityEngine.Random.Range(0, _data.CalcCooldown());
        // Cleared so that ShouldChasePlayer can start a fresh chase after the enemy is enabled
        // again.
        _chaseRoutine = null;
        base.OnEnable();
    }

    public override void OnSpawn()
    {
        base.OnSpawn();
        SetRandomMoveDirection();
    }

    private void SetMoveDirection()
    {
        var playerPosition = CharacterController.Services.GetPlayerPosition();
                    
        if (transform.position.x < playerPosition.x)
        {
            SpriteRenderer.flipX = true;
            IsMovingLeft = false;
        }
        else
        {
            SpriteRenderer.flipX = false;
            IsMovingLeft = true;
        }
    }

    private void SetRandomMoveDirection()
    {
        // A unit vector, so the initial drift speed is 1 regardless of finalSpeed; x <= 0 counts
        // as moving left.
        _desiredVelocity = Random.insideUnitCircle.normalized;
        IsMovingLeft = _desiredVelocity.x <= 0;
        SpriteRenderer.flipX = _desiredVelocity.x > 0;
    }

    protected override void Update()
    {
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            return;

        if (_isDead)
        {
            Animator.SetTrigger("takeDamage");
            return;
        }
        
        // Viewport (0,0) is the bottom-left and (1,1) the top-right corner; within one world unit
        // of either side only IsMovingLeft changes, not the velocity.
        if (transform.position.x < Cam.ViewportToWorldPoint(new Vector3(0,0,Cam.nearClipPlane)).x + 1)
            IsMovingLeft = false;
        else if (transform.position.x > Cam.ViewportToWorldPoint(new Vector3(1, 1, Cam.nearClipPlane)).x - 1)
            IsMovingLeft = true;
        // Facing is updated only while moving horizontally, so a zero x velocity keeps the last
        // facing.
        if (!Mathf.Approximately(Rigidbody2D.velocity.x, 0))
            SpriteRenderer.flipX = Rigidbody2D.velocity.x > 0;
        
        bool isRunning = true;
        Animator.SetBool("isRunning", isRunning);

        // While immobilized, the frame ends here and leaves the rigidbody velocity as it was.
        if (_isImmobilized)
            return;
        if (!_canRun)
        {
            ApplyStoppingFriction();
            return;
        }

        if (ShouldChasePlayer())
        {
            _chaseRoutine = StartCoroutine(Co_ChasePlayer());
        }
        else if (ShouldChangeMovingDirection())
        {
            ChangeDirection();
        }
        Rigidbody2D.velocity = _desiredVelocity;
    }

    public bool ShouldChasePlayer()
    {
        // Only one chase runs at a time, because this returns false while the coroutine handle is
        // set.
        if (_chaseRoutine != null)
            return false;
        
        var distToPlayer = (CharacterController.Services.GetPlayerPosition() - CenterPosition).magnitude;

        return distToPlayer <= _chaseDistance;
    }

    private IEnumerator Co_ChasePlayer()
    {
        var velocity = Vector2.zero;
        var currentTime = 0f;
        do
        {
            velocity = CharacterController.Services.GetPlayerPosition() - CenterPosition;
            _desiredVelocity = velocity.normalized * finalSpeed;
            Rigidbody2D.velocity = Vector2.Lerp(Rigidbody2D.velocity, _desiredVelocity, 0.1f);
            currentTime += Time.deltaTime;
            
            yield return null;
        } while (velocity.magnitude < _chaseDistance || currentTime < _chaseMinimumTime);

        _chaseRoutine = null;
    }

    public bool ShouldChangeMovingDirection()
    {
        // Direction changes happen only while the enemy is off screen.
        if (Renderer.isVisible)
            return false;
        
        var dotResult = Vector2.Dot(Rigidbody2D.velocity, ((Vector2)(CharacterController.Services.GetPlayerPosition() - CenterPosition)).normalized);
        // The velocity is not normalized, so its speed scales the result; a speed of 1 aimed
        // directly away from the player gives -1, which triggers a change.
        return dotResult < 0.5f;
    }

    public void ChangeDirection()
    {
        var viewportPos = Cam.WorldToViewportPoint(CenterPosition);
        var isNearTop = viewportPos.y > 0.9f;
        var isNearBottom = viewportPos.y < 0.1f;
        var isNearLeft = viewportPos.x < 0.2f;
        var isNearRight = viewportPos.x > 0.8f;

        var isNearYEdges = isNearTop || isNearBottom;
        var isNearXEdges = isNearLeft || isNearRight;
        
        var dir = (Vector2)(CharacterController.Services.GetPlayerPosition() - CenterPosition);

        float spread = 0;
        // Near a corner, that is a top or bottom edge together with a left or right edge, the
        // spread narrows to ±15 degrees; otherwise it is ±45.
        if (isNearYEdges && isNearXEdges)
            spread = Random.Range(-15f, 15f);
        else
        {
            spread = Random.Range(-45f, 45f);
        }
        
        _desiredVelocity = RotateDir(dir, spread).normalized * finalSpeed;
    }

    /// <summary>
    /// Rotates counterclockwise for positive degrees: (1,0) rotated by 90 gives (0,1).
    /// </summary>
    private Vector2 RotateDir(Vector2 dir, float _degrees)
    {
        
        var _sin = Mathf.Sin(_degrees * Mathf.Deg2Rad);
        var _cos = Mathf.Cos(_degrees * Mathf.Deg2Rad);
        var tx = dir.x;
        var ty = dir.y;
        dir.x = (_cos * tx) - (_sin * ty);
        dir.y = (_sin * tx) + (_cos * ty);
        return dir;
    }
    
    public override void Attack()
    {
        // No Attack
    }

    /// <summary>
    /// CanAttack always returns false.
    /// </summary>
    protected override bool CanAttack() => false;
}
