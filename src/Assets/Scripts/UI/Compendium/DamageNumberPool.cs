using System;
using System.Collections.Generic;
using DG.Tweening;
using PoolingTools;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The damage numbers that pop up over enemies hit by the player (GameplayManager.damageNumberPool, spawned by
/// Enemy.TakeDamage): copies of a <see cref="CombatNumberPopup"/> made up front, each handed back to the pool when its
/// popup time is over, and more made when every copy is on screen.
/// </summary>
[Serializable]
public class DamageNumberPool
{
    [SerializeField] private CombatNumberPopup _popupPrefab;
    [SerializeField] private int _initialPoolSize = 50;
    [SerializeField] private float _popupDuration = 1f;
    [SerializeField] private Vector3 _spawnOffset = new Vector3(0f, 0.5f, 0f);
    [Tooltip("Numbers of hits landing together are scattered within this radius so they do not cover each other.")]
    [SerializeField] private float _spawnScatterRadius = 0.25f;

    private readonly GameObjectPool _pool = new GameObjectPool();
    private readonly Dictionary<GameObject, Tween> _pendingReturns = new Dictionary<GameObject, Tween>();

    /// <summary>
    /// Call this before the first SpawnDamageNumber, which takes copies from this pool.
    /// </summary>
    public void InitPool()
    {
        _pool.InitializeFromGameObjectPrefab(_popupPrefab.gameObject, _initialPoolSize);
    }

    public void SpawnDamageNumber(float damage, Transform target, bool wasCrit)
    {
        GameObject instance = _pool.Get();
        // The random scatter lies in the XY plane; z only gets the spawn offset.
        instance.transform.position = target.position + _spawnOffset + (Vector3)(Random.insideUnitCircle * _spawnScatterRadius);

        CombatNumberPopup popup = instance.GetComponent<CombatNumberPopup>();
        if (wasCrit)
        {
            popup.SetToCritNumber(damage);
        }
        else
        {
            popup.SetToNumber(damage);
        }

        ReturnAfterPopup(instance);
    }

    private void ReturnAfterPopup(GameObject instance)
    {
        // A copy that hid itself before its time may be handed out again: its earlier return must not cut the new popup short.
        if (_pendingReturns.TryGetValue(instance, out Tween pendingReturn))
        {
            pendingReturn.Kill();
        }

        // SetLink kills this timer if the copy is destroyed, so no return fires for a destroyed
        // object.
        _pendingReturns[instance] = DOTween.Sequence()
            .AppendInterval(_popupDuration)
            .AppendCallback(() =>
            {
                // The entry is removed first, so the map only holds copies still waiting on their
                // timer.
                _pendingReturns.Remove(instance);
                _pool.ReturnToPool(instance);
            })
            .SetLink(instance);
    }
}
