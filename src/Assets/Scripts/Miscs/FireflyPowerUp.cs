/*
 * Keeps a circular damage area scaled to the player's radius and damages each enemy inside it on a
 * repeating interval. Entering starts one coroutine per enemy, stored by enemy so that leaving can
 * stop it; disabling clears the table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using CalveDex.Managers;

public class FireflyPowerUp : MonoBehaviour {
    [SerializeField]
    private PowerUps _powerupData;

    [Header("Events")]
    [SerializeField]
    private UnityEvent _onEnable;
    [SerializeField]
    private UnityEvent _onDisable;

    [SerializeField]
    private float _radius = 1f;
    [SerializeField]
    private float _damage = 4f;

    private float _timer;
    private float _damageIntervalTimer;
    private float _initialDiameter;

    private Dictionary<Enemy, Coroutine> _damageRoutines = new Dictionary<Enemy, Coroutine>();

    private void OnEnable() {
        _initialDiameter = _radius * 2f;

        _onEnable?.Invoke();
    }

    private void OnDisable() {
        _damageRoutines.Clear();

        _onDisable?.Invoke();
    }

    private void Update() {
        // Scale is the base diameter times PlayerRadius, updated every frame; with _radius 1 and
        // PlayerRadius 1.5 the scale is 2 × 1.5 = 3.
        float progress = _initialDiameter * GameplayManager.Services.PlayerRadius;
        transform.localScale = Vector3.one * progress;
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if(other.TryGetComponent<Enemy>(out Enemy enemy)) {
            // Dictionary.Add expects the enemy to be absent, which holds as long as each entry is
            // removed when that enemy exits.
            Coroutine damageRoutines = StartCoroutine(Co_DamageEnemy(enemy));
            _damageRoutines.Add(enemy, damageRoutines);
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        if(other.TryGetComponent<Enemy>(out Enemy enemy) && _damageRoutines.ContainsKey(enemy)) {
            StopCoroutine(_damageRoutines[enemy]);
            _damageRoutines.Remove(enemy);
        }
    }

    private IEnumerator Co_DamageEnemy(Enemy enemy) {
        // Damage is read once from PlayerPower at entry. The first hit lands at once, then one hit
        // follows every EffectValueCondition seconds until the enemy is destroyed.
        float totalDamage = GameplayManager.Services.PlayerPower;
        while(enemy != null) {
            enemy.TakeDamage(totalDamage);
            yield return new WaitForSeconds(_powerupData.EffectValueCondition);
        }
    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, _initialDiameter * GameplayManager.Services.PlayerRadius * 0.5f);
    }
}
