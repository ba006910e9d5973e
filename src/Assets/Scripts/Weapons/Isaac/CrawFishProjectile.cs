using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Script which controls <see cref="CrawFishProjectile"/>'s visuals.
/// <para/> Made specifically for <see cref="CrawFish"/> weapon.
/// </summary>
public class CrawFishProjectile : Weapon
{
    private Vector3 _destination;
    private float _speed;

    public void Initialize(Vector3 destination, float speed)
    {
        _destination = destination;

        _speed = speed;
    }

    private IEnumerator Start()
    {
        // With SetSpeedBased, DOTween reads the second argument as units per second rather than a
        // duration.
        yield return transform.DOMove(_destination, _speed).SetSpeedBased(true).WaitForCompletion();
        // The projectile is destroyed only after the tween completes.
        Destroy(gameObject);
    }
}
