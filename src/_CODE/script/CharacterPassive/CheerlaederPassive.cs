/*
 * Grants a movement speed bonus once the player goes effectConditionValue seconds without taking
 * damage, and removes it on the next hit. Update counts time until the buff is applied.
 * OnPlayerDamaged calls TriggerPassive, which takes the bonus back if it was applied and restarts
 * the count.
 */
using CalveDex.Managers;
using UnityEngine;

public class CheerleaderPassive : CharacterPassive
{
    private bool _isApplied = false;
    private float _currentTimer = 0;

    private void OnEnable()
    {
        GameplayManager.Services.OnPlayerDamaged.AddListener(TriggerPassive);
    }

    private void OnDisable()
    {
        if (GameplayManager.Services == null)
            return;
        GameplayManager.Services.OnPlayerDamaged.RemoveListener(TriggerPassive);
    }

    void Update()
    {
        if (_isApplied)
        {
            return;
        }

        _currentTimer += Time.deltaTime;

        if (_currentTimer >= effectConditionValue)
        {
            _currentTimer = effectConditionValue;
            // ApplyBuff sets _isApplied, which stops Update from counting until damage resets it.
            ApplyBuff();
        }
    }

    private void ApplyBuff()
    {
        if (_isApplied)
        {
            return;
        }

        GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).MovementSpeed += effectBonus;
        _isApplied = true;

    }

    public override void TriggerPassive()
    {
        base.TriggerPassive();
        // The bonus is subtracted only if it was applied. Example: with effectConditionValue 3, a
        // hit at 2.5 s just resets the timer to 0, and the buff then arrives 3 s after that hit.
        if (_isApplied)
        {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCharacterPassive).MovementSpeed -= effectBonus;
        }
        RefreshPassive();

    }

    private void RefreshPassive()
    {
        _currentTimer = 0;
        _isApplied = false;

    }



}
