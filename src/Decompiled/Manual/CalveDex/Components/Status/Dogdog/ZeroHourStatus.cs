/*
 * Slows an enemy for a fixed time and shows an effect on it. Start first ends any slow still
 * running. A coroutine then subtracts the slow amount from both MovementSpeed and finalSpeed,
 * flags the enemy data as slowed and spawns the effect as a child. It counts a fraction down over
 * the slow duration and then restores everything. End undoes the same changes when it interrupts
 * an active run, and ZeroHourStatusData doubles the duration when its weapon is evolved.
 */
using System.Collections;
using UnityEngine;

public class ZeroHourStatus : Status
{
    private readonly Enemy _enemy;
    private Coroutine _statusRoutine;
    private GameObject _slowVFX;
    private float _percent;
    private float _percentageIncrement;
    private readonly float _slowEffect;
    private readonly float _slowDuration;
    private readonly float _slowChance;

    public ZeroHourStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;
        _enemy = owner.GetComponent<Enemy>();
        // The cast requires ZeroHourStatusData and throws otherwise. The values are read once
        // here, so a later weapon evolution does not change this instance.
        _slowEffect = ((ZeroHourStatusData)_data).SlowEffect;
        _slowChance = ((ZeroHourStatusData)_data).SlowChance;
        _slowDuration = ((ZeroHourStatusData)_data).SlowDuration;
    }

    public override void Start()
    {
        // Calling End first undoes a slow still in progress, so restarting never stacks the speed
        // reduction.
        End();
        
        _isActive = true;
        _statusRoutine = _owner.StartCoroutine(Co_ZeroHour());
    }

    public override void Refresh()
    {
        _percent = 1;
        _percentageIncrement = 1 / _slowDuration;
    }

    private IEnumerator Co_ZeroHour()
    {
        _isActive = true;

        _enemy.MovementSpeed -= _slowEffect;
        _enemy.finalSpeed -= _slowEffect;
        _enemy.Data.Slow = true;
        
        // Instantiated under the enemy with its world position kept, then ActivateEnemyEffect
        // zeroes its local position to centre it on the enemy.
        _slowVFX = MonoBehaviour.Instantiate(_data.VfxPrefab, _enemy.transform, true);
        ActivateEnemyEffect(_slowVFX);
        
        _percent = 1;
        _percentageIncrement = 1 / _slowDuration;
        
        while (_percent > 0)
        {
            // Once the enemy dies the effect is removed but the countdown goes on. The null check
            // in DeactivateEnemyEffect lets this run again on later frames.
            if (_enemy._isDead)
            {
                DeactivateEnemyEffect(_slowVFX);
            }

            _percent -= _percentageIncrement * Time.deltaTime;
            
            yield return null;
        }
        DeactivateEnemyEffect(_slowVFX);
        
        _enemy.MovementSpeed += _slowEffect;
        _enemy.finalSpeed += _slowEffect;
        _enemy.Data.Slow = false;

        _isActive = false;
    }

    private void ActivateEnemyEffect(GameObject slowVFX)
    {
        slowVFX.gameObject.SetActive(true);
        slowVFX.transform.localPosition = Vector3.zero;
    }

    private void DeactivateEnemyEffect(GameObject slowVFX)
    {
        if (slowVFX != null)
        {
            // Unparenting first takes the effect out of the enemy's hierarchy at once, since
            // Destroy only takes effect at the end of the frame.
            slowVFX.gameObject.transform.SetParent(null);
            slowVFX.gameObject.SetActive(false);
            Object.Destroy(slowVFX.gameObject);
        }
    }

    public override void End()
    {
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
            // Only an active run still holds the slow, so a finished coroutine's changes are not
            // restored twice.
            if (_isActive)
            {
                DeactivateEnemyEffect(_slowVFX);
                _enemy.MovementSpeed += _slowEffect;
                _enemy.finalSpeed += _slowEffect;
                _enemy.Data.Slow = false;
            }
        }
            
        _statusRoutine = null;
        base.End();
    }
}

[CreateAssetMenu(fileName = "Zero Hour Status Data", menuName = "Status/Zero Hour Status Data")]
public class ZeroHourStatusData : StatusData
{
    [SerializeField] private float _slowChance;
    [SerializeField] private float _slowChanceEvolved;
    [SerializeField] private float _slowEffect;
    [SerializeField] private WeaponData _weaponData;
    public float SlowChance
    {
        get
        {
            // Example: with the weapon evolved and Duration 3, SlowDuration is 6 and SlowChance
            // returns the evolved value. _weaponData must be assigned or these getters throw.
            if (!_weaponData.IsEvolved)
                return _slowChance;
            
            return _slowChanceEvolved;
        }
    }
    public float SlowDuration
    {
        get
        {
            if (!_weaponData.IsEvolved)
                return Duration;
            
            return Duration * 2;
        }
    }
    
    public float SlowEffect => _slowEffect;
}
