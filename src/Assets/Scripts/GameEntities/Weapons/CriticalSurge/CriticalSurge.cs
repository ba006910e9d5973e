/*
 * Runs a timed buff that raises critical rate and effect radius in the shared weapon stat-modifier
 * data. It shows a VFX object spawned at the character's position under this object. After the
 * duration it subtracts the same bonuses, destroys the VFX and clears the active flag. The bonus
 * values and duration are read in Awake from the current character's special-attack data.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

public class CriticalSurge : SpecialAttack
{
    float critRateBonus;
    float effectRadiusBonus;
    float duration;
    GameObject cacheVfx;

    public GameObject vfxPrefab;
    Vector3 posZ;

    [SerializeField][Header("Events")] UnityEvent _onLaunch;
    [SerializeField] UnityEvent _onEffect;
    [SerializeField] UnityEvent _onEnd;

    void Awake()
    {
        critRateBonus = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.Effect;
        effectRadiusBonus = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.BonusEffect;
        duration = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.EffectValueCondition;
    }

    public override void ReleaseSpecialAttack()
    {
        base.ReleaseSpecialAttack();
        _onLaunch?.Invoke();
        // StartCoroutine runs the coroutine up to its first wait at once, so _onEffect fires right
        // after _onLaunch and before the bonuses are added below.
        StartCoroutine(Co_CriticalSurge());
        posZ = new Vector3(CharacterController.Services.transform.position.x, CharacterController.Services.transform.position.y,
                                    CharacterController.Services.transform.position.z);

        var crit = Instantiate(vfxPrefab, posZ, Quaternion.identity);

        // Parent the instantiated object to this object
        crit.transform.SetParent(gameObject.transform);
        cacheVfx = crit;
        CharacterData additionalStatsData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon);

        additionalStatsData.CriticalRate += critRateBonus;
        additionalStatsData.Radius += effectRadiusBonus;
    }

    IEnumerator Co_CriticalSurge()
    {
        _onEffect?.Invoke();
        yield return new WaitForSeconds(duration);
        // Subtracting the same amounts restores the modifier data to its earlier values, as long
        // as nothing else changed them in between.
        CharacterData additionalStatsData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon);
        additionalStatsData.CriticalRate -= critRateBonus;
        additionalStatsData.Radius -= effectRadiusBonus;
        Destroy(cacheVfx);
        _onEnd?.Invoke();
        IsActive = false;
    }
}
