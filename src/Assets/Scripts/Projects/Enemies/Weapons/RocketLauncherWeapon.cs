/*
 * Fires one rocket per call from the owner's center plus an offset, pointed at a stored target
 * point. The rocket receives the target, speed and damage and moves itself. The launcher keeps
 * each rocket in a list that the rocket leaves through RemoveBullet, and OnDisable destroys any
 * rocket still in flight.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

public class RocketLauncherWeapon : Weapon
{
    [SerializeField] protected Enemy _owner;
    [SerializeField] protected RocketProjectileEnemyWeapon _projectilePrefab;
    [SerializeField][Min(0.01f)] protected float _projectileSpeed = 1;
    [Header("Events")][SerializeField] private UnityEvent _onFire;

    protected Vector2 _targetPosition;
    protected Vector3 _firePosOffset;
    protected readonly List<RocketProjectileEnemyWeapon> _shotBullets = new();

    private void OnDisable()
    {
        for (int i = _shotBullets.Count - 1; i >= 0; i--)
        {
            if (_shotBullets[i] != null && _shotBullets[i].gameObject != null)
            {
                // A rocket's OnDestroy runs its explosion, so each rocket still tracked explodes
                // when the launcher is disabled.
                Destroy(_shotBullets[i].gameObject);
            }
        }

        _shotBullets.Clear();
    }

    public void SetTargetPosition(Vector2 targetPosition)
    {
        _targetPosition = targetPosition;
    }

    public void SetFirePosOffset(Vector3 offset)
    {
        _firePosOffset = offset;
        _firePosOffset.z = 10f;
    }
    
    public virtual void Fire(EnemyData data)
    {
        SpawnProjectile(data.Damage);
    }

    private void SpawnProjectile(float damage)
    {
        var spawnPosition = _owner.CenterPosition + _firePosOffset;
        var direction = (_targetPosition - (Vector2)spawnPosition).normalized;
        // LookRotation with a +z forward turns the rocket's local up axis toward the target.
        var angle = Quaternion.LookRotation(Vector3.forward, direction);
        var projectile = Instantiate(_projectilePrefab, spawnPosition, angle);
        
        projectile.gameObject.SetActive(true);
        projectile.Gun = this;
        projectile.Launch(_targetPosition, _projectileSpeed, damage);
        
        _shotBullets.Add(projectile);
        _onFire?.Invoke();
    }

    public void RemoveBullet(RocketProjectileEnemyWeapon bullet)
    {
        _shotBullets.Remove(bullet);
    }
}
