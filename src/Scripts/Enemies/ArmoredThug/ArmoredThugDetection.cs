/*
 * Counts the other enemies inside this trigger circle and raises the owning armored thug's armor
 * while at least one is near. Entries and exits of any Enemy other than _self change one shared
 * counter, and the bonus is toggled only on the 0→1 and 1→0 transitions, so several neighbours
 * still give a single bonus.
 */
using UnityEngine;

public class ArmoredThugDetection : MonoBehaviour
{
    [SerializeField] private ArmoredThugEnemy _self;
    [SerializeField] private CircleCollider2D _collider;

    private int _closeEnemyCount;

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.TryGetComponent(out Enemy enemy) && enemy != _self)
        {
            if (_closeEnemyCount == 0)
            {
                // add armor if is empty
                _self.AddArmorModifier();
            }

            _closeEnemyCount++;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.TryGetComponent(out Enemy enemy) && enemy != _self)
        {
            if (_closeEnemyCount == 1)
            {
                // latest enemy exiting, reduce armor
                _self.ReduceArmorModifier();
            }

            _closeEnemyCount--;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // Draws the trigger's extent in the editor, including its offset from the object.
        Gizmos.DrawWireSphere(transform.position + (Vector3)_collider.offset, _collider.radius);
    }
}
