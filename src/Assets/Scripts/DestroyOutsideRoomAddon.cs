/*
 * Destroys its GameObject once its own rectangle, sized by _rect and the lossy scale and centred
 * on the transform, no longer overlaps the current room's bounds. The check runs every Update.
 */
using CalveDex.Managers;
using UnityEngine;

[DisallowMultipleComponent]
public class DestroyOutsideRoomAddon : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private Rect _rect = new(0, 0 , 1, 1);

    private void Update()
    {
        var room = LevelManager.Services.CurrentRoom.GetRoomBounds();
        var bounds = GetBounds();
        
        // Force-flatten both bounds on Z space so they can actually intersect on the same interactive scope.
        var roomCenter = room.center;
        var roomExtents = room.extents;
        
        var boundsCenter = bounds.center;
        var extents = bounds.extents;
        
        // Example: a room at z = 5 and an object at z = 0 could never overlap in 3D; with both
        // centred at 0 and half-depth 1, only X and Y decide.
        roomCenter.z = 0;
        roomExtents.z = 1;
        boundsCenter.z = 0;
        extents.z = 1;

        room.center = roomCenter;
        room.extents = roomExtents;
        
        bounds.center = boundsCenter;
        bounds.extents = extents;
        
        if (!room.Intersects(bounds))
        {
            Destroy(gameObject);
        }
    }

    private Bounds GetBounds()
    {
        var size = new Vector3(_rect.width, _rect.height);
        size.Scale(transform.lossyScale);
        return new Bounds(transform.position, size);
    }

    private void OnDrawGizmos()
    {
        var bounds = GetBounds();
        Gizmos.DrawWireCube(bounds.center, bounds.extents);
    }
}
