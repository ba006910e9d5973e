/*
 * Marks an enemy to take extra damage for a time. Start ends any earlier mark and starts a
 * coroutine that adds a bonus to TakeDamageAdditionalPercent, counts a fraction down over the
 * duration, then removes the bonus and clears _isActive. End removes the bonus only if a run is
 * still active, so the bonus is never removed twice and restarting never stacks it.
 */
using System.Collections;
using Pathfinding;
using UnityEngine;

public class WolfClawMarkedStatus : Status
{
    private readonly Enemy _enemy;
    private readonly float _duration;
    private readonly float _bonusDamageMultiplier;
    private float _percent;
    private float _percentageIncrement;

    private Coroutine _statusRoutine;

    public WolfClawMarkedStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;
        _enemy = owner.GetComponent<Enemy>();
        _duration = Duration;
        // Read once at construction, so evolving the weapon later does not change this instance's
        // bonus.
        _bonusDamageMultiplier = ((WolfClawMarkedStatusData)_data).DamageBonus;
    }

    public override void Start()
    {
        End();

        _isActive = true;
        _statusRoutine = _owner.StartCoroutine(Co_WolfClawMarkedStatus());
    }

    public override void Refresh()
    {
        _percent = 1;
        _percentageIncrement = 1 / _duration;
    }

    private IEnumerator Co_WolfClawMarkedStatus()
    {
        _isActive = true;
        _enemy.TakeDamageAdditionalPercent += _bonusDamageMultiplier;

        _percent = 1;
        // With a 4-second duration the increment is 0.25 per second. Refresh puts _percent back at
        // 1, which restarts the full 4 seconds.
        _percentageIncrement = 1 / _duration;
        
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
            if (_isActive)
                _enemy.TakeDamageAdditionalPercent -= _bonusDamageMultiplier;
        }

        _statusRoutine = null;
        base.End();
    }
}

[CreateAssetMenu(fileName = "New Status", menuName = "Status/Wolf Claw Marked Status Data")]
public class WolfClawMarkedStatusData : StatusData
{
    [SerializeField] private WeaponData _weaponData;
    /// <summary>
    /// Duration comes from the linked weapon. The bonus is 0.25, or 0.375 once that weapon is
    /// evolved.
    /// </summary>
    public override float Duration => _weaponData.Duration;

    public float DamageBonus
    {
        get
        {
            if (!_weaponData.IsEvolved)
                return .25f;
            
            return .375f;
        }
    }
}
