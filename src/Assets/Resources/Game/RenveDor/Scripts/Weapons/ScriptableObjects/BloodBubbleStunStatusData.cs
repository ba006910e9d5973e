/*
 * Status asset for the blood bubble stun; its Duration is the linked WeaponData's StunDuration.
 */
using CalveDex.Weapons;
using UnityEngine;

namespace CalveDex.Weapons
{
    [CreateAssetMenu(fileName = "New Status", menuName = "Status/Blood Bubble Stun Status Data")]
    public class BloodBubbleStunStatusData : StatusData
    {
        [SerializeField]
        private WeaponData _weaponData;
        public override float Duration => _weaponData.StunDuration;
    }
}
