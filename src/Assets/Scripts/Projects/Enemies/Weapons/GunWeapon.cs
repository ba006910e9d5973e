/*
 * Base enemy gun that spawns bullets along an aim and tracks each shot. After SetAim and
 * SetFirePosOffset, Fire picks a spawn point, instantiates the prefab facing the aim, and launches
 * it with aim times speed and damage times DamageMultiplier. Bullets leave the list through
 * RemoveBullet, and OnDisable destroys any that remain.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

public class GunWeapon : Weapon
{
    [SerializeField] protected Enemy _owner;
    [SerializeField] protected BulletEnemyWeapon _bulletPrefab;

    [SerializeField][Min(0.01f)] protected float _projectileSpeed = 1;

    [SerializeField] private Transform _muzzleTransform;
    [Header("Events")][SerializeField] protected UnityEvent _onFire;

    public float DamageMultiplier { get; set; } = 1.0f;

    /// <summary>
    /// _initialAim keeps the aim from SetAim, while subclasses such as the shotgun rotate _aim
    /// between shots.
    /// </summary>
    protected Vector2 _initialAim;
    protected Vector2 _aim;
    protected Vector3 _firePosOffset;
    protected Vector3 _initialMuzzleLocalPos;
    protected System.Collections.Generic.List<BulletEnemyWeapon> _shotBullets = new();

    private void Awake()
    {
        if (_muzzleTransform != null)
        {
            // This is captured once at Awake, so GetBulletSpawnPosition mirrors from the authored
            // local x.
            _initialMuzzleLocalPos = _muzzleTransform.localPosition;
        }
    }

    private void OnDisable()
    {
        // Destroy is deferred, so bullets call RemoveBullet only after Clear has already emptied
        // the list.
        for (int i = _shotBullets.Count - 1; i >= 0; i--)
        {
            if (_shotBullets[i] != null && _shotBullets[i].gameObject != null)
            {
                Destroy(_shotBullets[i].gameObject);
            }
        }

        _shotBullets.Clear();
    }

    public void SetAim(Vector2 aim)
    {
        _initialAim = aim;
        _aim = aim;
    }

    public void SetFirePosOffset(Vector3 offset)
    {
        _firePosOffset = offset;
        _firePosOffset.z = 10f;
    }
    
    public virtual void Fire(EnemyData data)
    {
        SpawnBullet(data.Damage);
    }
    
    public virtual void Fire(float damage)
    {
        SpawnBullet(damage);
    }

    protected void SpawnBullet(float damage)
    {
        var spawnPosition = GetBulletSpawnPosition();
        var angle = Quaternion.LookRotation(Vector3.forward, _aim);
        var projectile = Instantiate(_bulletPrefab, spawnPosition, angle);

        projectile.gameObject.SetActive(true);
        projectile.Gun = this;
        projectile.Launch(_aim * _projectileSpeed, damage * DamageMultiplier);
        
        _shotBullets.Add(projectile);
        _onFire?.Invoke();
    }
    
    protected Vector3 GetBulletSpawnPosition()
    {
        if (_muzzleTransform == null)
        {
            return _owner.CenterPosition + _firePosOffset;
        }

        var dirToPlayer = _owner.PlayerRef.GetPlayerPosition() - _owner.CenterPosition;
        var finalSpawn = _muzzleTransform.position;

        // When the player is to the owner's right, the spawn shifts the other way by twice the
        // muzzle's starting local x. Local x 0.5 and muzzle world x 3.5 give 2.5.
        if (dirToPlayer.x > 0.0f)
        {
            finalSpawn.x += _initialMuzzleLocalPos.x * -2.0f;
        }

        return finalSpawn;
    }

    public void RemoveBullet(BulletEnemyWeapon bullet)
    {
        _shotBullets.Remove(bullet);
    }

    public void SetBulletPrefab(BulletEnemyWeapon newPrefab)
    {
        _bulletPrefab = newPrefab;
    }
}
