/*
 * The stun duration is the weapon's base StunDuration plus its modifier StunDuration; for example,
 * 1.5 plus 0.5 gives 2 seconds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Status", menuName = "Status/Nose Candy Status Data")]
public class NoseCandyStatusData : StatusData
{
    [SerializeField]
    private WeaponData _weaponData;

    public override float Duration => _weaponData.StunDuration + _weaponData.Modifiers.StunDuration;
}
