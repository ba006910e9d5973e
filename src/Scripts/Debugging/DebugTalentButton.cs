using CalveDex.Managers;

/// <summary>
/// A debug panel button that gives the player its talent, or levels it up; its label shows the talent's level.
/// </summary>
public class DebugTalentButton : DebugButton
{
    private TalentData _talentData;

    public void Initialize(TalentData talentData)
    {
        _talentData = talentData;
        Initialize(OnClicked, string.Empty);
        RefreshText();
    }

    private void OnClicked()
    {
        TalentsManager.Services.AddOrUpgradeTalent(_talentData);
        RefreshText();
    }

    public void RefreshText()
    {
        SetText($"{_talentData.TalentName} (Lv. {_talentData.Level})");
    }
}
