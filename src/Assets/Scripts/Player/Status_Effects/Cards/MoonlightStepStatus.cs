using System.Collections;
using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// Player status that makes the player invisible and has newly spawned enemies start idle for
/// _duration seconds.
/// </summary>
public class MoonlightStepStatus : Status
{
    private Coroutine _statusRoutine;
    private float _duration;
    private float _percent;


    // Minimum parameters needed to initialize a status
    public MoonlightStepStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;
        _duration = Duration;
    }

    // Overridable methods

    // Used to start a status effect 
    // Depends on its implementation
    public override void Start()
    {
        // A restart stops the old routine before its decrement runs. _isActive stays true, so the
        // counter is raised only once.
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
        }

        _statusRoutine = _owner.StartCoroutine(Co_MoonlightStepStatus());
    }

    public override void Reset()
    {
        _duration = Duration;
    }

    // Used for status that have upgradable level system
    // Ex. Nose Candy 
    public override void Upgrade()
    {
        // Each upgrade adds 1.5 s. Reset restores the data duration.
        _duration += 1.5f;
    }

    // Used to refresh active status
    // Applies to status that has duration or timer
    // Ex. Freeze, Moon Stun
    public override void Refresh()
    {
        _percent = 1;
    }

    /// <summary>
    /// Returns elapsed seconds. Pair it with GetIconMaxDuration for the icon fill.
    /// </summary>
    public float GetIconTickDuration()
    {
        return _percent;
    }

    public float GetIconMaxDuration()
    {
        return _duration;
    }

    // Core methods

    private IEnumerator Co_MoonlightStepStatus()
    {
        if (!_isActive)
        {
            GameplayManager.Services.IncrementInvisibilityCounter();
            _isActive = true;
        }

        // Elapsed time resets after the end-of-frame wait, so the full duration counts from there.
        yield return new WaitForEndOfFrame();

        _percent = 0;

        EnemyManager.Services.SetEnemiesIdleOnSpawn(true);

        while (_percent < _duration)
        {
            _percent += Time.deltaTime;
            yield return null;
        }

        GameplayManager.Services.DecrementInvisibilityCounter();
        EnemyManager.Services.SetEnemiesIdleOnSpawn(false);

        _statusRoutine = null;
        _isActive = false;
    }
}
