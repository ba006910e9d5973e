/*
 * Spawns a hazard that enters from a random side of the screen. Initialize picks the left or right
 * viewport edge and a random height, places this object there, and creates a warning pip on a UI
 * panel at the matching edge. The pip's events then either fire a bullet horizontally across the
 * screen or destroy this shooter without firing.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.UI;

public class HazardRoom_OffscreenProjectileShooter : MonoBehaviour
{
    [Header("Local Dependencies")]

    [SerializeField] private BulletEnemyWeapon _bulletPrefab;
    [SerializeField] private Vector2 _verticalViewportSpawnRange = new(0.1f, 0.9f);
    [SerializeField] private float _damage;
    [SerializeField] private float _speed;

    [SerializeField] private HazardRoom_OffscreenProjectileWarningPip _warningPipPrefab;
    private HazardRoom_OffscreenProjectileWarningPip _warningPip;

    private bool _spawnToRight;
    private Vector3 _viewportVector;

    public void Initialize(RectTransform panel)
    {
        var audioServices = GameplayUIManager.Services;
        var canvasScaler = audioServices.GetComponent<CanvasScaler>();
        Vector2 resolution = canvasScaler.referenceResolution;

        // Roughly even chance of the right edge (viewport x 1) or the left edge (x 0).
        _spawnToRight = Random.Range(0f, 1f) > 0.5f;

        float viewportY = Random.Range(_verticalViewportSpawnRange.x, _verticalViewportSpawnRange.y);
        _viewportVector = new Vector3(_spawnToRight ? 1 : 0, viewportY, 0);

        Vector3 spawnPos = Camera.main.ViewportToWorldPoint(_viewportVector);
        spawnPos.z = 15;
        transform.position = spawnPos;

        _warningPip = Instantiate(_warningPipPrefab, panel);

        var pipTransform = _warningPip.RectTransform;
        var anchorValue = new Vector2(_spawnToRight ? 1 : 0, .5f);
        pipTransform.anchorMin = anchorValue;
        pipTransform.anchorMax = anchorValue;
        pipTransform.pivot = anchorValue;

        // The pip is anchored at the vertical middle, so y is an offset from centre: a reference
        // height of 1080 and viewportY 0.25 give 270 - 540 = -270.
        float halfHeight = resolution.y * .5f;
        // Negated on the right edge so the pip's offset points inward from either side.
        float offsetX = _warningPip.OffsetX * (_spawnToRight ? -1 : 1);
        float y = resolution.y * viewportY - halfHeight;

        var position = new Vector2(offsetX, y);
        pipTransform.anchoredPosition = position;

        _warningPip.SetOriginalSpawnPos(spawnPos, _spawnToRight);
        _warningPip.OnShootOffscreenProjectile.AddListener(ShootOffscreenProjectile);
        _warningPip.OnObjectDestroyedBeforeShooting.AddListener(DestroySelf);
    }

    private void ShootOffscreenProjectile()
    {
        // The edge x is recomputed from the camera at firing time, while y keeps the height chosen
        // in Initialize.
        var spawnPos = Camera.main.ViewportToWorldPoint(_viewportVector);
        spawnPos.y = transform.position.y;
        spawnPos.z = 15;

        Instantiate(_bulletPrefab, spawnPos, Quaternion.identity)
            .Launch((_spawnToRight ? Vector2.left : Vector2.right) * _speed, _damage);

        Destroy(gameObject);
    }

    private void DestroySelf()
    {
        Destroy(gameObject);
    }
}
