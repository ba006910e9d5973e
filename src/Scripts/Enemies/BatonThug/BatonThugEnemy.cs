/*
 * Melee thug that faces the player, swings when within 0.3 units and its cooldown has elapsed, and
 * can show torch effects. Update flips the sprite toward the player, and Attack then reads that
 * flip to place the weapon hitbox on the facing side. CanAttack accumulates the timer that Attack
 * resets.
 */
using CalveDex.Managers;
using System.Collections;
using UnityEngine;

public class BatonThugEnemy : Enemy
{
    [SerializeField] private Transform _enemyWeaponHitbox;
    [SerializeField] private float _enemyWeaponOffsetX;

    protected float _attacksIntervalCountdown;
    [SerializeField] protected float _attacksInterval;

    [SerializeField]
    [Header("VFX Dependencies")]
    private bool _isTorchThug;

    [SerializeField]
    private Transform _torchVFX;

    [SerializeField] private GameObject _torchAttackVFX;

    protected override void OnEnable()
    {
        // A random start within the cooldown staggers the first swings of thugs enabled together.
        _attacksIntervalCountdown = Random.Range(0, _data.CalcCooldown());

        base.OnEnable();
    }

    protected override void Update()
    {
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) return;

        // Dead thugs keep setting the damage trigger and skip movement and facing.
        if (_isDead)
        {
            Animator.SetTrigger("takeDamage");
            return;
        }

        base.Update();
        bool running = !IsIdle;
        Animator.SetBool("isRunning", running);
        // flipX becomes true when the player is to the right; at equal x the previous facing
        // stays.
        if (PlayerRef.GetPlayerPosition().x > transform.position.x)
        {
            SpriteRenderer.flipX = true;
        }
        else if (PlayerRef.GetPlayerPosition().x < transform.position.x)
        {
            SpriteRenderer.flipX = false;
        }

        if (_isTorchThug) FlipTorchVFX();
    }

    public override void Attack()
    {
        base.Attack();

        Vector3 tmp = _enemyWeaponHitbox.localPosition;
        // E.g. an offset of 0.2 puts the hitbox at x 0.2 when flipX is true (player to the right),
        // and at -0.2 otherwise.
        float xOffset = SpriteRenderer.flipX ? _enemyWeaponOffsetX : -_enemyWeaponOffsetX;
        tmp.x = xOffset;
        _enemyWeaponHitbox.localPosition = tmp;

        if (_isTorchThug) { StartCoroutine(SpawnTorchAttackVfxCoroutine()); }

        Animator.SetTrigger("attack");
        StopRunning(1f);
        _attacksIntervalCountdown = 0;
    }

    private IEnumerator SpawnTorchAttackVfxCoroutine()
    {
        yield return new WaitForSeconds(0.25f);

        var tmp = Instantiate(_torchAttackVFX, transform.position, transform.rotation);

        // Mirrors the spawned effect when flipX is false, so it matches the side the hitbox was
        // moved to.
        if (!SpriteRenderer.flipX)
        {
            var curScale = tmp.transform.localScale;
            curScale.x *= -1;
            tmp.transform.localScale = curScale;
        }
    }

    protected override bool CanAttack()
    {
        // The timer grows before the early exits, so it keeps counting while dead or while the
        // player is invisible.
        _attacksIntervalCountdown += Time.deltaTime;

        if (_isDead) return false;
        if (GameplayManager.Services.IsInvisible) return false;
        if (Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition()) >= 0.3f) return false;

        float cd = Data.CalcCooldown();
        if (_attacksIntervalCountdown < cd) return false;

        return true;
    }

    public void FlipTorchVFX()
    {
        Vector3 tmp = _torchVFX.localPosition;
        float xOffset = SpriteRenderer.flipX ? -.147f : .147f;
        tmp.x = xOffset;
        _torchVFX.localPosition = tmp;
    }
}
