/*
 * Grants a timed rage: it adds a power bonus and lowers the cooldown multiplier on the weapon stat
 * modifier data, shows an effect on the player, and undoes both changes after the set duration.
 * ReleaseSpecialAttack applies the buffs and starts Co_PatheticRage, which waits, reverses the
 * same amounts, removes the effect and clears IsActive.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

public class PatheticRage : SpecialAttack
{
    private float cooldownBuff;
    private float damageBuff;
    private float duration;

    public GameObject vfxPrefab;
    private Vector3 posZ;
    private GameObject cacheVfx;

    [SerializeField, Header("Events")] private UnityEvent _onLaunch;
    [Header("Events"), SerializeField] private UnityEvent _onEffect;
    [SerializeField, Header("Events")] private UnityEvent _onEnd;


    List<float> cacheCooldown= new List<float>();
    List<float> cacheDamage = new List<float>();

    private void Awake()
    {
        // Effect is negated, so adding cooldownBuff lowers the multiplier. For example, an Effect
        // of 0.2 lowers CooldownMultiplier by 0.2 for the duration.
        cooldownBuff = -GameplayManager.CurrentCharacterData.CharacterSpecialAttack.Effect;
        damageBuff = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.BonusEffect;
        duration = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.EffectValueCondition;
    }

    public override void ReleaseSpecialAttack()
    {
        base.ReleaseSpecialAttack();
        
        _onLaunch?.Invoke();
        // The coroutine runs up to its first wait right away, so _onEffect fires right after
        // _onLaunch and before the effect is spawned or the buffs are applied. The reversal comes
        // only after the wait.
        StartCoroutine(Co_PatheticRage());

        posZ= new Vector3(CharacterController.Services.transform.position.x, CharacterController.Services.transform.position.y, CharacterController.Services.transform.position.z);
        GameObject rageVfx = Instantiate(vfxPrefab, posZ, Quaternion.identity);
        // The effect is spawned at the player's position and made a child of this attack's object.
        rageVfx.transform.SetParent(this.gameObject.transform);
        cacheVfx = rageVfx;

        CharacterData weaponDamageModifierData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon);

        weaponDamageModifierData.Power += damageBuff;
        weaponDamageModifierData.CooldownMultiplier += cooldownBuff;

    }

    IEnumerator Co_PatheticRage()
    {
        _onEffect?.Invoke();
        yield return new WaitForSeconds(duration);
        
        CharacterData weaponDamageModifierData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon);

        // The same stored amounts are subtracted, so the modifier values return to what they were
        // before the launch.
        weaponDamageModifierData.Power -= damageBuff;
        weaponDamageModifierData.CooldownMultiplier -= cooldownBuff;

        Destroy(cacheVfx);
        _onEnd?.Invoke();
        cacheDamage.Clear();
        cacheCooldown.Clear();

        IsActive = false;
    }

}
