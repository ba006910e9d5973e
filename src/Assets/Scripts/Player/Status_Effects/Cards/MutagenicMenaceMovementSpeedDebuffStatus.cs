using System.Collections;
using UnityEngine;

/// <summary>
/// Enemy debuff that cuts the movement speed multiplier by 0.5 and attaches a vfx for the status
/// duration.
/// </summary>
public class MutagenicMenaceMovementSpeedDebuffStatus : Status
{
    private readonly Enemy _enemy;
    private readonly float _duration;

    private Coroutine _statusRoutine;
    private ParticleSystem _stunVfx;

    private float _percent;
    private float _percentageIncrement;

    // Default minimum parameters are always included, additional arguments may be added depending on the use case of the status
    public MutagenicMenaceMovementSpeedDebuffStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;

        _enemy = owner.GetComponent<Enemy>();

        _duration = Duration;
    }

    public override void Start()
    {
        End(); // <-- Automatically end any existing coroutine of this status to avoid duplicate slowing behavior for enemies

        // Null checking is not needed since no default instantiation is involved in this status effect

        _isActive = true;
        _statusRoutine = _owner.StartCoroutine(Co_Status());
    }

    public override void Refresh()
    {
        // Refresh restarts the countdown from full without applying the slow again.
        _percent = 1f;
        _percentageIncrement = 1f / _duration;
    }

    private IEnumerator Co_Status()
    {
        _isActive = true;

        // Example: a multiplier of 1 drops to 0.5. RefreshFinalSpeed then applies it.
        _enemy.MovementSpeedMultiplier -= 0.5f;
        _enemy.RefreshFinalSpeed();

        InstantiateVfx();

        _percent = 1f;
        _percentageIncrement = 1f / _duration;

        while (_percent > 0)
        {
            _percent -= _percentageIncrement * Time.deltaTime;
            yield return null;
        }

        // Restores exactly the 0.5 taken, so the multiplier returns to its previous value.
        _enemy.MovementSpeedMultiplier += 0.5f;
        _enemy.RefreshFinalSpeed();

        DestroyVfx();
    }

    private void InstantiateVfx()
    {
        // Parented to the owner with world position kept, then centred on it. The prefab needs a
        // ParticleSystem on its root.
        _stunVfx = Object.Instantiate(_data.VfxPrefab.GetComponent<ParticleSystem>(), _owner.transform, true);
        _stunVfx.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Unity's == treats destroyed objects as null, so this check also covers a vfx already
    /// destroyed along with its owner.
    /// </summary>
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
