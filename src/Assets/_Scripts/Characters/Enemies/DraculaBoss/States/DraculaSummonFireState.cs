/*
 * Holds the boss and its active clones in place, facing the room centre and open to hits, while
 * fire prefabs spawn at random points on screen. Enter records an HP threshold and starts a
 * coroutine on the boss. The coroutine spawns one fire per cooldown until a minimum duration has
 * passed and the boss has lost the set share of its initial HP, then switches to the unsummon
 * state.
 */
using System.Collections;
using UnityEngine;

public class DraculaSummonFireState : IBossState {
    private const float SUMMON_FIRE_HEIGHT_SORT_ORDER = 15f;

    private readonly DraculaBoss _draculaBoss;
    private readonly Camera _mainCam;

    private float _endStateHealthThreshold;

    public DraculaSummonFireState(DraculaBoss draculaBoss) { 
        _draculaBoss = draculaBoss;
        _mainCam = Camera.main;
    }

    #region State Methods
    public void Enter() {
        Transform target = _draculaBoss.RoomCenterTransform;

        foreach (Enemy draculaClone in _draculaBoss.DraculaClones) {
            if (draculaClone.gameObject.activeSelf) {
                draculaClone.Animator.SetTrigger("DraculaSummonFire");
                draculaClone.SpriteRenderer.flipX = (target.position - draculaClone.transform.position).x > 0;
                draculaClone.HurtboxCollider2D.enabled = true;
                draculaClone.EnvironmentCollider2D.enabled = true;
            }
        }

        _draculaBoss.ToggleHurtReaction(false);
        _draculaBoss.Animator.SetTrigger("DraculaSummonFire");
        _draculaBoss.SpriteRenderer.flipX = (target.position - _draculaBoss.transform.position).x > 0;
        _draculaBoss.HurtboxCollider2D.enabled = true;
        _draculaBoss.EnvironmentCollider2D.enabled = true;
        // Freezing both position axes keeps hits and physics from moving the boss while it casts;
        // the unsummon state's Enter frees them again.
        _draculaBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;

        float amountToLose = _draculaBoss.InitialHP * _draculaBoss.SummonFireEndStateHealthLossPercentage;
        // With InitialHP 1000 and a loss percentage of 0.2, the amount is 200, so a boss that
        // enters at 800 HP leaves once its HP is 600 or less.
        _endStateHealthThreshold = _draculaBoss.HP - amountToLose;

        _draculaBoss.StartCoroutine(Co_SummonFire());
    }

    public void Execute() { }

    public void Exit() { }

    public void OnAnimationFinished() { }
    #endregion

    private IEnumerator Co_SummonFire() {
        float currentTime = 0f;

        float duration = _draculaBoss.SummonFireStateMinimumDuration;
        float cooldownTime = _draculaBoss.SummonFireCooldown;

        WaitForSeconds waitForCooldown = new WaitForSeconds(cooldownTime);

        // The loop runs while either condition holds. Time is counted in whole cooldowns, not real
        // time: with a minimum of 5 and a cooldown of 2, fires spawn at 0, 2 and 4, plus one more
        // per cooldown while HP stays above the threshold.
        while (currentTime < duration || _draculaBoss.HP > _endStateHealthThreshold) {
            Object.Instantiate(_draculaBoss.FirePrefab, GetFireSummonPosition(), Quaternion.identity);
            _draculaBoss._onSummonMeteor?.Invoke();
            yield return waitForCooldown;
            currentTime += cooldownTime;
        }

        _draculaBoss.SwitchToUnsummonClonesState();
    }

    private Vector3 GetFireSummonPosition() {
        Bounds bounds = _draculaBoss.SummonFireSpawnBounds;
        // The bounds are read as viewport coordinates, where 0 to 1 spans the camera view, and
        // converted to world space; the fixed constant then replaces z.
        Vector3 randomPositionViewport = Vector3.zero;

        randomPositionViewport.x = Random.Range(bounds.min.x, bounds.max.x);
        randomPositionViewport.y = Random.Range(bounds.min.y, bounds.max.y);

        Vector3 randomPositionWorld = _mainCam.ViewportToWorldPoint(randomPositionViewport);
        randomPositionWorld.z = SUMMON_FIRE_HEIGHT_SORT_ORDER;

        return randomPositionWorld;
    }
}
