/*
 * Base for components that repeatedly damage whatever is in range. Callers add and remove
 * damageables; each frame cooldowns tick down, then every in-range target whose cooldown has
 * reached zero, or that has no entry yet, is hit through the subclass's HitDamageable_Internal. A
 * successful hit stores the returned cooldown, and the event fires when the number of tracked
 * targets grows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class DamageOverTimeAddon : MonoBehaviour, IHaveDamageablesDamagedCount
{
    public event Action<int> DamageablesDamagedCountChanged;

    protected readonly HashSet<IDamageable> EnemiesInRange = new();
    /// <summary>
    /// Nothing in this class removes entries, so DamageablesDamagedCount counts distinct targets
    /// hit so far, not those currently in range.
    /// </summary>
    protected readonly Dictionary<IDamageable, float> DamageableToCooldown = new();
    private readonly List<IDamageable> _damageableCache = new();
    private readonly List<float> _cooldownCache = new();
    public int DamageablesDamagedCount => DamageableToCooldown.Count;

    private void Update()
    {
        UpdateDamageablesToCooldown();
        UpdateHitDamageablesInRange();
    }

    private void UpdateDamageablesToCooldown()
    {
        float deltaTime = Time.deltaTime;
        // New values are staged in the caches and written back after the loop, since changing a
        // dictionary while enumerating it can throw.
        _damageableCache.Clear();
        _cooldownCache.Clear();
        foreach (var (damageable, cooldown) in DamageableToCooldown)
        {
            if (damageable == null) continue;

            _damageableCache.Add(damageable);
            _cooldownCache.Add(Mathf.Max(cooldown - deltaTime, 0));
        }

        for (int i = 0; i < _damageableCache.Count; i++)
        {
            var damageable = _damageableCache[i];
            float cooldown = _cooldownCache[i];
            DamageableToCooldown[damageable] = cooldown;
        }
    }

    private void UpdateHitDamageablesInRange()
    {
        _ = EnemiesInRange.RemoveWhere((damageable) => damageable == null);
        _damageableCache.Clear();
        // Iterating a copy lets the set change during the hits without breaking the loop.
        _damageableCache.AddRange(EnemiesInRange);

        foreach (var damageable in _damageableCache)
        {
            if (DamageableToCooldown.TryGetValue(damageable, out float cooldown))
            {
                // The tick step clamps cooldowns at 0, so this reads as ready; a 0.5 cooldown at
                // 60 frames per second reaches 0 after about 30 frames.
                if (cooldown <= float.Epsilon)
                {
                    HitDamageable(damageable);
                }
            }
            else
            {
                HitDamageable(damageable);
            }
        }
    }

    private void HitDamageable(IDamageable damageable)
    {
        int previousDamagedCount = DamageablesDamagedCount;
        var hitDamageableInfo = HitDamageable_Internal(damageable);
        if (hitDamageableInfo.IsHitSuccessful)
        {
            DamageableToCooldown[damageable] = hitDamageableInfo.CooldownDuration;
            int currentDamagedCount = DamageablesDamagedCount;
            if (currentDamagedCount > previousDamagedCount)
            {
                DamageablesDamagedCountChanged?.Invoke(currentDamagedCount);
            }
        }
    }

    protected abstract HitDamageableInfo HitDamageable_Internal(IDamageable damageable);

    public void AddDamageable(IDamageable damageable)
    {
        EnemiesInRange.Add(damageable);
    }

    public void RemoveDamageable(IDamageable damageable)
    {
        EnemiesInRange.Remove(damageable);
    }

    public void ClearAll()
    {
        EnemiesInRange.Clear();
    }
}
