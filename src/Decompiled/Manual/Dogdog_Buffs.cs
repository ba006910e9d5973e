/*
 * Slows an enemy through its speed multiplier for a set time and shows a particle effect. Start
 * ends any previous run and starts a coroutine that lowers MovementSpeedMultiplier by 0.2,
 * recomputes final speed and spawns the effect. It then counts a fraction down over the duration
 * read at construction, raises the multiplier back and destroys the effect. Refresh rewinds the
 * countdown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class ThornyPursuitMovementSpeedDebuff : Status
{
    private readonly Enemy _enemy;
    private readonly float _duration;
    private float _percent;
    private float _percentageIncrement;

    private Coroutine _statusRoutine;
    private ParticleSystem _stunVfx;

    public ThornyPursuitMovementSpeedDebuff(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;
        _enemy = owner.GetComponent<Enemy>();
        _duration = Duration;
    }

    public override void Start()
    {
        End();

        _isActive = true;
        
        _statusRoutine = _owner.StartCoroutine(Co_Status());
    }

    public override void Refresh()
    {
        _percent = 1;
        _percentageIncrement = 1 / _duration;
    }

    private IEnumerator Co_Status()
    {
        _isActive = true;
        
        // RefreshFinalSpeed is called after each multiplier change so the new value takes effect.
        _enemy.MovementSpeedMultiplier -= .2f;
        _enemy.RefreshFinalSpeed();

        InstantiateVfx();
        
        _percent = 1;
        _percentageIncrement = 1 / _duration;
        
        while (_percent > 0)
        {
            _percent -= _percentageIncrement * Time.deltaTime;
           
            yield return null;
        }

        _enemy.MovementSpeedMultiplier += .2f;
        _enemy.RefreshFinalSpeed();
        DestroyVfx();
    }

    private void InstantiateVfx()
    {
        // The prefab must carry a ParticleSystem. The instance is parented to the owner and
        // centred on it.
        _stunVfx = MonoBehaviour.Instantiate(_data.VfxPrefab.GetComponent<ParticleSystem>(), _owner.transform, true);
        _stunVfx.transform.localPosition = Vector3.zero;
    }

    private void DestroyVfx()
    {
        // The null check lets both End and the coroutine call this after the effect is already
        // gone.
        if (_stunVfx != null)
            Object.Destroy(_stunVfx.gameObject);
    }

    public override void End()
    {
        if (_statusRoutine != null)
            _owner.StopCoroutine(_statusRoutine);

        _statusRoutine = null;
        _isActive = false;
        DestroyVfx();
        
        base.End();
    }
}
