/*
 * Pushes enemies away once per Start through the talent manager's set-your-boundaries prefab, then
 * blocks further pushes for ImmunityTime seconds. Start ignores calls while _isActive is set, and
 * End cancels the cooldown early.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;

public class KnockBackStatus : Status
{
    private Coroutine _statusRoutine;
    private float _cooldownDuration;
    private float _duration;

    private StatusEffectIcon _icon;

    // Backup Constructor
    public KnockBackStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;

        _cooldownDuration = ImmunityTime;
        _duration = Duration;
    }

    public override void Start()
    {
        if (!_isActive)
        {
            _statusRoutine = _owner.StartCoroutine(Co_Knockback());
        }
    }

    public override void Reset() { }

    public override void Upgrade()
    {
        _duration += 0.25f;
    }

    public override void Refresh() { }

    public override void End()
    {
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
            _statusRoutine = null;
        }

        _isActive = false;
    }

    private IEnumerator Co_Knockback()
    {
        _isActive = true;

        yield return new WaitForEndOfFrame();

        TalentsManager.Services._setYourBoundariesPrefab.PushEnemies();

        // While this wait runs, _isActive stays true, so Start does nothing; End stops the wait
        // and clears the flag.
        yield return new WaitForSeconds(_cooldownDuration);

        _statusRoutine = null;
        _isActive = false;
    }
}
