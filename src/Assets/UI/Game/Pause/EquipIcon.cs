using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One equipped weapon or talent in the HUD (ActiveWeapons, ActiveTalent) and in the pause menu's stats board
/// (ClipBoardInfoPauseMenu): its icon, its level text, the cooldown fill, the greyed cover shown while the weapon is
/// disabled, and the crown that replaces the level once the weapon is evolved.
/// </summary>
public class EquipIcon : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies")]
    private Image _iconImage;
    [SerializeField] private Image _cooldownImage;
    [SerializeField] private Image _disabledImage;
    public Image _crownImage;
    public TextMeshProUGUI text;

    public ScriptableObject Data { get; private set; }
    public Image IconImage => _iconImage;
    public Image DisabledImage => _disabledImage;

    public void Initialize(ScriptableObject data, Sprite equipLogo, string level)
    {
        Data = data;
        _iconImage.sprite = equipLogo;
        text.text = level;
    }

    /// <summary>Fills the cooldown indicator: 0 is empty, 1 full.</summary>
    public void OnUpdate(float fillAmount)
    {
        _cooldownImage.fillAmount = Mathf.Clamp01(fillAmount);
    }
}
