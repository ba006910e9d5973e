/*
 * Shows an off-screen indicator for a boss: OnUpdate must be called by the owner each frame, and
 * it re-reads the target's position, clamps it to the main camera's world-space screen rect and
 * places the indicator there. The indicator is pushed slightly inward and turned toward the boss.
 * Visibility uses the active Cinemachine brain's output camera frustum against the enemy
 * renderer's bounds, and it switches the pointer and sprite on or off. Start needs target already
 * assigned and registers an OnDead listener that asks bossArrowManager to remove this tracker;
 * OnDestroy unregisters it.
 */
using Cinemachine;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class BossEdgeTracker : MonoBehaviour
{
    private Vector3 trackedPosition;
    private Camera cachedCamera;
    public Transform pointer;
    public float screenEdgeOffset = 1.0f;
    private float zOffset = 1.0f;
    public float offset;
    public GameObject spriteObj;
    public GameObject target { get; set; }
    private UnityAction onTargetDead;

	private void Awake()
    {
        cachedCamera = Camera.main;
    }

	private void Start()
	{
        this.transform.localPosition = Vector3.zero;
        // The delegate is kept in a field so OnDestroy can remove this exact instance; a new
        // lambda there would not match the registered listener.
        onTargetDead = delegate
        { CalveDex.Managers.GameplayManager.Services.bossArrowManager.RemoveBossArrowConnector(this); };
		target.GetComponent<Enemy>().OnDead.AddListener(onTargetDead);
	}

	private void Update()
	{
        // This is a second removal path, independent of OnDead, for an enemy flagged dead whose
        // object is already inactive.
        if (target.GetComponent<Enemy>()._isDead && !target.gameObject.activeSelf)
        {
            CalveDex.Managers.GameplayManager.Services.bossArrowManager.RemoveBossArrowConnector(this);
        }
	}

    public void OnDestroy()
	{
        // Each early return skips unsubscribing. For example, if the tracker is destroyed before
        // Start ran, onTargetDead is still null.
        if (target == null)
        {
            return;
        }

        Enemy enemy = target.GetComponent<Enemy>();
        if (enemy == null)
        {
            return;
        }

        if (onTargetDead == null)
        {
            return;
        }

        enemy.OnDead.RemoveListener(onTargetDead);
    }

    public void SetTrackerPosition(Transform bossPosition)
    {
		trackedPosition = bossPosition.position;
        target = bossPosition.gameObject;
	}

	public bool IsTargetVisibleOnScreen()
	{
		var campos = CinemachineCore.Instance.GetActiveBrain(0).OutputCamera;
		var frustumPlanes = GeometryUtility.CalculateFrustumPlanes(campos);
		var result = false;

		// With no renderer, result stays false, so OnUpdate treats the boss as off screen and
		// shows the indicator.
		if (target.GetComponent<Enemy>().Renderer != null)
		{
			result = GeometryUtility.TestPlanesAABB(frustumPlanes, target.GetComponent<Enemy>().Renderer.bounds);
		}

		return result;
	}

    private void FixedUpdate()
    {
    }

    public void OnUpdate()
    {
		SetTrackerPosition(target.transform);

        // Calculate the world space rect of the screen
        Vector2 min = cachedCamera.ViewportToWorldPoint(new Vector3(0, 0, cachedCamera.nearClipPlane));
        Vector2 max = cachedCamera.ViewportToWorldPoint(new Vector3(1, 1, cachedCamera.nearClipPlane));
        Bounds screenBounds = new Bounds();
        // Casting to Vector2 drops z. With an orthographic camera at the origin, size 5 and a 16:9
        // view, this gives min (-8.89,-5) and max (8.89,5).
        screenBounds.SetMinMax(min, max);

        // The cameraToTarget vector is the camera to object vector projected on the XY plane.
        Vector3 camPosition = cachedCamera.transform.position;
        Vector3 cameraToTarget = trackedPosition - camPosition;
        // Flattening before normalizing keeps only the screen-plane direction. For a target at
        // (10,0,0) and the camera at (0,0,-10), (10,0,10) becomes (10,0,0), then (1,0,0).
        cameraToTarget.z = 0;
        cameraToTarget.Normalize();

        // Clamp the tracked position to the screen bounds.
        Vector3 plane = new Vector3(Mathf.Clamp(trackedPosition.x, screenBounds.min.x, screenBounds.max.x), Mathf.Clamp(trackedPosition.y, screenBounds.min.y, screenBounds.max.y), zOffset);

        if (IsTargetVisibleOnScreen())
        {
			HideTracker();
		}
		else
		{
            ShowTracker();
		}

		// plane.z is zOffset, so this matches only when the target lies inside the rect and its z
		// equals zOffset; otherwise the edge placement below runs.
		if (plane.Equals(trackedPosition))
		{
            // Object is on screen!
            transform.position = plane;
            return;
        }

        // Offset a little inward the screen
        Vector3 offset = screenEdgeOffset * -cameraToTarget;
        Vector3 pos = plane + offset;

		// The pointer's local up axis is aimed along the flattened direction to the boss.
		pointer.up = cameraToTarget;

        transform.position = pos;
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
