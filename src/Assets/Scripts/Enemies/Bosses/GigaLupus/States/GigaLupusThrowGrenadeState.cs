/*
 * Runs a boss attack that throws a ring of grenades around the player's current position. Enter
 * disables the hurt reaction, stops movement and plays the throw animation. Execute keeps the boss
 * still and facing the player, and OnAnimationFinished moves to the next state. In ThrowGrenades,
 * each grenade flies from the boss's spawn point to a marked spot and calls back
 * OnThrownGrenadeAnimationFinished, which explodes it and removes it and its marker.
 */
using UnityEngine;

public class GigaLupusGrenadeState : IBossState
{
    private const float TAU = 2 * Mathf.PI;
    private readonly GigaLupusBoss _gigaLupusBoss;
    private readonly Rigidbody2D _rigidbody2D;
    private readonly Animator _animator;

    public GigaLupusGrenadeState(GigaLupusBoss gigaLupusBoss)
    {
        _gigaLupusBoss = gigaLupusBoss;
        _rigidbody2D = _gigaLupusBoss.Rigidbody2D;
        _animator = _gigaLupusBoss.Animator;
    }

    public void Enter()
    {
        _gigaLupusBoss.ToggleHurtReaction(false);

        _gigaLupusBoss.Attack();

        _animator.Play("GigaLupus_ThrowGrenade");

        _rigidbody2D.velocity = Vector2.zero;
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
        Vector3 playerPos = _gigaLupusBoss.PlayerRef.GetPlayerPosition();
        Vector3 spawnPointPos = _gigaLupusBoss.GrenadeSpawnPointTransform.position;

        // A random starting angle turns the whole ring by a different amount on each throw. The
        // player position is read only once, so the grenades target where the player stood at that
        // moment.
        float randomOffsetAngle = Random.Range(0, TAU);
        float grenadeOffsetRadius = _gigaLupusBoss.GrenadeOffsetRadius;

        int currentGrenadeThrownCount = _gigaLupusBoss.CurrentGrenadeThrownCount;

        for (int i = 0; i < currentGrenadeThrownCount; i++)
        {
            // With 3 grenades and a start angle of 0.5 rad, the angles are 0.5, 2.59 and 4.69 rad.
            // A count of 0 throws nothing.
            float angle = randomOffsetAngle + TAU * i / currentGrenadeThrownCount;

            Vector3 indicatorPos = playerPos + new Vector3(Mathf.Cos(angle) * grenadeOffsetRadius, Mathf.Sin(angle) * grenadeOffsetRadius, 0);

            GameObject areaIndicator = Object.Instantiate(_gigaLupusBoss.GrenadeAreaIndicatorPrefab, indicatorPos, Quaternion.identity);
            BossGrenadeProjectile bossGrenadeProjectilePrefab = Object.Instantiate(_gigaLupusBoss.GrenadeProjectilePrefab, spawnPointPos, Quaternion.identity);
            bossGrenadeProjectilePrefab.Initialize(areaIndicator, indicatorPos, OnThrownGrenadeAnimationFinished);
        }
    }

    private void OnThrownGrenadeAnimationFinished(BossGrenadeProjectile projectile)
    {
        // The explosion is placed at the projectile's own position, which can differ from the
        // marker's.
        BossGrenadeExplosion explosion = Object.Instantiate(_gigaLupusBoss.GrenadeExplosionPrefab, projectile.transform.position, Quaternion.identity);
        explosion.Explode(_gigaLupusBoss, _gigaLupusBoss.GrenadeDamage);
        Object.Destroy(projectile.gameObject);
        Object.Destroy(projectile.AreaIndicatorGameObject);
    }
}
