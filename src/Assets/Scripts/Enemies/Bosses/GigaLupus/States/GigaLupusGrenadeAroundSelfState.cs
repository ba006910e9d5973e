/*
 * Runs a boss attack that throws rings of grenades centered on the boss itself, with each later
 * ring wider and turned further. Enter stops movement, turns off the hurt reaction, resets the
 * ring radius and starting angle, and plays the throw animation. Execute holds the boss still and
 * facing the player. Each ThrowGrenades call spawns one ring and then advances the ring
 * parameters. Each grenade reports back through OnThrownGrenadeAnimationFinished, which explodes
 * it and removes it and its marker.
 */
using UnityEngine;

public class GigaLupusGrenadeAroundSelfState : IBossState
{
    private const float TAU = 2 * Mathf.PI;
    private readonly GigaLupusBoss _gigaLupusBoss;
    private readonly Rigidbody2D _rigidbody2D;
    private readonly Animator _animator;

    /// <summary>
    /// Ring radius and starting angle carry over between ThrowGrenades calls within one Enter.
    /// Enter resets them and SetupNextGrenadeThrow grows them.
    /// </summary>
    private float _offsetRadius;
    private float _offsetRadiusGrowth;
    private float _startingOffsetAngle;
    private float _startingOffsetAngleGrowth;

    public GigaLupusGrenadeAroundSelfState(GigaLupusBoss gigaLupusBoss)
    {
        _gigaLupusBoss = gigaLupusBoss;
        _rigidbody2D = _gigaLupusBoss.Rigidbody2D;
        _animator = _gigaLupusBoss.Animator;
    }

    public void Enter()
    {
        _gigaLupusBoss.ToggleHurtReaction(false);

        _gigaLupusBoss.Attack();

        _animator.Play("GigaLupus_ThrowGrenadeAroundSelf");

        _rigidbody2D.velocity = Vector2.zero;
        _offsetRadius = _gigaLupusBoss.GrenadeAroundSelfOffsetRadius;
        _offsetRadiusGrowth = _gigaLupusBoss.GrenadeAroundSelfOffsetRadiusGrowth;
        _startingOffsetAngle = 0;
        // Each ring starts an eighth of a turn (45 degrees) further round than the previous one.
        _startingOffsetAngleGrowth = TAU / 8;
    }

    public void Execute()
    {
        _rigidbody2D.velocity = Vector2.zero;
        _gigaLupusBoss.UpdateFlipSpriteXFromDirectionToPlayer();
    }

    public void OnAnimationFinished()
    {
        _gigaLupusBoss.SwitchToNextState();
    }

    public void Exit()
    {
    }

    public void ThrowGrenades()
    {
        Vector3 bossPos = _gigaLupusBoss.CenterPosition;
        Vector3 spawnPointPos = _gigaLupusBoss.GrenadeSpawnPointTransform.position;

        int grenadeThrownAroundSelfCount = _gigaLupusBoss.GrenadeThrownAroundSelfCount;

        for (int i = 0; i < grenadeThrownAroundSelfCount; i++)
        {
            // Grenades are spaced evenly around the circle. With 4 grenades and start angle 0 the
            // angles are 0, 90, 180 and 270 degrees; the next ring uses 45, 135, 225 and 315.
            float angle = _startingOffsetAngle + TAU * i / grenadeThrownAroundSelfCount;

            Vector3 indicatorPos = bossPos + new Vector3(Mathf.Cos(angle) * _offsetRadius, Mathf.Sin(angle) * _offsetRadius, 0);

            GameObject areaIndicator = Object.Instantiate(_gigaLupusBoss.GrenadeAreaIndicatorPrefab, indicatorPos, Quaternion.identity);
            BossGrenadeProjectile bossGrenadeProjectilePrefab = Object.Instantiate(_gigaLupusBoss.GrenadeProjectilePrefab, spawnPointPos, Quaternion.identity);
            // The grenade flies from the boss's spawn point to the marked spot, then calls back so
            // the explosion happens where it landed.
            bossGrenadeProjectilePrefab.Initialize(areaIndicator, indicatorPos, OnThrownGrenadeAnimationFinished);
        }

        SetupNextGrenadeThrow();
    }

    public void SetupNextGrenadeThrow()
    {
        _offsetRadius += _offsetRadiusGrowth;
        _startingOffsetAngle += _startingOffsetAngleGrowth;
    }

    private void OnThrownGrenadeAnimationFinished(BossGrenadeProjectile projectile)
    {
        BossGrenadeExplosion explosion = Object.Instantiate(_gigaLupusBoss.GrenadeExplosionPrefab, projectile.transform.position, Quaternion.identity);
        explosion.Explode(_gigaLupusBoss, _gigaLupusBoss.GrenadeDamage);
        Object.Destroy(projectile.gameObject);
        Object.Destroy(projectile.AreaIndicatorGameObject);
    }
}
