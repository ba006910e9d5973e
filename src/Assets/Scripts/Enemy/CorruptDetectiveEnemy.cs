/*
 * Drives a shotgun enemy with the same cooldown, range and attack flow as the cop. It also mirrors
 * a sprite-origin transform whenever its facing flips. OnEnable seeds a random cooldown, Start
 * records the origin's starting local offset, and Update mirrors that offset to match the facing
 * chosen by the player's side.
 */
using CalveDex.Managers;
using UnityEngine;

public class CorruptDetective : Enemy
{
    [SerializeField] private float _attackRateMultiplier = 0.5f;
    [SerializeField] private Transform _spriteOriginTransform;
    [SerializeField] private ShotgunWeapon _shotgun;
    [SerializeField] private float _attacksInterval;
    [SerializeField] private float _attackDistance;

    private float _attacksIntervalCountdown;

    /// <summary>
    /// Captured once in Start. Update then switches between this offset and its negative.
    /// </summary>
    private Vector3 _spriteOriginStartingLocalPosition;

    protected override void OnEnable()
    {
        // Gives each spawn a random head start between 0 and the full cooldown.
        _attacksIntervalCountdown = Random.Range(0, _data.CalcCooldown());
        base.OnEnable();
    }

    private void Start()
    {
        // This must run before the first Update that faces right. Otherwise the negated offset is
        // zero.
        _spriteOriginStartingLocalPosition = _spriteOriginTransform.localPosition;
    }

    protected override void Update()
    {
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
        {
            return;
        }

        if (_isDead)
        {
            Animator.SetTrigger("takeDamage");
            return;
        }

        base.Update();

        bool isRunning = !IsIdle;
        Animator.SetBool("isRunning", isRunning);

        if (PlayerRef.GetPlayerPosition().x > transform.position.x)
        {
            // Negates the whole vector, so an origin at (0.2, 0.5) moves to (-0.2, -0.5) while the
            // sprite faces right.
            _spriteOriginTransform.localPosition = -_spriteOriginStartingLocalPosition;
            SpriteRenderer.flipX = true;
        }
        else if (PlayerRef.GetPlayerPosition().x < transform.position.x)
        {
            _spriteOriginTransform.localPosition = _spriteOriginStartingLocalPosition;
            SpriteRenderer.flipX = false;
        }
    }

    public override void Attack()
    {
        base.Attack();

        Animator.SetTrigger("attack");
        StopRunning(1f);

        _attacksIntervalCountdown = 0;
    }

    protected override bool CanAttack()
    {
        // The timer grows on every call, even when the check fails. With the default multiplier
        // 0.5 and a cooldown of 2, the first attack comes after 4 seconds of calls.
        _attacksIntervalCountdown += Time.deltaTime * _attackRateMultiplier;
        return !_isDead
            && _attacksIntervalCountdown >= Data.CalcCooldown()
            && Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition()) < _attackDistance;
    }

    public void FireGun()
    {
        Vector2 aim = PlayerRef.GetPlayerPosition() - CenterPosition;
        // Aims only by the player's side, so each shot goes straight left or right.
        _shotgun.SetAim(aim.x >= 0 ? Vector2.right : Vector2.left);
        _shotgun.Fire(_data);
    }
}
