/*
 * Casts a growing projectile that rises above the caster, then fires sub-projectiles at random
 * on-screen enemies at fixed intervals while a power buff is active. ReleaseSpecialAttack starts
 * two coroutines at once: Co_Buff adds the power bonus for _bonusDuration, and
 * SummonInitProjectile moves and grows the first projectile for _spawnDelay seconds. It then calls
 * SummonProjectiles, which starts SpawnProjectiles; that loop stops when the buff window minus the
 * opening delay has passed or when no enemy is on screen, and then clears IsActive. Values come
 * from the current character's special attack data, read in Awake.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using CalveDex.Managers;
using CalveDex.Manager;
using Cinemachine;

public class Skullpocalypse : SpecialAttack
{
    [Header("Modifiable VFX")]
    public SkullpocalypseProjectile initProjectile;
    public SkullpocalypseProjectile subProjectile;

    [Header("VFX dependencies")]
    [SerializeField] private GameObject _skullpocalypseCastVfxPrefab;
    private Transform _skullpocalypseCastObjectOriginTransform;
    private GameObject _skullpocalypseCastVfx;

    [Header("Modifiable Projectile Spawn Interval")]
    public float _spawnInterval;
    public float _spawnDelay;

    [Header("Events")]
    [SerializeField, Tooltip("Called only once.")] private UnityEvent _onInitProjectileShot;
    [SerializeField, Tooltip("Called only once.")] private UnityEvent _onAttack;
    [SerializeField, Tooltip("Called only once.")] private UnityEvent _onProjectileExplode;

    [SerializeField, Tooltip("Called for each projectile.")] private UnityEvent _onProjectileShot;

    private float _projectileDamage;
    private float _projectileDuration;

    private float _powerBonus;
    private float _bonusDuration;

    /// <summary>
    /// Reads the attack's values once from the current character data: Effect and
    /// EffectValueCondition feed the projectile fields, and BonusEffect and
    /// BonusEffectValueCondition give the power bonus and how long it lasts.
    /// </summary>
    private void Awake()
    {
        _projectileDamage = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.Effect;
        _projectileDuration = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.EffectValueCondition;

        _powerBonus = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.BonusEffect;
        _bonusDuration = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.BonusEffectValueCondition;
    }

    public override void ReleaseSpecialAttack()
    {
        base.ReleaseSpecialAttack();

        StartCoroutine(Co_Buff());
        StartCoroutine(SummonInitProjectile());
    }

    #region Buff Coroutines
    public IEnumerator Co_Buff()
    {
        // The bonus goes onto the weapon stat modifier data and is later taken off again, with the
        // same _powerBonus amount.
        CharacterData additionalStatsData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon);
        additionalStatsData.Power += _powerBonus;

        // _bonusDuration also bounds the projectile loop in SpawnProjectiles, so the buff and the
        // barrage end at about the same time.
        yield return new WaitForSeconds(_bonusDuration);

        additionalStatsData.Power -= _powerBonus;
    }
    #endregion

    public IEnumerator SummonInitProjectile()
    {
        _onInitProjectileShot?.Invoke();

        SpawnCastVFX();

        Vector3 position = transform.position;
        Vector3 scale = transform.localScale;

        // The first projectile is spawned at this object's position with no rotation.
        Component projectileSpawnVFX = Instantiate(initProjectile, position, Quaternion.identity);
        // Target is 6 units above the start, and size grows by 5 on x and y. For example, a scale
        // of (1, 1, 1) tweens to (6, 6, 1) over _spawnDelay seconds.
        Vector3 targetPos = position + new Vector3(0, 6f);
        Vector3 projectileSize = scale + new Vector3(5, 5);

        projectileSpawnVFX.transform.DOMove(targetPos, _spawnDelay);
        projectileSpawnVFX.transform.DOScale(projectileSize, _spawnDelay);

        yield return new WaitForSeconds(_spawnDelay);

        _onProjectileExplode?.Invoke();

        // Sub-projectiles come out of the point the first projectile rose to.
        SummonProjectiles(targetPos);
    }

    private void SummonProjectiles(Vector3 spawnPos)
    {
        // get bounds of screen
        Vector3 position = transform.position;

        // The camera comes from the active Cinemachine brain, read at the moment the projectiles
        // are summoned.
        Camera mainCamera = CinemachineCore.Instance.GetActiveBrain(0).OutputCamera;

        float cameraAspect = mainCamera.aspect;
        float cameraSize = mainCamera.orthographicSize;
        // Width is aspect times orthographic size. Both values build a rectangle centered on this
        // object's position.
        float width = cameraAspect * cameraSize;
        float height = (1.0f / cameraAspect) * cameraSize;

        Vector2 bottomLeft = new Vector2(position.x - width, position.y - height);
        Vector2 topRight = new Vector2(position.x + width, position.y + height);

        StartCoroutine(SpawnProjectiles(bottomLeft, topRight, position, spawnPos));
        _onAttack?.Invoke();
    }

    private IEnumerator SpawnProjectiles(Vector2 leftBound, Vector2 rightBound, Vector3 center, Vector3 spawnPos)
    {
        float elapsedTime = 0f;
        // The loop has _bonusDuration - _spawnDelay seconds left, because the opening projectile
        // already used _spawnDelay. For example, with 5, 1 and _spawnInterval 0.5, elapsedTime
        // runs 0, 0.5, … 3.5, which gives 8 shots.
        while (elapsedTime < _bonusDuration - _spawnDelay)
        {
            Vector2 playerDirection = transform.right;

            // The enemy list is rebuilt on every shot, so each projectile picks from the enemies
            // alive at that moment.
            var enemies = DamageableHelper.FindAllEnemiesInScreen().ToList();
            if (enemies.Count <= 0)
            {
                // With no enemy on screen the barrage ends at once, skips the remaining intervals
                // and goes straight to clearing IsActive.
                break;
            }

            Quaternion targetRotation = Quaternion.Euler(0, 0, Mathf.Atan2(playerDirection.y, playerDirection.x));
            SkullpocalypseProjectile projectile = Instantiate(subProjectile, spawnPos, targetRotation);
            // Each projectile gets a target picked at random from all on-screen enemies, so one
            // enemy can be picked several times.
            Vector2 target = enemies[Random.Range(0, enemies.Count)].CenterPosition;
            projectile.Initialize(target, this);
            projectile.Shoot();


            _onProjectileShot?.Invoke();

            elapsedTime = elapsedTime + _spawnInterval;
            yield return new WaitForSeconds(_spawnInterval);
        }

        // IsActive is cleared only here, after the loop ends.
        IsActive = false;
    }

    #region VFX Spawning Methods

    void SpawnCastVFX()
    {
        // An empty origin object is made a child of the character's CenterTransform at local zero,
        // and the cast effect is made its child, so the effect follows the character. Any
        // exception during this is logged instead of passed on.
        try
        {
            GameObject castObjectOrigin = new GameObject();
            castObjectOrigin.name = "Skullpocalypse Object Origin";
            _skullpocalypseCastObjectOriginTransform = castObjectOrigin.transform;
            _skullpocalypseCastObjectOriginTransform.SetParent(CharacterController.Services.CenterTransform);
            _skullpocalypseCastObjectOriginTransform.localPosition = Vector3.zero;

            _skullpocalypseCastVfx = Instantiate(_skullpocalypseCastVfxPrefab, _skullpocalypseCastObjectOriginTransform);
        }
        catch
        {
            Debug.LogError("Error instantiaing Skullpocalypse Origin object");
        }
    }
    #endregion
}
