/*
 * Gives a pistol bullet its velocity and forwards kills to the owning weapon. When the
 * PlayerWeapon on this object reports a damaged enemy that is now dead, the weapon's
 * movement-speed passive and evolution effect are each asked to trigger. Initialize must run
 * before any hit, since both handlers use _weapon.
 */
using CalveDex.Weapons;
using UnityEngine;

public class CenturyPistolProjectile : Weapon
{
    [Header("Local Dependencies")]
    [SerializeField] private Rigidbody2D _rigidbody2D;
    [SerializeField] private PlayerWeapon _playerWeapon;

    private CenturyPistolWeapon _weapon;
    
    private void Awake()
    {
        _playerWeapon.AfterEnemyDamaged += TryTriggerMovementSpeedPassive;
        _playerWeapon.AfterEnemyDamaged += TryTriggerEvolutionEffect;
    }

    public void Initialize(CenturyPistolWeapon weapon, Vector2 shootDir)
    {
        _weapon = weapon;
        
        // A direction that is not normalized also scales the speed.
        _rigidbody2D.velocity = shootDir * ProjectileSpeed;
    }

    private void TryTriggerMovementSpeedPassive(Enemy enemy)
    {
        if (enemy._isDead)
        {
            _weapon.TryTriggerMovementSpeedPassive();
        }
    }

    private void TryTriggerEvolutionEffect(Enemy enemy)
    {
        if (enemy._isDead)
        {
            _weapon.TryTriggerEvolutionEffect();
        }
    }

    /// <summary>
    /// Fills missing references in the editor from components on the same object.
    /// </summary>
    private void OnValidate()
    {
        if (_rigidbody2D == null)
        {
            _rigidbody2D = GetComponent<Rigidbody2D>();
        }
        
        if (_playerWeapon == null)
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
        }
    }
}
