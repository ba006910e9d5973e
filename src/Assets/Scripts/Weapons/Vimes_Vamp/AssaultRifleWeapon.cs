/*
 * Fires bullets from a GunWeapon in spread patterns, one per wait interval. Fire shoots a single
 * burst of _bulletNumber bullets, and StartConstantFire repeats the pattern until
 * StopConstantFire. Both share _fireRoutine, so one pattern runs at a time, and a new request is
 * ignored while one is active. Each bullet's extra angle is _spreadPattern, sampled at its index
 * scaled into 0–1, times _bulletSpread.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;

public class AssaultRifleWeapon : GunWeapon
{
    [SerializeField]
    [Min(2)]
    private int _bulletNumber = 5;

    [SerializeField]
    private float _fireDuration = 0.5f;

    [SerializeField]
    [Range(0, 180)]
    private float _bulletSpread = 30f;

    [SerializeField]
    private AnimationCurve _spreadPattern;

    [SerializeField]
    private bool _bulletDirectionInfluencedBySpreadPatter;

    [SerializeField]
    private bool _isLoopingSpreadPattern;

    private Coroutine _fireRoutine;
    private WaitForSeconds _waitTime;

    void Start()
    {
        // Spaces bullets evenly over _fireDuration: 5 bullets over 0.5 s gives 4 gaps of 0.125 s.
        // The wait object is cached once and reused.
        _waitTime = new WaitForSeconds(_fireDuration / (_bulletNumber - 1));
    }

    public override void Fire(EnemyData data)
    {
        if (_fireRoutine == null)
        {
            _fireRoutine = StartCoroutine(Co_Fire(data));
        }
    }

    private IEnumerator Co_Fire(EnemyData data)
    {
        // Evaluates to minus half the spread, e.g. -15° for 30°, so a curve running 0 to 1 sweeps
        // from -15° to +15° around the aim.
        var startAngle = -_bulletSpread + (_bulletSpread * 0.5f);
        var initialAim = RotateAim(_aim, startAngle);

        for (var i = 0f; i < _bulletNumber; i++)
        {
            PrepareForBulletSpawn(initialAim, data.Damage, i);
            yield return _waitTime;
        }

        _fireRoutine = null;
    }

    public void StartConstantFire(EnemyData data)
    {
        if (_fireRoutine == null)
        {
            _fireRoutine = StartCoroutine(Co_ConstantFire(data));
        }
    }

    public void StopConstantFire()
    {
        if(_fireRoutine != null)
        {
            StopCoroutine(_fireRoutine);
            _fireRoutine = null;
        }
    }

    private IEnumerator Co_ConstantFire(EnemyData data)
    {
        var _startAngle = -_bulletSpread + (_bulletSpread * 0.5f);
        // In looping mode, index 0 fires once before the loop, and every pass then runs from 1 to
        // _bulletNumber - 1.
        var startIndex = _isLoopingSpreadPattern ? 1 : 0;

        yield return new WaitForEndOfFrame();

        if (_isLoopingSpreadPattern)
        {
            var initialAim = RotateAim(_initialAim, _startAngle);

            PrepareForBulletSpawn(initialAim, _data.Damage, 0);
            yield return _waitTime;
        }

        while (true)
        {
            for (var i = startIndex; i < _bulletNumber; i++)
            {
                var targetAim = RotateAim(_aim, _startAngle);

                PrepareForBulletSpawn(targetAim, _data.Damage, i);

                yield return _waitTime;
            }
        }
    }

    private void PrepareForBulletSpawn(Vector2 targetAim, float damage, float index)
    {
        // Example: with 5 bullets, index 2 gives 2/4 = 0.5; a curve value of 0.5 with a 30° spread
        // adds 15°.
        var normalizedIndex = index / (_bulletNumber - 1);
        var angle = _spreadPattern.Evaluate(normalizedIndex) * _bulletSpread;

        // When true, the bullet's direction is rotated. Otherwise the aim is kept, and only the
        // spawn offset's y shifts by the rotated aim's y. Each branch restores the field it
        // changed after SpawnBullet.
        if (_bulletDirectionInfluencedBySpreadPatter)
        {
            _aim = RotateAim(targetAim, angle);
            SpawnBullet(damage);
            _aim = _initialAim;
        }
        else
        {
            var initialFirePos = _firePosOffset;
            var rotatedAim = RotateAim(targetAim, angle);
            _firePosOffset.y += rotatedAim.y;

            SpawnBullet(damage);
            _firePosOffset = initialFirePos;
        }
    }

    /// <summary>
    /// Counter-clockwise 2D rotation by degrees: rotating (1, 0) by 90° gives (0, 1).
    /// </summary>
    private Vector2 RotateAim(Vector2 aim, float _degrees)
    {
        var _aim = aim;

        float sin = Mathf.Sin(_degrees * Mathf.Deg2Rad);
        float cos = Mathf.Cos(_degrees * Mathf.Deg2Rad);

        float tx = _aim.x;
        float ty = _aim.y;
        _aim.x = (cos * tx) - (sin * ty);
        _aim.y = (sin * tx) + (cos * ty);

        return _aim;
    }

}
