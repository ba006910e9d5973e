using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Has Talent")]
public class ScriptableCondition_HasTalent : ScriptableCondition
{
    [SerializeField] private TalentData _talentData;
    [SerializeField] private int _minTalentLevel = 1;

    public override bool IsFulfilled()
    {
        IReadOnlyList<TalentData> currentTalents = TalentsManager.Services.CurrentTalents;
        return currentTalents.Contains(_talentData) && _talentData.Level >= _minTalentLevel;
    }
}
