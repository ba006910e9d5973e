/*
 * Applies a timed movement-speed and attack-speed bonus to the shared power-up stat modifier.
 * While it lasts, it turns on a trail and particle emission and shows a radial countdown icon. The
 * constructor caches the VFX pieces, disables them, and keeps the power-up values when the data is
 * StatusPowerUpData. Start restarts the coroutine, which adds the bonus only when not already
 * active, so a restart keeps one bonus applied but creates a new icon. Refresh sets the countdown
 * back to full without restarting.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;

public class GrasshopperStatus : Status
{

    private Coroutine _statusRoutine;

    private float _percent;
    private float _moveSpeedModifier = 0.15f;
    private float _attackSpeedModifier = 0.15f;
    private float _percentageIncrement;

    private StatusEffectIcon _icon;

    private GameObject _vfx;
    private TrailRenderer _trail;
    private ParticleSystem[] _particleSystems;
    private PowerUps _powerUpData;

    // Backup Constructor
    public GrasshopperStatus(StatusData data, MonoBehaviour owner, GameObject vfx)
    {
        _data = data;
        _owner = owner;

        // Status values
        _vfx = vfx;

        // The trail must sit on the first child of the vfx object; emitting is cleared so nothing
        // shows before the status starts.
        _trail = _vfx.transform.GetChild(0).GetComponent<TrailRenderer>();
        _trail.emitting = false;
        _particleSystems = _vfx.transform.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem item in _particleSystems)
        {
            var emission = item.emission;
            emission.enabled = false;
        }

        // With StatusPowerUpData, its Effect and Duration replace the default 0.15 modifiers and
        // the base Duration in the coroutine.
        if (data is StatusPowerUpData statusPowerUpData)
        {
            _powerUpData = statusPowerUpData.PowerUpData;
        }
    }

    public override void Start()
    {
        // A running coroutine is stopped without undoing its stat bonus; the new run sees
        // _isActive and skips re-adding it, so only the old icon is destroyed here.
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
            if (_icon != null)
            {
                Object.Destroy(_icon.gameObject);
            }
        }

        _statusRoutine = _owner.StartCoroutine(Co_GrasshopperStatus());
    }

    public override void Refresh()
    {
        _percent = 1f;
    }

    private IEnumerator Co_GrasshopperStatus()
    {
        CharacterData sharedCharacterData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierPowerUp);

        bool hasPowerUpData = _powerUpData != null;

        float moveSpeedModifier = hasPowerUpData ? _powerUpData.Effect : _moveSpeedModifier;
        float attackSpeedModifier = hasPowerUpData ? _powerUpData.Effect : _attackSpeedModifier;

        if (!_isActive)
        {
            // Boost player stats
            sharedCharacterData.MovementSpeed += moveSpeedModifier;
            sharedCharacterData.AttackSpeed += attackSpeedModifier;

            _trail.emitting = true;
            foreach (ParticleSystem item in _particleSystems)
            {
                var emission = item.emission;
                emission.enabled = true;
            }

            _isActive = true;
        }

        _icon = GameplayUIManager.Services.CreateStatusEffectIcon();
        _icon.SetIcon(_data.Icon);

        _percent = 1f;

        // Status Duration Addition naglalagay ng additional duration sa hindi pa nauumpisa
        // status calculation para lahat ng status effect magkakapareho ng kalkulation ng status time

        _percentageIncrement = 1f / ((hasPowerUpData ? _powerUpData.Duration : Duration) + GameplayManager.Services.PowerUpDurationAddition);

        // The fill drains from 1 by 1/(duration + PowerUpDurationAddition) per second; for
        // example, duration 5 and addition 1 drain 1/6 per second and end after about 6 seconds.
        while (_percent > 0)
        {
            _percent -= _percentageIncrement * Time.deltaTime;
            _icon.SetRadialFill(_percent);

            yield return null;
        }

        // After the countdown the icon is removed and the same modifiers captured at start are
        // subtracted, so the stats return to their values before this status.
        Object.Destroy(_icon.gameObject);

        // Settings original player stats

        sharedCharacterData.MovementSpeed -= moveSpeedModifier;
        sharedCharacterData.AttackSpeed -= attackSpeedModifier;

        _trail.emitting = false;
        foreach (ParticleSystem item in _particleSystems)
        {
            var emission = item.emission;
            emission.enabled = false;
        }

        _statusRoutine = null;
        _isActive = false;
    }
}
