using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The talent slots of the level-up screen: when the offered evolution takes an equipped talent, LevelUpEvolveUI pulses
/// that talent's slot (the slots follow TalentsManager.CurrentTalents). The pulses go when the screen closes.
/// </summary>
[DisallowMultipleComponent]
public class LevelUpTalentUI : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies")]
    [Tooltip("The pulse over each talent slot, in the order the talents were taken.")]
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
            Debug.LogWarning($"{name}: no evolve pulse for talent slot {slotIndex}.", this);
            return;
        }

        _evolvePulses[slotIndex].SetActive(true);
    }
}
