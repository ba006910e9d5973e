/*
 * A UI pip at the screen edge that follows the height of an offscreen projectile's spawn point.
 * The spawner calls SetOriginalSpawnPos. After that, each LateUpdate turns that world point into a
 * viewport height and maps it onto the canvas reference resolution, keeping the pip OffsetX from
 * its anchor horizontally. ShootOffscreenProjectile raises its event and marks the pip as fired.
 * If the object is destroyed before that, OnObjectDestroyedBeforeShooting is raised instead.
 * OnAnimationFinished is called from an animation and destroys the object.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HazardRoom_OffscreenProjectileWarningPip : MonoBehaviour
{
  [field: SerializeField] public RectTransform RectTransform { get; private set; }
  [field: SerializeField] public RectTransform ImageRectTransform { get; private set; }
  [field: SerializeField] public float OffsetX { get; private set; } = 20f;

  // Pass out events because we have animations & references already shutdown
  public UnityEvent OnShootOffscreenProjectile;
  public UnityEvent OnObjectDestroyedBeforeShooting;

  private Camera _mainCam;
  private CanvasScaler _canvasScaler;

  private Vector3 _originalSpawnPos;
  private bool _spawnedToRight;
  private bool _fired;

  private void Awake()
  {
    _mainCam = Camera.main;
    _canvasScaler = GameplayUIManager.Services.GetComponent<CanvasScaler>();
  }

  private void LateUpdate()
  {
    Vector2 viewportPos = _mainCam.WorldToViewportPoint(_originalSpawnPos); // [0, +1]
    Vector2 resolution = _canvasScaler.referenceResolution;
    float halfHeight = resolution.y * 0.5f;
    // Viewport y 0.5 maps to 0. Example: reference height 1080 and viewport y 0.75 give 810 - 540
    // = 270.
    float posY = (resolution.y * viewportPos.y) - halfHeight;

    // X is mirrored: a pip for a projectile spawned to the left sits at +OffsetX, and one spawned
    // to the right sits at -OffsetX.
    Vector2 newPos = new(OffsetX * (_spawnedToRight ? -1f : 1f), posY);
    RectTransform.anchoredPosition = newPos;
  }

  private void OnDestroy()
  {
    if (!_fired)
    {
      OnObjectDestroyedBeforeShooting?.Invoke();
    }
  }

  public void SetOriginalSpawnPos(Vector3 originalSpawnPos, bool spawnedToRight)
  {
    _originalSpawnPos = originalSpawnPos;
    _spawnedToRight = spawnedToRight;

    // Flip the whole transform because the pivot is at the point of the arrow
    if (!spawnedToRight)
    {
      ImageRectTransform.rotation = Quaternion.Euler(0f, 180f, 0f);
    }
  }

  public void ShootOffscreenProjectile()
  {
    OnShootOffscreenProjectile?.Invoke();
    // Setting _fired stops OnDestroy from raising OnObjectDestroyedBeforeShooting later.
    _fired = true;
  }

  // Animation Callbacks

  public void OnAnimationFinished()
  {
    Destroy(gameObject);
  }
}
