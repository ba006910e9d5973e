/*
 * Start invokes _onStart and waits the start delay. It then enables the damage collider, lerps the
 * object by _moveDisplacement and then to 2 units right of its start, disables the collider, waits
 * the end delay and destroys itself. Trigger enter and exit add damageables to the
 * DamageOverTimeAddon and remove them. OnDestroy runs the callback given to Initialize, so the
 * owner learns the projectile is gone.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
internal class StarCrusherProjectile : MonoBehaviour
{
    [Header("Local Dependencies")]
    [SerializeField]
    private DamageOverTimeAddon _damageOverTimeAddon;

    [SerializeField]
    private Collider2D _damageDealingCollider;

    [Header("Settings")]
    [Min(0)]
    [SerializeField]
    private float _startDelayDuration = 1f;

    [SerializeField]
    private Vector2 _moveDisplacement = new Vector2(-8f, 0f);

    [Min(0f)]
    [SerializeField]
    private float _moveDuration = 4f;

    [Min(0)]
    [SerializeField]
    private float _endDelayDuration = 1f;

    [Header("Events")]
    [SerializeField]
    private UnityEvent _onStart;

    [SerializeField]
    private UnityEvent _onMoveStart;

    [SerializeField]
    private UnityEvent _onMoveFlipDirection;

    [SerializeField]
    private UnityEvent _onMoveEnd;

    private Action _onProjectileDestroyedCallback;

    private void Awake()
    {
        // The collider stays off until the move starts, so nothing is hit during the start delay.
        _damageDealingCollider.enabled = false;
    }

    public void Initialize(Action onProjectileDestroyedCallback, SpecialAttack specialAttack)
    {
        _onProjectileDestroyedCallback = onProjectileDestroyedCallback;
        GetComponent<GeneralDamageDealer>().SpecialAttack = specialAttack;
    }
    private IEnumerator Start()
    {
        _onStart.Invoke();

        yield return new WaitForSeconds(_startDelayDuration);

        Vector3 startPosition = transform.position;

        Vector3 posB = startPosition + (Vector3)_moveDisplacement;
        // With the default displacement of (-8, 0) and a start x of 10, the path runs 10 to 2 to
        // 12, so the return leg covers 10 units in the same _moveDuration.
        Vector3 posC = startPosition + (Vector3)new Vector2(2f, 0f);

        _damageDealingCollider.enabled = true;
        _onMoveStart.Invoke();
        yield return MoveCoroutine(startPosition, posB);
        _onMoveFlipDirection.Invoke();
        yield return MoveCoroutine(posB, posC);

        _damageDealingCollider.enabled = false;
        _onMoveEnd.Invoke();
        yield return new WaitForSeconds(_endDelayDuration);

        Destroy(gameObject);
    }

    private IEnumerator MoveCoroutine(Vector3 startPosition, Vector3 targetPosition)
    {
        float timer = 0f;
        // Positions are set at factors timer / _moveDuration before each frame's advance; with a 4
        // s duration and 0.5 s frames, these are 0, 0.125 and so on up to 0.875. A duration of 0
        // skips the loop and the object does not move.
        while (timer < _moveDuration)
        {
            float normalized = timer / _moveDuration;

            var position = Vector3.Lerp(startPosition, targetPosition, normalized);
            transform.position = position;

            yield return null;
            timer += Time.deltaTime;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.TryGetComponent(out IDamageable damageable))
        {
            _damageOverTimeAddon.AddDamageable(damageable);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.TryGetComponent(out IDamageable damageable))
        {
            _damageOverTimeAddon.RemoveDamageable(damageable);
        }
    }

    private void OnDestroy()
    {
        _onProjectileDestroyedCallback?.Invoke();
    }

    /// <summary>
    /// In the editor, unassigned references are filled from components on this same object.
    /// </summary>
    private void OnValidate()
    {
        if (_damageOverTimeAddon == null)
        {
            _damageOverTimeAddon = GetComponent<DamageOverTimeAddon>();
        }

        if (_damageDealingCollider == null)
        {
            _damageDealingCollider = GetComponent<Collider2D>();
        }
    }
}
