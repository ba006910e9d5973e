/*
 * Fires a single cannon shot from the owner's center plus an offset toward a stored target point.
 * SetTargetPosition and FireOffset supply that state before Fire. Each shot gets this weapon as
 * its gun and stays in the inherited tracked list until it removes itself or OnDisable destroys
 * it.
 */
using CalveDex.Managers;
using UnityEngine;

public class EnemyCannonProjectile : GunWeapon
{
    [SerializeField] protected EnemyCannonBullet _projectilePrefab;
    protected Vector2 _targetPosition;
    public bool isRight;

    private void OnDisable()
    {
        for (int i = _shotBullets.Count - 1; i >= 0; i--)
        {
            if (_shotBullets[i] != null && _shotBullets[i].gameObject != null)
            {
                Destroy(_shotBullets[i].gameObject);
            }
        }

        _shotBullets.Clear();
    }

    public void SetTargetPosition(Vector2 targetPosition)
    {
        _targetPosition = targetPosition;
    }

    public void FireOffset(Vector3 offset)
    {
        // The base SetFirePosOffset forces z to 10; this one keeps spawns at z 0.
        _firePosOffset = offset;
        _firePosOffset.z = 0f;
    }

    public override void Fire(EnemyData data)
    {
        // Damage comes from CalcContactDamage, not the Damage value the base Fire uses.
        SpawnCannon(data.CalcContactDamage());
    }

    private void SpawnCannon(float damage)
    {
        var spawnPosition = _owner.CenterPosition + _firePosOffset;
        var direction = (_targetPosition - (Vector2)spawnPosition).normalized;
        var angle = Quaternion.LookRotation(Vector3.forward, direction);
        var projectile = Instantiate(_projectilePrefab, spawnPosition, angle);
        
        
        projectile.gameObject.SetActive(true);
        projectile.Gun = this;
        projectile.Launch(_targetPosition, ProjectileSpeed, damage, isRight);

        _onFire?.Invoke();
        _shotBullets.Add(projectile);
    }
}
