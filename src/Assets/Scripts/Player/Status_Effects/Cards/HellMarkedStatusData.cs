using UnityEngine;

[CreateAssetMenu(fileName = "New Status", menuName = "Status/Hell Marked Status Data")]
public class HellMarkedStatusData : StatusData
{
    [SerializeField]
    private WeaponData _weaponData;

    // Depends on the weapon data
    public override float Duration => _weaponData.Duration;

    // Not going to use the weapon data
    public float DamageBonus => 0.125f;
}
