/*
 * Serializable record of one unlockable's progress toward its requirement, with description text
 * and an unlocked flag.
 */
using CalveDex.Utilities;
using UnityEngine;

[System.Serializable]
public class ProgressionItem
{
    public string progressioName;
    public GlobalKeys.UNLOCKABLES unlockable;
    public int progress;
    public int requirement;
    public string requirementDescription;
    public bool hasUnlocked;
}
