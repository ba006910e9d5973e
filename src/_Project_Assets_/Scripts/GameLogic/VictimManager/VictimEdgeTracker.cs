using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An arrow at the screen's edge that points at the spawned victim while it is off screen.
/// It goes once the victim is picked up.
/// </summary>
public class VictimEdgeTracker : MonoBehaviour
{
    private Vector3 trackedPosition;
    private Camera cachedCamera;
    public Transform pointer;
    public float screenEdgeOffset = 1.0f;
    private float zOffset = 1.0f;
    public GameObject spriteObj;
    public GameObject target { get; set; }
    private UnityAction onVictimPickedUp;

    private void Awake()
    {
        cachedCamera = Camera.main;
    }

    private void Start()
    {
        onVictimPickedUp = delegate
        { GameplayManager.Services.victimArrowManager.RemoveVictimArrowConnector(this); };
        LevelManager.Services.onVictimPickedUp.AddListener(onVictimPickedUp);
    }

    private void OnDestroy()
    {
        if (onVictimPickedUp == null)
        {
            return;
        }

        if (LevelManager.Services)
        {
            LevelManager.Services.onVictimPickedUp.RemoveListener(onVictimPickedUp);
        }
    }

    public void SetTrackerPosition(Transform victimPosition)
    {
        trackedPosition = victimPosition.position;
        target = victimPosition.gameObject;
    }

    public void OnUpdate()
    {
        SetTrackerPosition(target.transform);

        // The world space rect of the screen
        Vector2 min = cachedCamera.ViewportToWorldPoint(new Vector3(0, 0, cachedCamera.nearClipPlane));
        Vector2 max = cachedCamera.ViewportToWorldPoint(new Vector3(1, 1, cachedCamera.nearClipPlane));

        // The camera to victim vector, projected on the XY plane
        Vector3 cameraToTarget = trackedPosition - cachedCamera.transform.position;
        cameraToTarget.z = 0;
        cameraToTarget.Normalize();

        // The tracked position clamped to the screen rect
        Vector3 edgePosition = new Vector3(
            Mathf.Clamp(trackedPosition.x, min.x, max.x),
            Mathf.Clamp(trackedPosition.y, min.y, max.y),
            zOffset);

        if (edgePosition.x == trackedPosition.x && edgePosition.y == trackedPosition.y)
        {
            // The victim is on screen
            HideTracker();
            transform.position = edgePosition;
            return;
        }

        ShowTracker();

        // Offset a little inward the screen
        pointer.up = cameraToTarget;
        transform.position = edgePosition + screenEdgeOffset * -cameraToTarget;
    }

    public void HideTracker()
    {
        pointer.gameObject.SetActive(false);
        spriteObj.SetActive(false);
    }

    public void ShowTracker()
    {
        pointer.gameObject.SetActive(true);
        spriteObj.SetActive(true);
    }
}
