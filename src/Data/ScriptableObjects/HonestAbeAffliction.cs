/*
 * Lowers the enemy stat-modifier AttackSpeed by 0.11 per stack, at most 3 stacks, until Duration
 * seconds pass without a refresh. Start restarts a coroutine that refreshes and then drains a
 * timer from 1 to 0; End restores the subtracted total.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;

public class HonestAbeAttackSpeedAffliction : Status
{
    private const float SINGLE_ATTACKSPEED_DEBUFF_VALUE = 0.11f;
    private const int MAX_ATTACKSPEED_DEBUFF_COUNT = 3;

    private readonly CharacterData _statModifierData;
    private Coroutine _statusRoutine;
    /// <summary>
    /// Tracks exactly what was subtracted so End can give it back, e.g. 3 stacks restore 0.33.
    /// </summary>
    private float _currentAppliedModifierValue = 0;
    private float _appliedStackCounter = 0;
    
    private float _percent;
    private float _percentIncrement;

    public HonestAbeAttackSpeedAffliction(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;
        _statModifierData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierEnemy);
    }

    public override void Start()
    {
        if (_statusRoutine != null)
        {
            // Stopping the old routine does not call End, so its stacks carry over and the new
            // run's Refresh adds another.
            _owner.StopCoroutine(_statusRoutine); 
        }

        _statusRoutine = _owner.StartCoroutine(Co_AbeAttackSpeedAffliction());
    }

    public override void Reset()
    {
        _percent = 1f;
    }

    private IEnumerator Co_AbeAttackSpeedAffliction()
    {
        _isActive = true;

        Refresh();

        while (_percent > 0)
        {
            // With Duration 4 the step is 0.25 per second, so the loop ends about 4 seconds after
            // the last refresh.
            _percent -= _percentIncrement * Time.deltaTime;
            yield return null;
        }

        End();
    }

    public override void End()
    {
        base.End();
        _statModifierData.AttackSpeed += _currentAppliedModifierValue;

        _currentAppliedModifierValue = 0;
        _appliedStackCounter = 0;
        _statusRoutine = null;
        _isActive = false;
    }

    public override void Refresh()
    {
        _percent = 1f;
        _percentIncrement = 1 / Duration;

        if (_appliedStackCounter < MAX_ATTACKSPEED_DEBUFF_COUNT)
        {
            _appliedStackCounter++;
            _currentAppliedModifierValue += SINGLE_ATTACKSPEED_DEBUFF_VALUE;
            _statModifierData.AttackSpeed -= SINGLE_ATTACKSPEED_DEBUFF_VALUE;
        }
    }
}
