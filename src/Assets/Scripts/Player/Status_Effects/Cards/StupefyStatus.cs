/*
 * Slows every enemy alive at the end of the frame, once per Start, by lowering both its data
 * MovementSpeed and its finalSpeed by _effect. Upgrade adds 0.04 to _effect, while Reset and Start
 * set it to Duration.
 */
using System.Collections;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

public class StupefyStatus : Status
{
    private Coroutine _statusRoutine;

    private float _effect;
    private StatusEffectIcon _icon;
    private float speedValue;

    // Backup Constructor
    public StupefyStatus(StatusData data, MonoBehaviour owner)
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

        _effect = Duration;
        _statusRoutine = _owner.StartCoroutine(Co_Stupefy());
    }

    public override void Reset()
    {
        _effect = Duration;
    }

    public override void End() { }

    public override void Upgrade()
    {
        _effect += 0.04f;
    }

    public override void Refresh() { }

    private IEnumerator Co_Stupefy()
    {
        if (!_isActive)
        {
            _isActive = true;
        }

        yield return new WaitForEndOfFrame();

        // The loop iterates over a copy of EnemiesAlive, and enemies whose Data.Slow is already
        // set are skipped, so each is slowed only once.
        foreach (Enemy enemy in EnemyManager.Services.EnemiesAlive.ToList())
        {
            if (!enemy.Data.Slow)
            {
                enemy.Data.MovementSpeed -= _effect;
                enemy.finalSpeed -= _effect;
                enemy.Data.Slow = true;
            }
        }

        _statusRoutine = null;
        _isActive = false;
    }
}
