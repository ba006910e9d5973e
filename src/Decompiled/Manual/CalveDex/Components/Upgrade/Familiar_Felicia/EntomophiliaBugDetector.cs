/*
 * Pulls bug collectibles toward the player while they are inside this object's trigger. Entering
 * sets a bug's ApproachPlayer and leaving clears it.
 */
using UnityEngine;

public class EntomophiliaBugDetector : MonoBehaviour
{
    private CircleCollider2D _collider;

    public CircleCollider2D Collider => _collider;
    
    private void Awake()
    {
        _collider = GetComponent<CircleCollider2D>();
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.TryGetComponent(out BugCollectible bug))
        {
            bug.ApproachPlayer = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.TryGetComponent(out BugCollectible bug))
        {
            bug.ApproachPlayer = false;
        }
    }
    
    private void OnDrawGizmos()
    {
        // The collider is cached in Awake, so the gizmo only draws once that has run, such as in
        // play mode.
        if (_collider != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position + (Vector3)_collider.offset, _collider.radius);
        }
    }
}
