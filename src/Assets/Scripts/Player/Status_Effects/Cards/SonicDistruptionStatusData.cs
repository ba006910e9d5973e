/*
 * Adds a serialized WeaponData field to StatusData, which no member of this class reads.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Status", menuName = "Status/Sonic Distruption Status Data")]
public class SonicDistruptionStatusData : StatusData
{
    [SerializeField]
    private WeaponData _weaponData;
}
