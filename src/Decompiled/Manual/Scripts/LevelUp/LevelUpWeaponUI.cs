using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The weapon slots of the level-up screen: when the offered evolution takes an equipped weapon, LevelUpEvolveUI pulses
/// that weapon's slot (the slots follow WeaponManager.EquippedWeapons). The pulses go when the screen closes.
/// </summary>
[DisallowMultipleComponent]
public class LevelUpWeaponUI : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies")]
    [Tooltip("The pulse over each weapon slot, in the order the weapons were equipped.")]
    private List<GameObject> _evolvePulses = new List<GameObject>();

    private void OnDisable()
    {
        foreach (GameObject evolvePulse in _evolvePulses)
        {
            evolvePulse.SetActive(false);
        }
    }

    public void ShowEvolvePulse(int slotIndex)
    {
        if (slotIndex >= _evolvePulses.Count)
        {
            Debug.LogWarning($"{name}: no evolve pulse for weapon slot {slotIndex}.", this);
            return;
        }

        _evolvePulses[slotIndex].SetActive(true);
    }
}
