/*
 * Keeps the player's equipped weapons for a run, with at most one spawned Weapon per WeaponData,
 * matched by reference. Initialize reinitializes every WeaponData, clears the list and equips the
 * starter data through AddOrUpgradeWeapon, so _playerWeaponTransform is set before the first
 * spawn. InitializeNightmareMode has to follow Initialize, which sets the level cap back to 11.
 * FindPossibleLevelUpWeapons builds the level-up offer pool from IsWeaponApplicableForLevelUp and
 * IsWeaponUnlocked. Events tell listeners about equips, level-ups, removals and enable or disable
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Services.Game;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CalveDex.Weapons
{
  public class WeaponManager : MonoBehaviour
  {
    [Header("Settings")]
    [SerializeField]
    public int _maxEquippedWeaponsCount = 1000; // Infinite Weapons mode
    /// <summary>
    /// Filled by Initialize and used as the whole offer pool when _isOnlyStarterWeapon is set.
    /// </summary>
    private readonly List<WeaponData> _starterWeapons = new List<WeaponData>();
    private readonly List<Weapon> _equippedWeapons = new List<Weapon>();

    // Transient
    private Transform _playerWeaponTransform;
    /// <summary>
    /// Set only by InitializeNightmareMode; Initialize does not clear it.
    /// </summary>
    private bool _isOnlyStarterWeapon;
    /// <summary>
    /// Levels at or above this are never offered. The default of 11 still allows level 10, so the
    /// crown-evolution step stays possible.
    /// </summary>
    private int _weaponLevelCap;

    public IReadOnlyList<Weapon> EquippedWeapons => _equippedWeapons;
    public event Action<WeaponData> OnWeaponEquippedOrLeveledUpOrEvolved;
    public event Action OnWeaponsReset;
    public event Action OnWeaponEnabled;
    public event Action OnWeaponDisabled;
    public event Action<Weapon> OnWeaponsRemove;
    public event Action<WeaponData> OnWeaponsEquipped;

    private static WeaponManager _instance;

    /// <summary>
    /// The instance is looked up from the service locator on first use and cached. Under Unity's
    /// null comparison a destroyed instance also reads as null, so the lookup runs again.
    /// </summary>
    public static WeaponManager Services
    {
      get
      {
        if (_instance == null)
        {
          _instance = CalveDex.Services.Game.Services.Get<WeaponManager>();
        }

        return _instance;
      }
    }
    
    private void Update()
    {
      // Equipped time only advances while the current room is still being fought.
      if (LevelManager.Services == null || LevelManager.Services.RoomClearStatus != LevelManager.RoomStatus.NotCleared)
      {
        return;
      }

      foreach (Weapon equippedWeapon in _equippedWeapons)
      {
        equippedWeapon.UpdateEquippedTime();
      }
    }

    public void Initialize(IReadOnlyList<WeaponData> startingWeapons, Transform playerWeaponTransform)
    {
      _playerWeaponTransform = playerWeaponTransform;
      _weaponLevelCap = 11;

      _equippedWeapons.Clear();

      // Reset reinitializes every WeaponData. The starter loop below then levels the starter data,
      // so this order keeps that work from being reinitialized.
      Reset();

      _starterWeapons.Clear();
      _starterWeapons.AddRange(startingWeapons);
      foreach (WeaponData wd in _starterWeapons)
      {
        AddOrUpgradeWeapon(wd);
      }
    }

    public void InitializeNightmareMode(CurrentRunNightmareModeData nightmareModeData)
    {
      _isOnlyStarterWeapon = nightmareModeData.OnlyStarterWeapon;
      // A cap of zero or less keeps the current cap, which is 11 after Initialize.
      if (nightmareModeData.WeaponLevelCap > 0)
      {
        _weaponLevelCap = (int) nightmareModeData.WeaponLevelCap;
      }
    }

    /// <summary>
    /// Spawns a weapon the first time its data is seen, then adds one level while the level is
    /// below 10. Example: data already equipped at level 10 spawns nothing and raises no event. It
    /// still re-reports discovery and level to the run data and resyncs the game texts.
    /// </summary>
    public void AddOrUpgradeWeapon(WeaponData weaponDataToAddOrUpgrade)
    {
      Weapon weapon = _equippedWeapons.Find(weapon => weapon.Data == weaponDataToAddOrUpgrade);

      if (weapon == null)
      {
        // Equip weapon
        weapon = Instantiate(weaponDataToAddOrUpgrade.WeaponPrefab, _playerWeaponTransform);
        // Places the new weapon exactly on the player weapon transform it is parented to.
        weapon.transform.localPosition = Vector3.zero;
        
        _equippedWeapons.Add(weapon);
        OnWeaponsEquipped?.Invoke(weaponDataToAddOrUpgrade);
      }

      if (weaponDataToAddOrUpgrade.Level < 10)
      {
        // Level weapon up
        weaponDataToAddOrUpgrade.IncrementLevel();     
        OnWeaponEquippedOrLeveledUpOrEvolved?.Invoke(weaponDataToAddOrUpgrade);
      }
      
      // Runs on every call, even when neither equip nor level changed.
      CurrentRunTransientData.Get().OnWeaponDiscover(weaponDataToAddOrUpgrade.WeaponID);
      CurrentRunTransientData.Get().OnWeaponLevelChanged(weaponDataToAddOrUpgrade.WeaponID, weaponDataToAddOrUpgrade.Level);
      GatewayManager.Services.SyncGameTexts();
    }

    /// <summary>
    /// Equips or levels the evolved data first, then pins the source data at level 10 and marks it
    /// evolved. With IsEvolved set, IsWeaponApplicableForLevelUp stops offering it. The base
    /// weapon's instance stays equipped.
    /// </summary>
    public void ManuallyAddEvolveWeapon(WeaponData weaponDataToAddOrUpgrade)
    {
      WeaponData evolveWeapon = weaponDataToAddOrUpgrade.EvolutionData.EvolvedWeapon;
      AddOrUpgradeWeapon(evolveWeapon);
      weaponDataToAddOrUpgrade.SetLevel(10);
      weaponDataToAddOrUpgrade.Evolve();
      GatewayManager.Services.SyncGameTexts();
    }

    public void RemoveAllEquippedWeapons()
    {
      foreach (Weapon weapon in _equippedWeapons)
      {
        Destroy(weapon.gameObject);
      }

      _equippedWeapons.Clear();
      // Listeners are told once, after the list is empty.
      OnWeaponsReset?.Invoke();
    }

    public void RemoveEquipWeapon(Weapon weapon)
    {
      Destroy(weapon.gameObject);
      _equippedWeapons.Remove(weapon);
      OnWeaponsRemove?.Invoke(weapon);
    }

    public bool FindWeapon(Weapon weaponToFind)
    {
      // Compares each equipped weapon's prefab reference, so the argument must be the prefab. A
      // spawned instance is a different object and yields false.
      return _equippedWeapons.Find(weaponToCheck => weaponToCheck.Data.WeaponPrefab == weaponToFind) != null;
    }

    /// <summary>
    /// Only flags the data as evolved and notifies. The level, the run data and the texts are left
    /// as they are.
    /// </summary>
    public void EvolveWeapon(WeaponData weaponDataToEvolve)
    {
      weaponDataToEvolve.Evolve();
      OnWeaponEquippedOrLeveledUpOrEvolved?.Invoke(weaponDataToEvolve);
    }

    /// <summary>
    /// The pool is chosen in this order: starter data only in nightmare mode, then every known
    /// WeaponData while below the equip limit, otherwise only equipped data. The Where queries are
    /// lazy, so they read weapon state when enumerated, not when this returns.
    /// </summary>
    public IEnumerable<WeaponData> FindPossibleLevelUpWeapons()
    {
      if (_isOnlyStarterWeapon)
      {
        return _starterWeapons.Where(IsWeaponUnlocked);
      }

      // Infinite Weapons mode (Since _maxEquippedWeaponsCount was increased to 1000)
      if (_equippedWeapons.Count < _maxEquippedWeaponsCount)
      {
        return WeaponDataContainer.AllData.Where(IsWeaponUnlocked);
      }

      return _equippedWeapons
             .Select(w => w.Data)
             .Where(IsWeaponApplicableForLevelUp);
    }

    private bool IsWeaponApplicableForLevelUp(WeaponData weaponData)
    {
      // ignore evolutions
      if (weaponData.IsEvolveWeapon || weaponData.Level >= _weaponLevelCap)
      {
        return false;
      }

      // typical weapon
      if (weaponData.Level < 10)
      {
        return true;
      }

      // Example at level 10: if the data can evolve, is not yet evolved and the player has one
      // crown, this returns true. With zero crowns it returns false.
      bool isBaseWeaponMaxLevel = weaponData.Level == 10;

      // evolvable weapons have extra consumables to evolve into the manifestation
      if (isBaseWeaponMaxLevel && weaponData.CanBeEvolved &&
        !weaponData.IsEvolved && CurrentRunTransientData.Get().CurrentConsumableCrowns > 0)
      {
        return true;
      }

      // no man's land between max level and fully evolved, so ignore
      return false;
    }
    
    public bool HasWeaponEquipped(WeaponData weapon)
    {
      // Matches by WeaponData reference, while IsWeaponUnlocked matches by WeaponID.
      return _equippedWeapons.Find(weaponToCheck => weaponToCheck.Data == weapon) != null;
    }

    private bool IsWeaponUnlocked(WeaponData wd)
    {
      // The cap and evolution rules apply before any unlock check, even for equipped weapons.
      if (!IsWeaponApplicableForLevelUp(wd))
      {
        return false;
      }

      // Already in player's inventory (for very first level up)
      if (_equippedWeapons.Any(w => w.Data.WeaponID == wd.WeaponID))
      {
        return true;
      }

      // If not in player's inventory, make sure the weapon can be leveled
      if (!wd.IsUnlockedInRun)
      {
        return false;
      }

      // A weapon that is unlocked in this run still needs default unlocking or a saved unlock
      // stage.
      return wd._unlockedByDefault || GameplayManager.playerStats.GetWeaponUnlockStage(wd.WeaponID);
    }

    public void Reset()
    {
      foreach (WeaponData wd in WeaponDataContainer.AllData)
      {
        wd.Initialize();
      }
    }

    public void EnableWeapon(Weapon weapon)
    {
      weapon.gameObject.SetActive(true);
      OnWeaponEnabled?.Invoke();
    }

    public void DisableWeapons()
    {
      // Deactivates the shared parent, so each weapon's own activeSelf stays true.
      _playerWeaponTransform.gameObject.SetActive(false);

      OnWeaponDisabled?.Invoke();
    }

    public Weapon DisableRandomActiveWeapon()
    {
      // Guarantees the retry loop below ends, because at least one weapon is active.
      if (!_equippedWeapons.Any(w => w.gameObject.activeSelf))
      {
        return null;
      }

      Weapon weapon;
      do
      {
        // The draw is uniform over every index, including inactive ones, which are simply redrawn.
        // With 4 weapons and 1 active, it takes 4 draws on average.
        int randomIndexToDisable = Random.Range(0, _equippedWeapons.Count);
        weapon = _equippedWeapons[randomIndexToDisable];
      } while (!weapon.gameObject.activeSelf);

      weapon.gameObject.SetActive(false);

      OnWeaponDisabled?.Invoke();
      
      return weapon;
    }
  }
}
