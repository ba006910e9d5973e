/*
 * Pushes enemies away from an origin point, subject to a random chance, when any linked
 * GeneralDamageDealer is about to damage them; it listens only while enabled.
 */
using CalveDex.Weapons.Interfaces;
using UnityEngine;

public class GeneralKnockbackDealer : MonoBehaviour, IHaveKnockback
{
    [SerializeField] private GeneralDamageDealer[] _damageDealers;
    [field: SerializeField]
    [field: Header("Local Dependencies")]
    public Transform KnockbackOriginTransform { private get; set; }

    public float KnockbackForce { private get; set; }
    public float KnockbackDuration { private get; set; }
    public float KnockbackChance { private get; set; }

    private void OnEnable()
    {
        foreach (var damageDealer in _damageDealers)
        {
            damageDealer.BeforeEnemyDamaged += OnBeforeEnemyDamaged;
        }
    }

    private void OnBeforeEnemyDamaged(Enemy enemy)
    {
        // Knockback happens when the roll is at most KnockbackChance, so a chance of 0.25 passes
        // about one hit in four.
        if (UnityEngine.Random.value > KnockbackChance) { return; }

        // The direction runs from the origin to the enemy center in 2D and is normalized before
        // scaling by force, so distance does not change strength.
        var knockbackDirection = ((Vector2)(enemy.CenterPosition - KnockbackOriginTransform.position)).normalized *
                                 KnockbackForce;
        enemy.Knockback(in knockbackDirection, KnockbackDuration);
    }

    private void OnDisable()
    {
        foreach (var damageDealer in _damageDealers)
        {
            damageDealer.BeforeEnemyDamaged -= OnBeforeEnemyDamaged;
        }
    }

    private void OnValidate()
    {
        // Editor defaults, applied only when unset: the origin becomes this transform and the
        // dealers become those on this GameObject.
        if (KnockbackOriginTransform == null)
        {
            KnockbackOriginTransform = transform;
        }

        if (_damageDealers == null || _damageDealers.Length == 0)
        {
            _damageDealers = GetComponents<GeneralDamageDealer>();
        }
    }
}
