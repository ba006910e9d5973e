/*
 * Raises an enemy's extra damage-taken percentage by DamageBonus for Duration seconds. Start ends
 * any earlier run first, removing its bonus, so this instance keeps at most one bonus on the
 * enemy.
 */
using System.Collections;
using UnityEngine;

public class HellMarkedStatus : Status
{
    private readonly Enemy _enemy;
    private readonly float _duration;
    private readonly float _bonusDamageMultiplier;
    private Coroutine _statusRoutine;

    private float _percent;
    private float _percentageIncrement;

    public HellMarkedStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;
        _enemy = owner.GetComponent<Enemy>();
        _duration = Duration;
        // The cast throws if the data is not HellMarkedStatusData.
        _bonusDamageMultiplier = ((HellMarkedStatusData)_data).DamageBonus;
    }

    public override void Start()
    {
        End();
        _isActive = true;
        _statusRoutine = _owner.StartCoroutine(Co_HellMarkedStatus());
    }

    public override void Refresh()
    {
        _percent = 1f;
        _percentageIncrement = 1f / _duration;
    }

    private IEnumerator Co_HellMarkedStatus()
    {
        _isActive = true;
        _enemy.TakeDamageAdditionalPercent += _bonusDamageMultiplier;

        _percent = 1f;
        _percentageIncrement = 1f / _duration;

        // With Duration 4, _percent drops 0.25 per second and the bonus is removed after about 4
        // seconds; Refresh resets it to 1 to extend the run.
        while (_percent > 0)
        {
            _percent -= _percentageIncrement * Time.deltaTime;
            yield return null;
        }

        _enemy.TakeDamageAdditionalPercent -= _bonusDamageMultiplier;

        _isActive = false;
    }

    public override void End()
    {
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
            // A finished routine has already set _isActive false, so the bonus is subtracted here
            // only while it is still applied.
            if (_isActive)
            {
                _enemy.TakeDamageAdditionalPercent -= _bonusDamageMultiplier;
            }
        }

        _statusRoutine = null;

        base.End();
    }
}
