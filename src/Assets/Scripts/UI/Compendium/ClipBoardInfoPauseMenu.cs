/*
 * Fills a pause-menu character panel with the portrait, name, passive, stats, gold, HP, experience
 * and level, plus one icon per equipped weapon and talent. On each enable it destroys icons left
 * from the last showing, picks the character data, writes the panel text, spawns fresh icons and
 * then starts listening for language changes. On disable it destroys the icons and stops
 * listening. A language change redraws only the text panel; icons are rebuilt only on the next
 * enable.
 */
using System.Collections.Generic;
using CalveDex.Utilities;
using CalveDex.Weapons;
using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ClipBoardInfoPauseMenu : MonoBehaviour
{
    public Image chcPortrait;
    /// <summary>
    /// Holds the spawned weapon icons. SetInventory appends to it and then reads it by index, so
    /// its entries line up with EquippedWeapons only when it starts empty; equippedTalentUI follows
    /// the same rule for talents.
    /// </summary>
    public List<EquipIcon> equippedImageUI;
    public List<TalentIcon> equippedTalentUI;

    public TMP_Text nameField;

    public TMP_Text specialEffectsTxt;

    public TMP_Text powerValue;
    public TMP_Text attackSpeedValue;
    public TMP_Text armorValue;
    public TMP_Text movementSpeedValue;
    public TMP_Text radiusValue;
    public TMP_Text criticalValue;
    public TMP_Text rangeValue;
    public TMP_Text maxHealthValue;
    public TMP_Text goldValue;

    CharacterData charData;

    public TMP_Text expToLevelUp;
    public TMP_Text hpText;
    public TMP_Text levelText;

    /// <summary>
    /// Each holds the last clamped fraction written to its bar; the 0.5 default is overwritten on
    /// every enable.
    /// </summary>
    public float expFillPercent = 0.5f;
    public float hpFillPercent = 0.5f;

    public Image expFillImage;
    public Image hpFillImage;
    public EquipIcon iconPrefab;
    public TalentIcon talentIconPrefab;
    public Transform iconContainer;
    public Transform talentIconContainer;

    /// <summary>
    /// ClearEquipUI must run before SetInventory, which indexes the icon lists from 0.
    /// SetCharacterData must run before UpdateCharacterPanel, which reads the name and passive from
    /// charData.
    /// </summary>
    void OnEnable() {
        ClearEquipUI();
        SetCharacterData();
        UpdateCharacterPanel();
        SetInventory();
        LocalizationProvider.onLanguageChangedEvent
            .AddListener(OnLanguageChanged);
    }

    void OnDisable() {
        ClearEquipUI();
        // Each enable adds one listener, and removing it here keeps a re-enabled panel from
        // redrawing twice per language change.
        LocalizationProvider.onLanguageChangedEvent
            .RemoveListener(OnLanguageChanged);
    }

    void OnLanguageChanged(SystemLanguage language) {
        UpdateCharacterPanel();
    }

    /// <summary>
    /// Falls back to the base stats data when no current character is set.
    /// </summary>
    void SetCharacterData() {
        if(GameplayManager.CurrentCharacterData != null) {
            charData = GameplayManager.CurrentCharacterData;
        } else {
            charData = GameplayManager.Services._baseStatsData;
        }
    }

    void UpdateCharacterPanel()
    {
        // The text shows the floored sum of _exp and pooledExp, while the bar uses the unfloored
        // sum over the current level's requirement; for example, 30 + 15.5 of 100 shows "45" and
        // fills 0.455.
        float exp = Mathf.FloorToInt(GameplayManager.Services._exp + GameplayManager.Services.pooledExp);
        float currentexpFillPercent = SetExpFillPercent((GameplayManager.Services._exp + GameplayManager.Services.pooledExp) / GameplayManager.Services.GetExpRequiredForLevel(GameplayManager.Services._characterLevel));
        // While alive, HP is floored but never shown below 1, so 0.4 HP reads 1; a dead player
        // reads 0.
        float hp = GameplayManager.Services.IsAlive ? Mathf.Max(Mathf.FloorToInt(GameplayManager.Services.CurrentHP), 1) : 0;

        // The stats come from _baseStatsData whichever data SetCharacterData chose. Most are
        // scaled to percentages: power 1.2 shows 120%, and attack speed shows only the bonus above
        // 1, so 1.25 shows 25%.
        var stats = GameplayManager.Services._baseStatsData;
        float power = MathHelper.RoundToDecimals(stats.Power * 100, 1);
        float aps = MathHelper.RoundToDecimals((stats.AttackSpeed - 1) * 100, 1);
        float armor = MathHelper.RoundToDecimals(stats.Armor, 1);
        float movespd = MathHelper.RoundToDecimals(stats.MovementSpeed * 100, 1);
        float radius = MathHelper.RoundToDecimals(stats.Radius * 100, 1);
        float crit = MathHelper.RoundToDecimals(stats.CriticalRate * 100, 1);
        float range = MathHelper.RoundToDecimals(stats.ProjectileSpeed * 100, 1);
        float maxhealth = MathHelper.RoundToDecimals(stats.MaxHealth, 1);

        chcPortrait.sprite = GameplayManager.Services._currentCostume.inGameIcon;
        nameField.SetText(charData.CharacterName);
        specialEffectsTxt.SetText(charData.CharacterPassive.GetPassiveDescription());
        powerValue.SetText($"{power}%");
        attackSpeedValue.SetText($"{aps}%");
        armorValue.SetText($"{armor}");
        movementSpeedValue.SetText($"{movespd}%");
        radiusValue.SetText($"{radius}%");
        criticalValue.SetText($"{crit}%");
        rangeValue.SetText($"{range}%");
        maxHealthValue.SetText($"{maxhealth}");
        goldValue.SetText(GameplayManager.playerStats.coinsTotal.ToString() + " G");
        hpText.SetText(hp.ToString() + "/" + GameplayManager.Services.PlayerMaxHealth.ToString());
        expToLevelUp.SetText((exp).ToString());
        expFillImage.fillAmount = currentexpFillPercent;
        // Levels below MaxLevel show "Lvl. n"; MaxLevel or higher shows "Max Lvl". With MaxLevel
        // 50, level 49 reads "Lvl. 49".
        if(GameplayManager.Services._characterLevel <= GameplayManager.Services.MaxLevel - 1)
        {
            levelText.SetText("Lvl.".Localize() + " " + GameplayManager.Services._characterLevel.ToString());
        }else
        {
            levelText.SetText("Max Lvl".Localize());
        }

        // hp is a float, so this is a fraction; 37 of 50 gives 0.74.
        var hpCalc = hp / GameplayManager.Services.PlayerMaxHealth;
        SetHpFillPercent(hpCalc);
    }

    /// <summary>
    /// Spawns one icon per equipped weapon and talent under its container and fills in its data,
    /// icon and level text, then colours the level texts.
    /// </summary>
    void SetInventory()
    {
        int weaponcount = WeaponManager.Services.EquippedWeapons.Count;
        int talentcount = TalentsManager.Services.CurrentTalents.Count;

        for (int i = 0; i < weaponcount; i++)
        {
            var spawnedEquip = Instantiate(iconPrefab, iconContainer);
            equippedImageUI.Add(spawnedEquip);
            var weaponData = WeaponManager.Services.EquippedWeapons[i].Data;
            equippedImageUI[i].Initialize(weaponData, weaponData.WeaponIcon, weaponData.Level.ToString());
        }

        for (int i = 0; i < talentcount; i++)
        {
            var spawnedEquip = Instantiate(talentIconPrefab, talentIconContainer);
            equippedTalentUI.Add(spawnedEquip);
            var talentData = TalentsManager.Services.CurrentTalents[i];
            equippedTalentUI[i].Initialize(talentData, talentData.TalentIcon, talentData.Level.ToString());
        }

        PaintText();
    }

    /// <summary>
    /// Talents below level 5 use the not-max colour and level 5 uses the max colour. Weapons below
    /// level 10 use the not-max colour, and at level 10 they use the evolve colour if evolved,
    /// otherwise the max colour. Levels above these caps keep their current colour.
    /// </summary>
    void PaintText()
    {
        var equippedWeapons = WeaponManager.Services.EquippedWeapons;
        var equippedTalents = TalentsManager.Services.CurrentTalents;
        int weaponcount = equippedWeapons.Count;
        int talentcount = equippedTalents.Count;

        for (int i = 0; i < talentcount; i++)
        {
            if (equippedTalents[i].Level < 5) {
                equippedTalentUI[i].text.color = GameplayManager.Services.notMaxLevel;
            }else if (equippedTalents[i].Level == 5) {
                equippedTalentUI[i].text.color = GameplayManager.Services.maxLevelColor;
            }
        }

        for (int i = 0; i < weaponcount; i++)
        {
            if (equippedWeapons[i].Level < 10)
            {
                equippedImageUI[i].text.color = GameplayManager.Services.notMaxLevel;
            }
            else if (equippedWeapons[i].Level == 10)
            {              
                equippedImageUI[i].text.color = equippedWeapons[i].IsEvolved ? GameplayManager.Services.evolveLevel : GameplayManager.Services.maxLevelColor;
            }
        }
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, but the lists are cleared at once so the
    /// next SetInventory indexes from 0.
    /// </summary>
    void ClearEquipUI()
    {
        foreach (var x in equippedImageUI)
        {
            Destroy(x.gameObject);
        }

        foreach (var x in equippedTalentUI)
        {
            Destroy(x.gameObject);
        }

        equippedTalentUI.Clear();
        equippedImageUI.Clear();
    }

    /// <summary>
    /// Clamps to 0..1, so 1.3 becomes 1. It skips the bar when no image is assigned and returns the
    /// clamped value.
    /// </summary>
    float SetExpFillPercent(float percent)
    {
        expFillPercent = Mathf.Clamp01(percent);
        if (expFillImage)
        {
            expFillImage.fillAmount = expFillPercent;
        }
        UpdateFillColor();

        return expFillPercent;
    }

    /// <summary>
    /// Recolours the bar only at exactly MaxLevel; at any other level it leaves the colour as it
    /// was.
    /// </summary>
    void UpdateFillColor()
    {
        if (GameplayManager.Services._characterLevel == GameplayManager.Services.MaxLevel)
        {
            expFillImage.color = GameplayManager.Services.maxCharacterLevelColor;
        }
    }

    void SetHpFillPercent(float percent)
    {
        hpFillPercent = Mathf.Clamp01(percent);
        if (hpFillImage)
        {
            hpFillImage.fillAmount = hpFillPercent;
        }
    }
}
