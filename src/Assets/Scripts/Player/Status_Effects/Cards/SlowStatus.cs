/*
 * Sets the player's IsSlowed flag for Duration seconds. Start restarts the timer on repeat calls,
 * so the flag stays set until Duration after the last call, and only a coroutine that finishes
 * clears it.
 */
using System.Collections;

using UnityEngine;

public class SlowStatus : Status
{
    private Coroutine _statusRoutine;

    public SlowStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;
    }

    public override void Start()
    {
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
        }

        _statusRoutine = _owner.StartCoroutine(Co_SlowStatus());
    }

    private IEnumerator Co_SlowStatus()
    {
        if (!_isActive)
        {
            CharacterController.Services.IsSlowed = true;
            _isActive = true;
        }

        yield return new WaitForSeconds(Duration);

        CharacterController.Services.IsSlowed = false;
        _statusRoutine = null;
        _isActive = false;
    }
}
