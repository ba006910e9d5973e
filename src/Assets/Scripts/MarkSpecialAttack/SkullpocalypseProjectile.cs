using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using CalveDex.Managers;
using CalveDex.Weapons;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

/// <summary>
///     Logic behind Skullpocalypse weapon. The bomb flies in an arc to the target position and, once it lands, it deals
///     damage to up to Pierce damageables picked at random inside the secondary radius. If none were inside that radius
///     it is going to hit nothing.
/// </summary>
public class SkullpocalypseProjectile : Weapon
{
    [Header("Local Dependencies")]
    [SerializeField]
    private PlayerWeapon _playerWeapon;

    [SerializeField]
    private Transform _visualsTransform;

    [SerializeField]
    [Header("Settings")]
    private float _tweenBounceHeight = 1f;

    [SerializeField]
    private float _minScale = 0.5f;

    [SerializeField]
    private float _timeToReachPeak = 0.25f;

    [SerializeField]
    private Ease _tweenToPeakEase = Ease.Linear;

    [SerializeField]
    private Ease _tweenToLandEase = Ease.Linear;

    [SerializeField]
    [Header("Events")]
    private UnityEvent<Vector3, Quaternion> _onProjectileLanded;

    private Vector2 _targetPosition;

    public void Initialize(in Vector2 targetPosition, in SpecialAttack specialAttack)
    {
        _targetPosition = targetPosition;
        _playerWeapon.SpecialAttack = specialAttack;
    }

    public void Shoot()
    {
        StartCoroutine(ShootCoroutine(_targetPosition));
    }

    // Create a smooth animation to the ball from the start position to the target position in a arc like shape
    private IEnumerator ShootCoroutine(Vector3 targetPosition)
    {
        var startPos = transform.position;
        bool isTargetToLeft = targetPosition.x - startPos.x < 0;

        // Timer, radius and pierce are read once at launch, so stat changes during the flight do
        // not affect this shot.
        var hitTimer = HitTimer;
        var radius = RadiusSecondary;
        var pierce = Pierce;

        // t runs 0 to 0.5 in the first tween and 0.5 to 1 in the second, each over hitTimer / 2.
        // Splitting at the peak lets the rise and the fall use separate eases.
        float t = 0;
        yield return DOTween.To(() => t, value =>
        {
            t = value;
            // Simulate the arc of a parabola (0 to 180 degrees, 0.5 scale is at the peak)
            var f = Mathf.PI * t;
            var heightSinValue = Mathf.Sin(f) * _tweenBounceHeight;
            // The landing point always has z = 1, so z is lerped from the start z toward 1.
            var position = Vector3.Lerp(startPos,
                new Vector3(targetPosition.x, targetPosition.y, 1), t);
            position.y += heightSinValue;
            transform.position = position;
            // Make the projectile rotate to always faces the direction it is flying
            float degrees = f * Mathf.Rad2Deg;
            if (isTargetToLeft)
                degrees = 90 + degrees;
            else
                degrees = 90 - degrees;
            transform.rotation = Quaternion.Euler(0, 0, degrees);
            // Simulate scale on the visuals.
            var tCosValue = Mathf.Cos(f);
            var scale = CalveDex.Utilities.MathHelper.Map(-1, 1, _minScale, 1, tCosValue);
            _visualsTransform.localScale = Vector3.one * scale;
        }, 0.5f, hitTimer / 2).SetEase(_tweenToPeakEase).WaitForCompletion();
        // This body repeats the first tween's body, so any change must be made in both.
        yield return DOTween.To(() => t, value =>
        {
            t = value;
            // Simulate the arc of a parabola (0 to 180 degrees, 0.5 scale is at the peak)
            var f = Mathf.PI * t;
            var heightSinValue = Mathf.Sin(f) * _tweenBounceHeight;
            var position = Vector3.Lerp(startPos,
                new Vector3(targetPosition.x, targetPosition.y, 1), t);
            position.y += heightSinValue;
            transform.position = position;
            // Make the projectile rotate to always faces the direction it is flying
            float degrees = f * Mathf.Rad2Deg;
            if (isTargetToLeft)
                degrees = 90 + degrees;
            else
                degrees = 90 - degrees;
            transform.rotation = Quaternion.Euler(0, 0, degrees);
            // Simulate scale on the visuals.
            var tCosValue = Mathf.Cos(f);
            var scale = CalveDex.Utilities.MathHelper.Map(-1, 1, _minScale, 1, tCosValue);
            _visualsTransform.localScale = Vector3.one * scale;
        }, 1f, hitTimer / 2).SetEase(_tweenToLandEase).WaitForCompletion();
        
        // The random key decides the order. ThenBy only reorders entries whose random values are
        // equal.
        var canDamage = DamageableHelper.FindAllDamageablesInCircle(targetPosition, radius)
            .OrderBy(a => UnityEngine.Random.value).ThenBy(d => !(d is Enemy))
           .ToList();
        // At most pierce targets are hit. If none are in the radius, nothing is hit, but the
        // landed event still fires.
        for (int i = 0; i < canDamage.Count && i < pierce; ++i)
        {
            var closestDamageable = canDamage[i];
            _playerWeapon.HitDamageable(closestDamageable, default, 1);
        }
        _onProjectileLanded?.Invoke(transform.position, transform.rotation);
    }

    private void OnDrawGizmosSelected()
    {
        // With no data assigned, the gizmo uses the current character's radius.
        if (_data == null)
        {
            Gizmos.DrawWireSphere(transform.position, GameplayManager.CurrentCharacterData.Radius);
        }
        else
        {
            Gizmos.DrawWireSphere(transform.position, Data.Radius);
        }
    }
}
