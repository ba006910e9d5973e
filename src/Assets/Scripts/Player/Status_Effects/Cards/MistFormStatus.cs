using System.Collections;
using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// Player talent that makes the player invincible, transparent and boosted in power and attack
/// speed for _duration seconds. An immunity cooldown follows, during which it cannot start again.
/// </summary>
public class MistFormStatus : Status
{
    private Coroutine _statusRoutine;
    private float _duration;
    private float _cooldownDuration;
    private float _percent;
    private float _cdPercent;
    private bool _buffApplied;

    private readonly float _powerBoost = 1.5f;
    private readonly float _attackSpeedBoost = 0.20f;

    // Minimum parameters needed to initialize a status
    public MistFormStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;

        _duration = Duration;
        _cooldownDuration = ImmunityTime;
    }

    // Overridable methods

    // Used for status that have upgradable level system
    // Ex. Nose Candy 
    public override void Upgrade()
    {
        // Each upgrade adds 0.75 s. Reset restores the data duration.
        _duration += 0.75f;
    }

    // Used to start a status effect 
    // Depends on its implementation
    public override void Start()
    {
        if (_statusRoutine != null && !_isActive)
        {
            _owner.StopCoroutine(_statusRoutine);
        }

        // Start is ignored while the buff or its cooldown runs, since _isActive stays set for
        // both.
        if (!_isActive)
        {
            _statusRoutine = _owner.StartCoroutine(Co_MistFormStatus());
        }
    }

    // Used to refresh active status
    // Applies to status that has duration or timer
    // Ex. Freeze, Moon Stun
    public override void Refresh()
    {

    }

    public override void Reset()
    {
        _duration = Duration;
    }


    // Used to end a status
    // DO note that, this method is also used to overwrite a status
    // When overwriting a status (ex. ice cream overwriting ice cream or cursed ice cream)
    // All existing and new status are ended

    // Cancels the status effect
    public override void End()
    {
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
            _statusRoutine = null;
        }

        // _buffApplied shows whether the boost is still on, so ending during the cooldown does not
        // undo it twice.
        if (_buffApplied)
        {
            CharacterAnimationController.Services.TurnTransparencyOff();
            GameplayManager.Services.DecrementInvincibilityCounter();

            DebuffPlayer();
        }

        _isActive = false;
    }

    private IEnumerator Co_MistFormStatus()
    {
        _isActive = true;

        GameplayManager.Services.IncrementInvincibilityCounter();

        CharacterAnimationController.Services.TurnTransparencyOn();

        BuffPlayer();

        _percent = 0f;

        _cdPercent = 0;

        // _percent counts elapsed seconds upward here, unlike the 1-to-0 fills in other statuses.
        while (_percent < _duration)
        {
            _percent += Time.deltaTime;
            yield return null;
        }

        DebuffPlayer();

        CharacterAnimationController.Services.TurnTransparencyOff();

        GameplayManager.Services.DecrementInvincibilityCounter();

        // The cooldown runs after the buff has been removed. _isActive stays true, so Start is
        // ignored.
        while (_cdPercent < _cooldownDuration)
        {
            _cdPercent += Time.deltaTime;
            yield return null;
        }

        _statusRoutine = null;
        _isActive = false;
    }

    /// <summary>
    /// Returns the elapsed cooldown seconds for the icon. GetIconMaxDuration gives the matching
    /// maximum.
    /// </summary>
    public float GetIconTickDuration()
    {
        return _cdPercent;
    }

    public float GetIconMaxDuration()
    {
        return _cooldownDuration;
    }

    private void BuffPlayer()
    {
        // Uses the talent modifier data, not the power-up data used by other statuses.
        CharacterData sharedCharacterData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent);

        sharedCharacterData.Power += _powerBoost;
        sharedCharacterData.AttackSpeed += _attackSpeedBoost;
        _buffApplied = true;
    }

    private void DebuffPlayer()
    {
        CharacterData sharedCharacterData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent);

        sharedCharacterData.Power -= _powerBoost;
        sharedCharacterData.AttackSpeed -= _attackSpeedBoost;
        _buffApplied = false;
    }
}
