/*
 * Moves a damage trigger back and forth across the screen in an endless loop and damages each
 * non-dodging enemy it touches, marking the current special attack as active during the hit.
 */
using CalveDex.Manager;
using DG.Tweening;
using UnityEngine;

public class BatFrenzyCollision : MonoBehaviour
{
    [SerializeField] private float _damage;
    [SerializeField] public float _speed = 5f;
    private SpecialAttack _specialAttack;

    private Vector2 _direction;
    [SerializeField] public BatDirection batDirection;
    private Vector2 initialPosition;

    Sequence movementSequence;

    private void OnEnable()
    {
        // The position on enable is stored so each loop, and DisableCollider, can put the object
        // back there.
        initialPosition = transform.position;

        switch (batDirection)
        {
            case BatDirection.Left:
                _direction = Vector2.right;
                break;
            case BatDirection.Right:
                _direction = Vector2.left;
                break; 
        }

        movementSequence = DOTween.Sequence();
        // Moves relative to the current position by direction × speed × 2 over 2 seconds. With the
        // default speed of 5, that is 10 units per loop. The callback then snaps back, and
        // SetLoops(-1) repeats this with no end.
        movementSequence.Append(transform.DOMove(_direction * _speed * 2f, 2f).SetRelative(true));
        movementSequence.AppendCallback(() => RestartMovement());
        movementSequence.SetLoops(-1);
        movementSequence.Play();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.TryGetComponent(out Enemy enemy))
        {
            if (enemy.hasDodge == true)
            {
                return;
            }

            Transform enemyTransform = enemy.transform;
            // The current special attack is fetched again on every hit, and IsActive is true only
            // while TakeDamage runs. Afterwards it is set to false instead of being set back to
            // its previous value.
            _specialAttack = SpecialAttackManager.Services.currentSpecialAttack;
            _specialAttack.IsActive = true;
            DamageEnemyInfo damageEnemyInfo = new DamageEnemyInfo(enemy, _damage, enemyTransform.position, enemyTransform.rotation, false, null, _specialAttack);
            enemy.TakeDamage(_damage, damageEnemyInfo);
            _specialAttack.IsActive = false;
        }
    }

    /// <summary>
    /// Stops the endless sequence and returns the object to where it started.
    /// </summary>
    public void DisableCollider()
    {
        movementSequence.SetLoops(0);
        movementSequence.Kill();
        transform.position = initialPosition;
    }

    public void RestartMovement()
    {
        transform.position = initialPosition;
    }
}
