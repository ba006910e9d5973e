/*
 * Serializable per-weapon run stats that ResultsItem turns into one results row.
 */
using UnityEngine;

[System.Serializable]
public class WinWeaponData
{
    public string weaponName;
    public Sprite weaponSprite;
    public int rank;
    public float damage;    
    public float secs;
    public float averageDPS;
    public bool isEvolve;
}
