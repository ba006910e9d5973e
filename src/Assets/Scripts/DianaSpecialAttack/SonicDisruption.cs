/*
 * Runs a timed special attack: releasing it spawns a projectile under the character's weapon
 * transform, runs that projectile's TargetEnemies coroutine on this component, and after
 * _data.EffectValueCondition seconds raises the stop event, destroys the projectiles still active
 * and clears IsActive.
 */
using UnityEngine;
using CalveDex.Weapons;
using UnityEngine.Events;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class SonicDisruption : SpecialAttack
{
    [SerializeField] private SonicDisruptionProjectile _sonicDisruptionProjectile;
    [SerializeField]
    [Header("Events")]
    private UnityEvent _onAttack;
    [SerializeField] private UnityEvent _onAttackStopped;

    private readonly List<SonicDisruptionProjectile> _activeSonic = new List<SonicDisruptionProjectile>();

    /// <summary>
    /// Whenever IsActive is false, every coroutine this component started is stopped, including
    /// each projectile's TargetEnemies, because Unity ties a coroutine to the component that
    /// started it; base.ReleaseSpecialAttack sets IsActive before any coroutine starts, so the ones
    /// it starts are not stopped.
    /// </summary>
    private void Update()
    {
        if (!IsActive)
        {
            StopAllCoroutines();
        }
    }
    public override void ReleaseSpecialAttack()
    {
        base.ReleaseSpecialAttack();
        _onAttack?.Invoke();

        Attack();

        StartCoroutine(SkillCoundown());
    }

    private void Attack()
    {
        var sonic = Instantiate(_sonicDisruptionProjectile, CharacterController.Services.WeaponTransform);
        sonic.SetActive(true);
        StartCoroutine(sonic.TargetEnemies());
        _activeSonic.Add(sonic);
    }

    private void DestroyActiveSonic()
    {
        // Only projectiles whose IsActive is true are destroyed, but the list is cleared either
        // way.
        var activeSonicList =
            _activeSonic.FindAll(blackBatObject => blackBatObject.IsActive).ToList();

        foreach (var blackbat in activeSonicList)
        {
            Destroy(blackbat.gameObject);
        }

        _activeSonic.Clear();
    }

    public IEnumerator SkillCoundown()
    {
        yield return new WaitForSeconds(_data.EffectValueCondition);
        _onAttackStopped?.Invoke();
        DestroyActiveSonic();
        IsActive = false;
    }

}
