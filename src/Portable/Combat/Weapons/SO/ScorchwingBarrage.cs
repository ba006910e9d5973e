/*
 * Drops meteor bats every attackSpeed seconds for the configured duration. Each one hits a random
 * on-screen enemy, or a random point around this object when no enemy is visible.
 * ReleaseSpecialAttack starts both coroutines together; Co_StartBarrage keeps spawning while
 * IsActive is true, and BarrageCooldown clears IsActive after duration, which ends the loop at its
 * next check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;

public class ScorchwingBarrage : SpecialAttack
{

    public MeteorBatsProjectile meteorBat;
    private float duration;
    public float attackSpeed;

    [Header("Events")]
    [SerializeField] private UnityEvent _onAttack;

    private void Awake()
    {
        // Duration is the EffectValueCondition of the current character's special attack, read
        // once here.
        duration = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.EffectValueCondition;
    }

    public override void ReleaseSpecialAttack()
    {
        base.ReleaseSpecialAttack();

        StartCoroutine(Co_StartBarrage());
        StartCoroutine(BarrageCooldown());
    }

    private void SpawnBarrage()
    {
        // find enemies on screen
        var enemiesOnScreen = FindAllEnemiesInScreen().ToList();

        // if any, strike a random one; if not, strike a random point on screen
        if (enemiesOnScreen.Count > 0)
        {
            var enemy = enemiesOnScreen[Random.Range(0, enemiesOnScreen.Count)];

            // Initialize moves the meteor onto the chosen enemy before its Start runs.
            Instantiate(meteorBat).Initialize(enemy);
        }
        else
        {
            Vector3 position = transform.position;

            Camera mainCamera = CinemachineCore.Instance.GetActiveBrain(0).OutputCamera;
            float cameraAspect = mainCamera.aspect;
            float cameraSize = mainCamera.orthographicSize;
            float width = cameraAspect * cameraSize;
            // Width is aspect times orthographic size. Together with height, this builds a
            // rectangle centered on this object, and the random point is picked inside it.
            float height = (1.0f / cameraAspect) * cameraSize;

            Vector2 bottomLeft = new Vector2(position.x - width, position.y - height);
            Vector2 topRight = new Vector2(position.x + width, position.y + height);

            float spawnX = Random.Range(bottomLeft.x, topRight.x);
            float spawnY = Random.Range(bottomLeft.y, topRight.y);

            Vector3 spawnPosition = new Vector3(spawnX, spawnY, position.z);
            // The meteor is placed directly at the random point; it is not given an enemy.
            Instantiate(meteorBat, spawnPosition, Quaternion.identity);
        }
        _onAttack?.Invoke();
    }

    public IEnumerator BarrageCooldown()
    {
        yield return new WaitForSeconds(duration);
        StopCoroutine(Co_StartBarrage());
        IsActive = false;
    }

    private IEnumerator Co_StartBarrage()
    {
        // The condition is checked before each strike. For example, with duration 5 and
        // attackSpeed 1, strikes come at about 0 through 4 seconds, plus one at 5 if it runs
        // before BarrageCooldown.
        while (IsActive)
        {
            SpawnBarrage();

            yield return new WaitForSeconds(attackSpeed);
        }
    }
    protected IEnumerable<Enemy> FindAllEnemiesInScreen()
    {
        var mainCamera = CinemachineCore.Instance.GetActiveBrain(0).OutputCamera;

        var cameraPlanes = GeometryUtility.CalculateFrustumPlanes(mainCamera);
        // An enemy counts as on screen when its renderer bounds meet the camera frustum; enemies
        // with no Renderer are left out. The query is lazy and is run by the ToList in
        // SpawnBarrage.
        return EnemyManager.Services.EnemiesAlive.Where(enemy =>
        {
            return enemy.Renderer != null && GeometryUtility.TestPlanesAABB(cameraPlanes, enemy.Renderer.bounds);
        });
    }
}
