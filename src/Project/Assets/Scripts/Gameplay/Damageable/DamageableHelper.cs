/*
 * Static targeting queries that pick damageable objects or enemies around a point or on screen.
 * Most queries start from FindAllDamageablesInCircle, which collects 2D colliders overlapping a
 * circle and keeps those carrying an IDamageable component. The arc overloads then filter that set
 * by angle from a direction, and callers reduce it to a random, lowest or highest HP, closest or
 * farthest result. The on-screen queries instead test the live enemy list against the active
 * Cinemachine camera's frustum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using CalveDex.Managers;
using UnityEngine;

public static class DamageableHelper
{
    public static IDamageable FindRandomDamageableInCircle(Vector2 position, float radius)
    {
        // Materializing once gives Count and indexing one snapshot; the lazy query would rerun the
        // overlap on each enumeration.
        var damageables = FindAllDamageablesInCircle(position, radius).ToList();

        if (damageables.Count <= 0) return null;

        // The int overload of Random.Range excludes its maximum, so with 3 entries the index is 0,
        // 1 or 2.
        return damageables[UnityEngine.Random.Range(0, damageables.Count)];
    }

    public static Enemy FindRandomEnemyInCircle(Vector2 position, float radius)
    {
        var enemies = FindAllDamageablesInCircle(position, radius).OfType<Enemy>().ToList();

        if (enemies.Count <= 0) return null;

        return enemies[UnityEngine.Random.Range(0, enemies.Count)];
    }

    /// <summary>
    /// Only Enemy instances are considered, so this returns null when only non-enemy damageables
    /// are in range; with equal HP the first one found is kept.
    /// </summary>
    public static IDamageable FindLowestHpDamageableInCircle(Vector2 position, float radius)
    {
        IDamageable lowest = null;
        var lowestHp = float.MaxValue;

        foreach (var damageable in FindAllDamageablesInCircle(position, radius))
        {
            if (damageable is Enemy && damageable.HP < lowestHp)
            {
                lowest = damageable;
                lowestHp = damageable.HP;
            }
        }

        return lowest;
    }

    public static Enemy FindHighestHpEnemyInScreen(ISet<Enemy> excludedEnemies)
    {
        Enemy highest = null;
        var highestHp = float.MinValue;

        foreach (var enemy in FindAllEnemiesInScreen())
        {
            // excludedEnemies is used without a null check here, so callers must pass a set.
            if (excludedEnemies.Contains(enemy)) continue;
            // Starting from float.MinValue lets the first enemy always win; ties keep the earlier
            // enemy.
            if (enemy.HP <= highestHp) continue;

            highest = enemy;
            highestHp = enemy.HP;
        }

        return highest;
    }

    public static IEnumerable<Enemy> FindAllEnemiesInScreen()
    {
        // The frustum planes are taken from the camera at call time, but the returned sequence is
        // lazy, so the alive list is read when it is enumerated.
        var camera = CinemachineCore.Instance.GetActiveBrain(0).OutputCamera;
        var planes = GeometryUtility.CalculateFrustumPlanes(camera);
        return EnemyManager.Services.EnemiesAlive.Where(enemy =>
            enemy.Renderer != null && GeometryUtility.TestPlanesAABB(planes, enemy.Renderer.bounds));
    }

    public static Enemy FindHighestHpEnemyInCircle(Vector2 position, float radius,
        ISet<Enemy> excludedEnemies)
    {
        Enemy highest = null;
        var highestHp = float.MinValue;

        foreach (var damageable in FindAllDamageablesInCircle(position, radius))
        {
            if (damageable is not Enemy enemy) continue;
            // A null set means nothing is excluded.
            if (excludedEnemies != null && excludedEnemies.Contains(enemy)) continue;
            if (enemy.HP <= highestHp) continue;

            highest = enemy;
            highestHp = enemy.HP;
        }

        return highest;
    }
    
    public static Enemy FindClosestEnemyInCircle(Vector2 position, float radius)
    {
        Enemy closest = null;
        var closestDistance = float.MaxValue;

        foreach (var enemy in FindAllDamageablesInCircle(position, radius).OfType<Enemy>())
        {
            // Squared distance orders the same as true distance and skips the square root.
            var distance = ((Vector2)enemy.CenterPosition - position).sqrMagnitude;

            if (distance >= closestDistance) continue;

            closest = enemy;
            closestDistance = distance;
        }

        return closest;
    }
    
    public static List<IDamageable> FindAllDamageableInCircleSortedByDistance(Vector2 position, float radius) {
        List<IDamageable> damageables = FindAllDamageablesInCircle(position, radius).ToList();

        // Ascending order puts the nearest first; List.Sort is unstable, so equal distances may
        // come back in any order.
        damageables.Sort(((damageableA, damageableB) => {
            var distanceA = ((Vector2)damageableA.CenterPosition - position).sqrMagnitude;
            var distanceB = ((Vector2)damageableB.CenterPosition - position).sqrMagnitude;

            return distanceA.CompareTo(distanceB);
        }));

        return damageables;
    }

    public static List<IDamageable> FindAllDamageableInCircleSortedByHp(Vector2 position, float radius) {
        List<IDamageable> damageables = FindAllDamageablesInCircle(position, radius).ToList();

        damageables.Sort(((damageableA, damageableB) => {
            // Ascending HP, lowest first.
            return damageableA.HP.CompareTo(damageableB.HP);
        }));

        return damageables;
    }
    
    public static Enemy FindClosestEnemyInCircle(Vector2 position, float radius, float arcDegrees,
        Vector2 direction)
    {
        return FindAllDamageablesInCircle(position, radius, arcDegrees, direction)
            .OfType<Enemy>()
            .OrderBy(e => ((Vector2)e.CenterPosition - position).sqrMagnitude)
            .FirstOrDefault();
    }

    /// <summary>
    /// LastOrDefault of an ascending distance order yields the farthest match; excludedEnemies must
    /// be non-null.
    /// </summary>
    public static Enemy FindFarthestEnemyInCircle(Vector2 position, float radius, float arcDegrees, Vector2 direction,
        ISet<Enemy> excludedEnemies)
    {
        return FindAllDamageablesInCircle(position, radius, arcDegrees, direction)
            .OfType<Enemy>()
            .Where(e => !excludedEnemies.Contains(e))
            .OrderBy(e => ((Vector2)e.CenterPosition - position).sqrMagnitude)
            .LastOrDefault();
    }

    public static Enemy FindFarthestEnemyInCircle(Vector2 position, float radius)
    {
        return FindAllDamageablesInCircle(position, radius)
            .OfType<Enemy>()
            .OrderBy(e => ((Vector2)e.CenterPosition - position).sqrMagnitude)
            .LastOrDefault();
    }

    public static IEnumerable<IDamageable> FindAllDamageablesInCircle(Vector2 position, float radius,
        float arcDegrees, Vector2 direction)
    {
        // arcDegrees is the full cone width and is halved per side, so 90 accepts targets within
        // 45 degrees either side of direction.
        return FindAllDamageablesInCircle(position, radius)
            .Where(damageable => IsDamageableWithinAngle(position, damageable, arcDegrees / 2, direction));
    }

    public static IEnumerable<IDamageable> FindAllDamageablesInCircle(Vector2 position, float radius)
    {
        // An object with several colliders inside the circle appears once per collider.
        return Physics2D.OverlapCircleAll(position, radius)
            .Select(otherCol => otherCol.GetComponent<IDamageable>())
            .Where(damageable => damageable != null);
    }

    private static bool IsDamageableWithinAngle(Vector2 originPosition, IDamageable damageable, float angleDegrees,
        in Vector2 direction)
    {
        var normalizedDirection = ((Vector2)damageable.CenterPosition - originPosition).normalized;
        // SignedAngle returns a value from -180 to 180; taking its absolute value makes the test
        // symmetric about direction.
        return Mathf.Abs(Vector2.SignedAngle(direction, normalizedDirection)) <= angleDegrees;
    }
}
