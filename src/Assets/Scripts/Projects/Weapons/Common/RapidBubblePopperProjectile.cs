/*
 * Moves a bubble to a destination with a DOTween tween, then leaves an explosion there and
 * destroys itself. Initialize must run before Start, because the coroutine reads the destination,
 * speed and weapon it stores.
 */
using System.Collections;
using DG.Tweening;
using CalveDex.Weapons;
using UnityEngine;

public class RapidBubblePopperProjectile : Weapon
{
    [SerializeField] private RapidBubblePopperExplosion _projectileExplosion;
    private RapidBubblePopperWeapon _rapidBubblePopperWeapon;

    private Vector3 _destination;
    private float _speed;

    public void Initialize(Vector3 destination, float speed, RapidBubblePopperWeapon weapon)
    {
        _destination = destination;
        _speed = speed;
        _rapidBubblePopperWeapon = weapon;
    }

    private IEnumerator Start()
    {
        // SetSpeedBased makes _speed a rate in units per second rather than a duration.
        yield return transform.DOMove(_destination, _speed).SetSpeedBased().WaitForCompletion();
        SpawnExplosives();
        Destroy(gameObject);
    }

    private void SpawnExplosives()
    {
        var spawnPos = transform.position;
        var explosion = Instantiate(_projectileExplosion, spawnPos, Quaternion.identity);
        explosion.Initialize(spawnPos, _rapidBubblePopperWeapon);
    }
}
