/*
 * Tracks whether a box around this object lies fully inside the current room's bounds and raises
 * IsInsideRoomChanged only when that answer flips. Each Update builds the box from BoundingBox's
 * size, scaled by lossyScale and centred on the transform. It then flattens both boxes onto the
 * same depth and tests the box's four corners against the room. _isInsideRoom starts false, so the
 * first event fires on the first frame the box is inside.
 */
using System;
using CalveDex.Managers;
using UnityEngine;

[DisallowMultipleComponent]
public class IsInsideRoomResolver : MonoBehaviour
{
  /// <summary>
  /// Only width and height are read; the box is always centred on transform.position.
  /// </summary>
  [field: SerializeField, Header("Default Settings")]
  public Rect BoundingBox { get; set; } = new(x: 0f, y: 0f, width: 2f, height: 2f);

  public event Action<bool> IsInsideRoomChanged;

  private bool _isInsideRoom;

  private void Update()
  {
    Bounds roomBounds = LevelManager.Services.CurrentRoom.GetRoomBounds();
    Bounds boundingBounds = GetBounds();

    // Ignore the z-dimension
    Vector3 layerBoundingBoxCenterTemp = roomBounds.center;
    Vector3 layerBoundingBoxExtentsTemp = roomBounds.extents;
    Vector3 boundingBoxCenterTemp = boundingBounds.center;
    Vector3 boundingBoxExtentsTemp = boundingBounds.extents;
    // Both boxes get z centre 0 and z extent 1, so x and y decide the result.
    layerBoundingBoxCenterTemp.z = 0f;
    layerBoundingBoxExtentsTemp.z = 1f;
    boundingBoxCenterTemp.z = 0f;
    boundingBoxExtentsTemp.z = 1f;
    roomBounds.center = layerBoundingBoxCenterTemp;
    roomBounds.extents = layerBoundingBoxExtentsTemp;
    boundingBounds.center = boundingBoxCenterTemp;
    boundingBounds.extents = boundingBoxExtentsTemp;

    bool isInside = IsBoundsContainsAnotherBounds(outer: roomBounds, inner: boundingBounds);

    if (_isInsideRoom == isInside)
    {
      return;
    }

    _isInsideRoom = isInside;
    IsInsideRoomChanged?.Invoke(_isInsideRoom);
  }

  /// <summary>
  /// The box counts as inside only when all four corners are inside, and the check returns at the
  /// first corner found outside.
  /// </summary>
  private bool IsBoundsContainsAnotherBounds(in Bounds outer, in Bounds inner)
  {
    if (!outer.Contains(inner.GetTopRight()))
    {
      return false;
    }

    if (!outer.Contains(inner.GetTopLeft()))
    {
      return false;
    }

    if (!outer.Contains(inner.GetBottomLeft()))
    {
      return false;
    }

    if (!outer.Contains(inner.GetBottomRight()))
    {
      return false;
    }

    return true;
  }

  private Bounds GetBounds()
  {
    Vector3 size = new(BoundingBox.width, BoundingBox.height);
    // Example: width 2, height 2 and lossyScale (3, 1, 1) give a 6 by 2 box; z size stays 0.
    size.Scale(transform.lossyScale);

    return new Bounds(transform.position, size);
  }

  private void OnDrawGizmos()
  {
    Bounds boundingBounds = GetBounds();
    Gizmos.DrawWireCube(center: boundingBounds.center, size: boundingBounds.extents);
  }
}
