/*
 * Makes the player invincible until a countdown runs out or a set number of damage events have
 * been counted, showing a radial icon. Only on first activation does the coroutine increment the
 * invincibility counter and subscribe to OnPlayerDamaged, and each damage event lowers the
 * remaining count. Start restarts the coroutine and replaces the icon while keeping the
 * subscription and the counter. The end of the coroutine undoes both once.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;

public class LadybugStatus : Status
{
    private Coroutine _statusRoutine;

    private readonly int _damageInstanceNegationCount = 5;
    private int _remainingDamageInstanceNegationCount;

    private float _percent;
    private float _percentageIncrement;

    private StatusEffectIcon _icon;

    private PowerUps _powerUpData;

    // Backup Constructor

    public LadybugStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;

        if (data is StatusPowerUpData statusPowerUpData)
        {
            _powerUpData = statusPowerUpData.PowerUpData;
        }
    }

    public override void Start()
    {
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);

            if (_icon != null)
            {
                Object.Destroy(_icon.gameObject);
            }
        }

        _statusRoutine = _owner.StartCoroutine(Co_LadybugStatus());
    }

    public override void Refresh()
    {
        _percent = 1f;
        // Refresh restores both the timer and the hit count; the power-up Effect is truncated to
        // int, so 3.7 gives 3.
        _remainingDamageInstanceNegationCount = _powerUpData != null ? (int)_powerUpData.Effect : _damageInstanceNegationCount;
    }

    private IEnumerator Co_LadybugStatus()
    {
        if (!_isActive)
        {
            _remainingDamageInstanceNegationCount = _powerUpData != null ? (int)_powerUpData.Effect : _damageInstanceNegationCount;

            GameplayManager.Services.OnPlayerDamaged.AddListener(ReduceRemainingDamageNegationCount);

            GameplayManager.Services.IncrementInvincibilityCounter();

            _isActive = true;
        }

        _icon = GameplayUIManager.Services.CreateStatusEffectIcon();
        _icon.SetIcon(_data.Icon);

        _percent = 1f;

        // Status Duration Addition naglalagay ng additional duration sa hindi pa nauumpisa
        // status calculation para lahat ng status effect magkakapareho ng kalkulation ng status time

        _percentageIncrement = 1f / ((_powerUpData != null ? _powerUpData.Duration : Duration) + GameplayManager.Services.PowerUpDurationAddition);

        // The loop exits on whichever comes first: with a count of 5, five OnPlayerDamaged events
        // end it even if time remains.
        while (_percent > 0 && _remainingDamageInstanceNegationCount > 0)
        {
            _percent -= _percentageIncrement * Time.deltaTime;
            _icon.SetRadialFill(_percent);

            yield return null;
        }

        Object.Destroy(_icon.gameObject);

        // The decrement and the listener removal pair with the single increment and AddListener
        // made when _isActive was false.
        GameplayManager.Services.DecrementInvincibilityCounter();

        GameplayManager.Services.OnPlayerDamaged.RemoveListener(ReduceRemainingDamageNegationCount);

        _statusRoutine = null;
        _isActive = false;
    }

    public void ReduceRemainingDamageNegationCount()
    {
        _remainingDamageInstanceNegationCount--;
    }
}
