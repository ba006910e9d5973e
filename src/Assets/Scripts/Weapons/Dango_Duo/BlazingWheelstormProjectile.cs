/*
 * Damage dealer for one wheel of the spinning special attack. Its owner pushes it with Move, and
 * it hurts any Enemy whose collider it enters.
 */
using UnityEngine;

public class BlazingWheelstormProjectile : MonoBehaviour
{
    private Transform _transform;
    /// <summary>
    /// Sign of the step along local right; -1 moves toward local left and 0 makes Move do nothing.
    /// </summary>
    [SerializeField, Range(-1, 1)] private int direction;
    public SpecialAttack sAtk;
    public float damage;


    private void Awake()
    {
        _transform = base.transform;
    }

    public void Move(float offset)
    {
        _transform.position += _transform.right * direction * offset;
    }

    private void OnDisable()
    {

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.TryGetComponent(out Enemy enemies))
        {
            // Hits are never crits and are credited to the special attack alone, with no weapon or
            // familiar.
            DamageEnemyInfo info = new DamageEnemyInfo(
                   enemies,
                   damageAmount: damage,
                   position: enemies.transform.position,
                   rotation: enemies.transform.rotation,
                   wasCrit: false,
                   weapon: null,
                   specialAttack: sAtk,
                   familiar: null
                );

            enemies.TakeDamage(damage, info);
        }
    }
}
