/*
 * Shows an off-screen indicator for a fixed world point: the object's world position at Start,
 * after it snaps to its parent's origin. Each physics step it clamps that point to the camera's
 * visible rectangle. If clamping changed nothing, the point is on screen, so the object sits on it
 * and the pointer is hidden. Otherwise the object is pulled inward from the edge by
 * screenEdgeOffset, and the pointer turns toward the point as seen from the camera.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    public class ScreenEdgeTracker : MonoBehaviour
    {
        private Vector3 trackedPosition;
        private Camera cachedCamera;
        public Transform pointer;
        public float screenEdgeOffset = 1f;
        private float zOffset = 1f;

        private void Awake()
        {
            cachedCamera = Camera.main;
        }

        private void Start()
        {
            transform.localPosition = Vector3.zero;
            trackedPosition = transform.position;
        }

        private void FixedUpdate()
        {
            Vector2 lowerBound = cachedCamera.ViewportToWorldPoint(new Vector3(0, 0, cachedCamera.nearClipPlane));
            Vector2 upperBound = cachedCamera.ViewportToWorldPoint(new Vector3(1, 1, cachedCamera.nearClipPlane));

            Bounds screenBounds = new();
            screenBounds.SetMinMax(lowerBound, upperBound);

            Vector3 cameraPosition = cachedCamera.transform.position;

            Vector3 localPosToTarget = trackedPosition - cameraPosition;
            localPosToTarget.z = 0;

            localPosToTarget.Normalize();

            // Example: a view spanning x −8 to 8 and a tracked x of 12 give 8; z is always
            // zOffset.
            Vector3 screenEdgePosition = new
                (
                    Mathf.Clamp(trackedPosition.x, screenBounds.min.x, screenBounds.max.x),
                    Mathf.Clamp(trackedPosition.y, screenBounds.min.y, screenBounds.max.y),
                    zOffset
                    );

            // Only x and y are compared, since z was replaced by zOffset.
            if (((Vector2)screenEdgePosition).Equals((Vector2)trackedPosition))
            {
                transform.position = screenEdgePosition;
                pointer.gameObject.SetActive(false);
                return;
            }

            Vector3 screenEdgeOffsetVector = screenEdgeOffset * -localPosToTarget;
            Vector3 finalScreenEdgePosition = screenEdgePosition + screenEdgeOffsetVector;

            pointer.up = localPosToTarget;
            transform.position = finalScreenEdgePosition;
            pointer.gameObject.SetActive(true);
        }
    }
}
