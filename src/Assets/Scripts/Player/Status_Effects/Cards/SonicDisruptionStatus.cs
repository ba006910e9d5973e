/*
 * Subtracts 0.5 from an enemy's movement speed multiplier and attaches a VFX for Duration seconds,
 * then restores the speed and calls End. Start does nothing while the status is active, so this
 * instance never stacks the slow. Refresh resets the countdown to extend it.
 */
using System.Collections;

using UnityEngine;

public class SonicDisruptionStatus : Status
{
    private readonly float _duration;

    private readonly Enemy _enemy;

    private Coroutine _statusRoutine;
    private ParticleSystem _stunVfx;

    private float _percent;
    private float _percentageIncrement;

    // Default minimum parameters are always included, additional arguments may be added depending on the use case of the status
    public SonicDisruptionStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;

        _duration = Duration;

        _enemy = owner.GetComponent<Enemy>();
    }

    public override void Start()
    {
        if (_isActive)
        {
            return;
        }

        _isActive = true;
        _statusRoutine = _owner.StartCoroutine(Co_Status());
    }

    public override void Refresh()
    {
        _percent = 1f;
        _percentageIncrement = 1 / _duration;
    }

    private IEnumerator Co_Status()
    {
        _isActive = true;

        _enemy.MovementSpeedMultiplier -= 0.5f;
        _enemy.RefreshFinalSpeed();

        InstantiateVfx();

        _percent = 1f;
        _percentageIncrement = 1 / _duration;

        // With Duration 2, _percent falls 0.5 per second and reaches zero after about 2 seconds.
        while (_percent > 0)
        {
            _percent -= _percentageIncrement * Time.deltaTime;
            yield return null;
        }

        _enemy.MovementSpeedMultiplier += 0.5f;
        _enemy.RefreshFinalSpeed();

        // End runs from inside the coroutine: it stops this routine, clears the flag, destroys the
        // VFX and calls the base End.
        End();
    }

    private void InstantiateVfx()
    {
        // The prefab must carry a ParticleSystem; the copy is parented to the owner and centred on
        // it.
        _stunVfx = Object.Instantiate(_data.VfxPrefab.GetComponent<ParticleSystem>(), _owner.transform, true);
        _stunVfx.transform.localPosition = Vector3.zero;
    }

    private void DestroyVfx()
    {
        if (_stunVfx != null)
        {
            Object.Destroy(_stunVfx.gameObject);
        }
    }

    public override void End()
    {
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
        }

        _statusRoutine = null;
        _isActive = false;

        DestroyVfx();

        base.End();
    }
}
