/*
 * Heals the player once per start. Start relaunches a coroutine that waits until the end of the
 * frame and then adds the current heal amount through GameplayManager.Services.AddHp. The heal
 * amount begins at 4, grows by 4 with each Upgrade and returns to 4 on Reset.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;

public class UndyingStatus : Status
{
    private Coroutine _statusRoutine;
    private float _currentHealValue = 4;

    public UndyingStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;
    }

    public override void Start()
    {
        // Stopping a pending routine first means repeated Start calls before the end of the frame
        // still give a single heal.
        if (_statusRoutine != null)
            _owner.StopCoroutine(_statusRoutine);

        _statusRoutine = _owner.StartCoroutine(Co_UndyingStatus());
    }

    public override void Reset()
    {
        _currentHealValue = 4;
    }

    public override void Upgrade()
    {
        // Example: after Reset and two Upgrades the heal is 4 + 4 + 4 = 12.
        _currentHealValue += 4;
    }
    
    public override void Refresh()
    {
    }

    public override void End()
    {
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
            _statusRoutine = null;
        }

        _isActive = false;
    }

    private IEnumerator Co_UndyingStatus()
    {
        if (!_isActive)
        {
            _isActive = true;
        }
        yield return new WaitForEndOfFrame();
        GameplayManager.Services.AddHp(_currentHealValue);
        _statusRoutine = null;
        _isActive = false;
    }
}
