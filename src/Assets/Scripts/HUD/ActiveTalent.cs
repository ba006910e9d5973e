/*
 * Keeps a HUD row of icons for the talents that TalentsManager reports as equipped or levelled up,
 * and empties the row when talents are reset. Each report updates a list without repeats. Icons
 * are then created to match the list's length and re-initialized with each talent's icon and
 * level, coloured by whether level 5 is reached. Every frame, icons for Mist Form and Moonlight
 * Step fill from their status timers. The object is shown only while the DPS chart is displayed.
 */
using CalveDex.Managers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class ActiveTalent : MonoBehaviour
{
    #region (Inspector Variables) Container

    [SerializeField] private EquipIcon iconPrefab;
    [SerializeField] private Transform iconContainer;
    [SerializeField] private DpsChart dpsChart;

    #endregion

    #region (Local Variables) Container

    /// <summary>
    /// Kept in step with _equippedImageUI by index, so icon i always shows talent i.
    /// </summary>
    private List<TalentData> _talentDatas = new();
    private readonly List<EquipIcon> _equippedImageUI = new();

    private bool Debugged;

    #endregion

    #region (Builtin) Pattern

    private void Awake()
    {
        // Subscribed in Awake, not OnEnable, so events still arrive while ResetAllEquipIcons or
        // ToggleDisplay has hidden the object.
        TalentsManager.Services.OnTalentEquippedOrLeveledUp += UpdateNewTalent;
        TalentsManager.Services.OnTalentsReset += ResetAllEquipIcons;
    }

    private void Update()
    {
        UpdateCooldownIndicators();
    }

    #endregion

    private void UpdateNewTalent(TalentData talentData)
    {
        _talentDatas.Add(talentData);
        // Distinct drops repeats, so a talent reported again on level-up does not get a second
        // icon.
        _talentDatas = _talentDatas.Distinct().ToList();

        SetInventory();
    }

    /// <summary>
    /// Fill ratio is 1 - tick / max. Example: max 10 and tick 4 give 0.6. A max of zero shows 0 and
    /// avoids dividing by zero. Talents with a status other than these two are left unchanged.
    /// </summary>
    private void UpdateCooldownIndicators()
    {
        foreach (var equipIcon in _equippedImageUI)
        {
            var talentData = (TalentData) equipIcon.Data;

            if (talentData.HasStatus)
            {
                float iconMaxDuration = 0;
                switch (talentData.talentId)
                {
                    case TalentId.MISTFORM:
                        var mistform =
                            (MistFormStatus) GameplayManager.Services.GetStatusFromList(StatusType.MistForm);

                        iconMaxDuration = mistform.GetIconMaxDuration();

                        if (Mathf.Abs(iconMaxDuration) > float.Epsilon)
                        {
                            float iconDurationRatio = 1f - (mistform.GetIconTickDuration() / iconMaxDuration);
                            equipIcon.OnUpdate(iconDurationRatio);
                        }
                        else
                        {
                            equipIcon.OnUpdate(0);
                        }
                        break;

                    case TalentId.MOONLIGHTSTEP:
                        var moonStep = (MoonlightStepStatus) GameplayManager.Services.GetStatusFromList(StatusType.MoonlightStep);
                        iconMaxDuration = moonStep.GetIconMaxDuration();

                        if (Mathf.Abs(iconMaxDuration) > float.Epsilon)
                        {
                            float iconDurationRatio = 1f - (moonStep.GetIconTickDuration() / iconMaxDuration);
                            equipIcon.OnUpdate(iconDurationRatio);
                        }
                        else
                        {
                            equipIcon.OnUpdate(0);
                        }
                        break;
                }
            }
            else
            {
                Debugged = true;
            }
        }
    }

    /// <summary>
    /// Only ever adds icons, never removes them. Example: with 2 icons and 3 talents, one icon is
    /// created, then all 3 are re-initialized, so level changes show on existing icons too.
    /// </summary>
    private void SetInventory()
    {
        for (var i = _equippedImageUI.Count; i < _talentDatas.Count; ++i)
        {
            EquipIcon intantiated = Instantiate(iconPrefab, iconContainer);
            _equippedImageUI.Add(intantiated);
        }

        for (int i = 0; i < _equippedImageUI.Count; ++i)
        {
            var talentData = _talentDatas[i];
            _equippedImageUI[i].Initialize(talentData, talentData.TalentIcon, talentData.Level.ToString());

        }

        PaintText();
        ToggleDisplay();
    }

    /// <summary>
    /// Public so the DPS chart side can resync visibility; the object's active state follows
    /// dpsChart._isDisplayed.
    /// </summary>
    public void ToggleDisplay()
    {
        if (dpsChart._isDisplayed)
        {
            gameObject.SetActive(true);
        }
        else gameObject.SetActive(false);
    }

    /// <summary>
    /// Levels below 5 use notMaxLevel and level 5 uses maxLevelColor. Levels above 5 keep whatever
    /// colour they had.
    /// </summary>
    private void PaintText()
    {
        for(int i = 0; i < _talentDatas.Count; i++)
        {
            if(_talentDatas[i].Level < 5)
            {
                _equippedImageUI[i].GetComponent<EquipIcon>().text.color = GameplayManager.Services.notMaxLevel;
            }
            else if (_talentDatas[i].Level == 5)
            {
                _equippedImageUI[i].GetComponent<EquipIcon>().text.color = GameplayManager.Services.maxLevelColor;
            }
        }
    }

    /// <summary>
    /// Destroys every icon, empties both lists and hides the row. Later reports rebuild it from
    /// scratch through SetInventory.
    /// </summary>
    private void ResetAllEquipIcons()
    {
        foreach (var equipIcon in _equippedImageUI)
        {
            Destroy(equipIcon.gameObject);
        }

        _equippedImageUI.Clear();
        _talentDatas.Clear();

        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        TalentsManager.Services.OnTalentEquippedOrLeveledUp -= UpdateNewTalent;
        TalentsManager.Services.OnTalentsReset -= ResetAllEquipIcons;

    }
}
