using UnityEngine;

/// <summary>
/// The HUD chart of the equipped weapons and talents, shown and hidden with the DPS chart button. ActiveWeapons and
/// ActiveTalent read <see cref="_isDisplayed"/> to show themselves; the level-up screen shows them whatever it says.
/// </summary>
public class DpsChart : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies")]
    private ActiveWeapons _activeWeapons;
    [SerializeField] private ActiveTalent _activeTalent;

    public bool _isDisplayed;

    public ActiveWeapons ActiveWeapons => _activeWeapons;
    public ActiveTalent ActiveTalent => _activeTalent;

    public void ToggleDisplay()
    {
        _isDisplayed = !_isDisplayed;

        _activeWeapons.ToggleDisplay();
        _activeTalent.ToggleDisplay();
    }
}
