/*
 * Fires an evenly spaced fan of projectiles around the initial aim in a single call. Fire spreads
 * _projectileCount shots between minus and plus _projectileSpread degrees. Each shot comes from
 * the inherited bullet prefab, is tied to this gun, and stays tracked until it is removed or
 * OnDisable destroys it.
 */
using CalveDex.Managers;
using UnityEngine;

public class EnemyMachineGunWeapon : GunWeapon
{
    [Min(0.0f)][SerializeField][Header("Settings")] private int _projectileCount = 3;
    [SerializeField] private float _projectileSpread = 12.0f;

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
    
    public void FireOffset(Vector3 offset)
    {
        _firePosOffset = offset;
        _firePosOffset.z = 0f;
    }
    
    public override void Fire(EnemyData data)
    {
        for (int i = 0; i < _projectileCount; i++)
        {
            // With 3 projectiles and a spread of 12, the positions are 0, 0.5 and 1, giving angles
            // of -12, 0 and 12 degrees. A single projectile sits at 0.5 and goes straight along
            // the aim.
            var evaluationPosition = _projectileCount > 1 ? (float)i / (_projectileCount - 1) : 0.5f;
            var angle = Mathf.Lerp(-_projectileSpread, _projectileSpread, evaluationPosition);
            var aimWithProjectileOffset = Quaternion.Euler(0.0f, 0.0f, angle) * _initialAim;

            SpawnBulletAngles(aimWithProjectileOffset, data.Damage);
        }

        // This fires once per volley, even when the count is 0.
        _onFire?.Invoke();
    }

    private void SpawnBulletAngles(Vector2 aim, float damage)
    {
        var spawnPosition = _owner.CenterPosition + _firePosOffset;
        var angle = Quaternion.LookRotation(Vector3.forward, Quaternion.Euler(0f, 0f, -90f) * aim);
        var projectile = Instantiate(_bulletPrefab, spawnPosition, angle);
        
        projectile.gameObject.SetActive(true);
        projectile.Gun = this;
        projectile.Launch(aim * _projectileSpeed, damage);

        _shotBullets.Add(projectile);
    }
}
