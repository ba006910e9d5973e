/*
 * Keeps a row of equip icons in step with the weapon manager. Manager events add or level a
 * weapon, remove one, clear all, or toggle one's enabled state. Each of these paths edits two
 * parallel lists, weapon data and icons, whose indices must stay paired. Every frame, each icon's
 * cooldown fill is read from the matching equipped weapon. Awake pushes the level colours to the
 * gameplay manager, and the same colours tint the level text here.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Weapons;
using UnityEngine;

public class ActiveWeapons : MonoBehaviour
{
    [SerializeField] private EquipIcon iconPrefab;
    [SerializeField] private Transform iconContainer;
    [SerializeField] private Color32 notMaxLevel;
    [SerializeField] private Color32 maxLevel;
    [SerializeField] private Color32 evolveLevel;
    [SerializeField] private DpsChart dpsChart;

    // References need to keep stored to reduce calling linq
    private List<WeaponData> _weaponDatas = new List<WeaponData>();
    /// <summary>
    /// Index i of this list is the icon for _weaponDatas[i], so adds, removals and clears must
    /// change both lists together.
    /// </summary>
    private List<EquipIcon> _equippedImageUI = new List<EquipIcon>();

    private void Awake()
    {
        GameplayManager.Services.notMaxLevel = notMaxLevel;
        GameplayManager.Services.maxLevelColor = maxLevel;
        GameplayManager.Services.evolveLevel = evolveLevel;
        // Subscribing in Awake and unsubscribing in OnDestroy ties the handlers to this object's
        // lifetime, not to whether it is active.
        WeaponManager.Services.OnWeaponEquippedOrLeveledUpOrEvolved += AddWeapon;
        WeaponManager.Services.OnWeaponsReset += ResetAllEquipIcons;
        WeaponManager.Services.OnWeaponEnabled += SetVisibility;
        WeaponManager.Services.OnWeaponDisabled += SetVisibility;
        WeaponManager.Services.OnWeaponsRemove += ResetEquipIcon;
    }

    private void OnDestroy()
    {
        // The manager's service may already be null during teardown, so unsubscribing is skipped
        // then.
        if (WeaponManager.Services == null)
            return;

        WeaponManager.Services.OnWeaponEquippedOrLeveledUpOrEvolved -= AddWeapon;
        WeaponManager.Services.OnWeaponsReset -= ResetAllEquipIcons;
        WeaponManager.Services.OnWeaponEnabled -= SetVisibility;
        WeaponManager.Services.OnWeaponDisabled -= SetVisibility;
        WeaponManager.Services.OnWeaponsRemove -= ResetEquipIcon;
    }

    private void Update()
    {
        UpdateCooldownIndicators();
    }

    /// <summary>
    /// Mirrors the DPS chart's flag: this panel is active exactly when the chart reports that it is
    /// displayed.
    /// </summary>
    public void ToggleDisplay()
    {
        if (dpsChart._isDisplayed)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void UpdateCooldownIndicators()
    {
        foreach (var equipIcon in _equippedImageUI)
        {
            WeaponData weaponData = (WeaponData)equipIcon.Data;
            // This is a linear search per icon per frame, and an icon whose weapon is missing or
            // inactive keeps its last fill.
            Weapon equippedWeapon = WeaponManager.Services.EquippedWeapons.FirstOrDefault(w => w.Data == weaponData);

            if (equippedWeapon != null && equippedWeapon.gameObject.activeInHierarchy)
            {
                float cooldownMax = equippedWeapon.CooldownCountdownMax;

                // Guards the division against a zero maximum; for example, a countdown of 0.5 with
                // a max of 2 gives 1 - 0.25 = 0.75 fill.
                if (Mathf.Abs(cooldownMax) > float.Epsilon)
                {
                    float fillValue = 1 - (equippedWeapon.CooldownCountdown / cooldownMax);
                    equipIcon.OnUpdate(fillValue);
                }
                else
                {
                    equipIcon.OnUpdate(0f); // Default to empty cooldown if countdown max is invalid
                }
            }
        }
    }

    private void AddWeapon(WeaponData weaponData)
    {
        _weaponDatas.Add(weaponData);
        // Distinct drops a repeated entry, so an event for an already listed weapon leaves the
        // count unchanged and only refreshes the icons below.
        _weaponDatas = _weaponDatas.Distinct().ToList();

        SetInventory();
    }

    private void SetInventory()
    {
        // Instantiate new icons if necessary
        for (int i = _equippedImageUI.Count; i < _weaponDatas.Count; i++)
        {
            // Creates icons only for the amount by which data entries outnumber icons, so existing
            // icons are reused.
            EquipIcon newIcon = Instantiate(iconPrefab, iconContainer);
            _equippedImageUI.Add(newIcon);
        }

        // Update existing icons
        for (int i = 0; i < _weaponDatas.Count; i++)
        {
            WeaponData data = _weaponDatas[i];
            // Every icon is re-initialised on each call, so a level change on any weapon reaches
            // its text.
            _equippedImageUI[i].Initialize(data, data.WeaponIcon, data.Level.ToString());
        }

        PaintText();
        ToggleDisplay();
    }

    private void SetVisibility()
    {
        foreach (EquipIcon icon in _equippedImageUI)
        {
            if (icon == null)
                continue;

            // Skips icons whose Data is not weapon data, as well as null icons above.
            if (icon.Data is not WeaponData data)
                continue;

            Weapon weapon = WeaponManager.Services.EquippedWeapons.FirstOrDefault(w => w.Data == data);

            if (weapon == null)
                continue;

            // The disabled overlay shows exactly when the weapon's object is inactive in the
            // hierarchy.
            icon.DisabledImage.enabled = !weapon.gameObject.activeInHierarchy;
        }
    }

    private void RefreshLevelText()
    {
        for (int count = 0; count < _weaponDatas.Count; count++)
        {
            WeaponData data = _weaponDatas[count];
            _equippedImageUI[count].text.text = data.Level.ToString();
        }
    }

    private void ResetAllEquipIcons()
    {
        foreach (EquipIcon equipicon in _equippedImageUI)
        {
            // Destroys every icon before both lists are cleared, leaving the pairing empty on both
            // sides.
            Destroy(equipicon.gameObject);
        }

        _equippedImageUI.Clear();
        _weaponDatas.Clear();
    }

    private void ResetEquipIcon(Weapon weapon)
    {
        for (int i = 0; i < _equippedImageUI.Count; i++)
        {
            // The removed weapon is found by comparing its icon sprite with each icon's shown
            // sprite, and only the first match is removed.
            if (weapon.Data.WeaponIcon == _equippedImageUI[i].GetComponent<EquipIcon>().IconImage.sprite)
            {
                Destroy(_equippedImageUI[i].GetComponent<EquipIcon>().gameObject);
                _equippedImageUI.RemoveAt(i);
                _weaponDatas.RemoveAt(i);
                _weaponDatas = _weaponDatas.Distinct().ToList();
                _equippedImageUI = _equippedImageUI.Distinct().ToList();
                break;
            }
        }

        // After a removal, later entries shift down one index, so colours and level text are
        // redrawn for their new positions.
        PaintText();
        RefreshLevelText();
    }

    private void PaintText()
    {
        for (int i = 0; i < _weaponDatas.Count; i++)
        {
            // Below level 10 the text uses the not-max colour. At exactly 10, an evolved weapon
            // hides the text and shows the crown; otherwise the text takes the max colour.
            if (_weaponDatas[i].Level < 10)
            {
                _equippedImageUI[i].text.color = notMaxLevel;
            }
            else if (_weaponDatas[i].Level == 10)
            {
                if (_weaponDatas[i].IsEvolved)
                {
                    _equippedImageUI[i]._crownImage.gameObject.SetActive(true);
                    _equippedImageUI[i].text.gameObject.SetActive(false);
                }
                else
                {
                    _equippedImageUI[i].text.color = maxLevel;
                }
            }
        }
    }
}
