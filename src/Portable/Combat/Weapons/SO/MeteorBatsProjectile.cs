/*
 * Drops a meteor bat onto a position and damages all enemies within Radius when it lands. The
 * visuals child starts offset above the object and tweens down to its origin at ProjectileSpeed.
 * The hit then goes through the attached PlayerWeapon, with the current special attack marked
 * active only while it runs.
 */
using System.Collections;
using CalveDex.Manager;
using CalveDex.Weapons;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class MeteorBatsProjectile : Weapon
{
    [Header("Local Dependencies")]
    [SerializeField] private Transform _projectileVisualsTransform;
    [SerializeField] private PlayerWeapon _playerWeapon;

    [Header("Events")]
    public UnityEvent<Vector3, Quaternion> OnProjectileImpact;

    [SerializeField, Header("Settings")] private Ease _projectileEasing = Ease.Linear;
    private float _projectileSpeed;

    private void Awake()
    {
        // Sets the weapon data to level 1 and links the PlayerWeapon to the current special attack
        // before any hit happens.
        _data.SetLevel(1);
        _playerWeapon.SpecialAttack = SpecialAttackManager.Services.currentSpecialAttack;
    }

    /// <summary>
    /// Called right after Instantiate, so the position is already set when Start runs later and
    /// measures the impact area.
    /// </summary>
    public void Initialize(Enemy enemy)
    {
        transform.position = enemy.transform.position;
    }

    private IEnumerator Start()
    {
        // The fall time is the visual offset divided by speed. For example, an offset of 10 and a
        // speed of 5 give a 2 second fall.
        float duration = _projectileVisualsTransform.localPosition.y / ProjectileSpeed;
        yield return _projectileVisualsTransform.DOLocalMove(Vector3.zero, duration).SetEase(_projectileEasing).WaitForCompletion();
        SpecialAttack specialAttack = SpecialAttackManager.Services.currentSpecialAttack;
        // The previous IsActive value is saved and put back after the hits, so the area damage
        // does not change the attack's own active state.
        bool wasActive = specialAttack.IsActive;
        specialAttack.IsActive = true;
        // Only the Enemy results in the circle are hit; other damageables are skipped.
        var list = DamageableHelper.FindAllDamageablesInCircle(transform.position, Radius);
        foreach (var target in list)
        {
            if (target is Enemy enemy)
            {
                _playerWeapon.HitDamageable(enemy);
            }
        }
        specialAttack.IsActive = wasActive;
        OnProjectileImpact?.Invoke(transform.position, Quaternion.identity);
    }

    private void OnDrawGizmosSelected()
    {
        if (_data == null)
        {
            return;
        }

        // Editor-only view of the impact radius while the object is selected.
        Gizmos.DrawWireSphere(transform.position, Data.Radius);
    }

    private void OnValidate()
    {
        // Fills the PlayerWeapon reference from the same GameObject in the editor when it is not
        // set.
        if (_playerWeapon == null)
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
        }
    }
}
