/*
 * Makes the boss stand still and fire bullets in a rotating spiral for SpiralFireDuration seconds.
 * Enter disables the hurt reaction, resets the sprite flip and both timers, spawns a swirl effect
 * and plays the attack animation. Execute fires at most one bullet per frame, once a full
 * SpiralFireShootRate interval has built up. Each bullet aims along a direction that turns with
 * the elapsed time.
 */
using UnityEngine;

public class GigaLupusSpiralFiringState : IBossState
{
    private static readonly int FIRING = Animator.StringToHash("firing");
    private static readonly int ATTACK = Animator.StringToHash("attack");

    private const float TAU = Mathf.PI * 2;
    private readonly GigaLupusBoss _gigaLupusBoss;
    private readonly GunWeapon _gunWeapon;
    private readonly Rigidbody2D _rigidbody2D;
    private readonly Animator _animator;

    private float _nextBulletTimer;
    private float _activeTimer;

    public GigaLupusSpiralFiringState(GigaLupusBoss gigaLupusBoss)
    {
        _gigaLupusBoss = gigaLupusBoss;
        _gunWeapon = _gigaLupusBoss.GunWeapon;
        _animator = _gigaLupusBoss.Animator;
        _rigidbody2D = _gigaLupusBoss.Rigidbody2D;
    }

    public void Enter()
    {
        _gigaLupusBoss.ToggleHurtReaction(false);

        _gigaLupusBoss.ResetFlipSprite();

        _activeTimer = 0;
        // Starting the bullet timer at a full interval makes the first Execute fire at once.
        _nextBulletTimer = _gigaLupusBoss.SpiralFireShootRate;
        _rigidbody2D.velocity = Vector2.zero;

        SwirlVFX();

        _gigaLupusBoss.Animator.Play("GigaLupus_Attack");
    }

    public void Execute()
    {
        _nextBulletTimer += Time.deltaTime;
        _activeTimer += Time.deltaTime;

        if (_activeTimer >= _gigaLupusBoss.SpiralFireDuration)
        {
            _gigaLupusBoss.SwitchToNextState();
        }
        else if (_nextBulletTimer >= _gigaLupusBoss.SpiralFireShootRate)
        {
            // SpiralFireRotationSpeed counts turns per second. At time 0 the aim is (-1, 0), so
            // the spiral starts to the left. At speed 0.5 and 0.5 seconds the angle is pi/2,
            // giving aim (0, 1); at 1 second it is pi, giving (1, 0).
            float degrees = TAU * _activeTimer * _gigaLupusBoss.SpiralFireRotationSpeed;
            Vector2 aim = new Vector2(-Mathf.Cos(degrees), Mathf.Sin(degrees));
            _gunWeapon.SetFirePosOffset(aim * _gigaLupusBoss.SpiralFireRadius);
            _gunWeapon.SetAim(aim);
            _gunWeapon.Fire(_gigaLupusBoss.Data);

            // Subtracting the interval instead of zeroing the timer keeps the leftover time, so
            // the average firing rate holds when frame lengths vary.
            _nextBulletTimer -= _gigaLupusBoss.SpiralFireShootRate;
        }

        _rigidbody2D.velocity = Vector2.zero;
    }

    public void SwirlVFX()
    {
        try
        {
            GameObject vfxInstance = Object.Instantiate(_gigaLupusBoss.SwirlVFXPrefab, _gigaLupusBoss.transform.position, Quaternion.identity);
        }
        catch
        {
            Debug.LogError("Error instantiating GigaLupusBoss Swirl VFX");
        }
    }

    public void OnAnimationFinished()
    {
    }

    public void Exit()
    {
    }
}
