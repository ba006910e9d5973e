/*
 * Fires a fan of bullets by rotating the inherited aim between shots and reusing the base
 * SpawnBullet for each one.
 */
using CalveDex.Managers;
using UnityEngine;

public class ShotgunWeapon : GunWeapon
{
    [Min(2)][SerializeField] private int _bulletNumber = 3;
    [Range(0, 180)][SerializeField] private float _bulletSpread = 60;

    public int BulletNumber => _bulletNumber;

    public override void Fire(EnemyData data)
    {
        Fire(data.Damage);
    }

    public override void Fire(float damage)
    {
        // The fan starts half the spread clockwise of the aim and steps evenly, so 3 bullets over
        // 60 degrees go out at -30, 0 and 30.
        var leftMostBulletRotation = -_bulletSpread + (0.5f * _bulletSpread);
        var rotationIncrement = _bulletSpread / (_bulletNumber - 1);
        RotateAim(leftMostBulletRotation);
        
        for (int i = 0; i < _bulletNumber; i++)
        {
            SpawnBullet(damage);

            if (i < _bulletNumber - 1)
            {
                RotateAim(rotationIncrement);
            }
        }
    }

    /// <summary>
    /// Rotates _aim counterclockwise by the given degrees; negative values turn it clockwise.
    /// </summary>
    private void RotateAim(float _degrees)
    {
        float sin = Mathf.Sin(_degrees * Mathf.Deg2Rad);
        float cos = Mathf.Cos(_degrees * Mathf.Deg2Rad);

        float tx = _aim.x;
        float ty = _aim.y;

        _aim.x = (cos * tx) - (sin * ty);
        _aim.y = (sin * tx) + (cos * ty);
    }

    public void SetBulletNumber(int value) => _bulletNumber = value;
}
