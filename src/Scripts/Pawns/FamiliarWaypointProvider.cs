/*
 * Creates waypoint transforms for familiars and lays them out every frame in a line from the
 * owner. Waypoint i, counted from 1, sits at the offset times i, rotated by the facing transform's
 * z angle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalveDex.Pawns
{
    [DisallowMultipleComponent]
    public class FamiliarWaypointProvider : MonoBehaviour
    {
        #region Local Dependencies

        [Header("Local Dependencies")]
        [SerializeField] private Transform _facingDirectionTransform;

        #endregion

        #region Settings

        [Header("Settings")]
        [SerializeField] private Vector2 _familiarWaypointOffset = Vector2.left;

        #endregion


        private readonly List<Transform> _allWaypoints = new();


        public Transform CreateFamiliarWaypoint()
        {
            Transform familiarWaypointTransform = new GameObject("Waypoint").transform;
            
            familiarWaypointTransform.SetParent(transform);
            _allWaypoints.Add(familiarWaypointTransform);
            UpdateWaypointPositions();

            return familiarWaypointTransform;
        }

        private void Update()
        {
            UpdateWaypointPositions();
        }

        private void UpdateWaypointPositions()
        {
            // The index is one-based, so the first waypoint sits one offset away instead of on the
            // owner. With offset (-1, 0) and facing 90 degrees, the waypoints land at (0, -1), (0,
            // -2) and so on, relative to the owner.
            for (int i = 1; i <= _allWaypoints.Count; i++)
            {
                Transform waypointT = _allWaypoints[i - 1];

                // Position
                Vector2 offset = _familiarWaypointOffset * i;
                Vector2 rotatedOffset = Quaternion.Euler(0f, 0f, _facingDirectionTransform.eulerAngles.z) * offset; // Offset 2D with the facing direction 
                waypointT.position = transform.position + (Vector3) rotatedOffset;
            }
        }
    }
}
