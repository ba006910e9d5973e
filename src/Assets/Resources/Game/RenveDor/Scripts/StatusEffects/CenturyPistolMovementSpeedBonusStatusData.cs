using CalveDex.Weapons;
using UnityEngine;

namespace CalveDex.Weapons
{
    /// <summary>
    /// Defaults match the fallbacks in CenturyPistolMovementBonusStatus: a 0.15 movement bonus and
    /// a 5-second cooldown.
    /// </summary>
    [CreateAssetMenu(fileName = "New Status", menuName = "Status/Century Pistol Movement Speed Bonus Status Data")]
    public class CenturyPistolMovementSpeedBonusStatusData : StatusData
    {
        [field: SerializeField]
        public float MovementSpeedBonus { get; private set; } = 0.15f;
        
        [field: SerializeField]
        public float CooldownDuration { get; private set; } = 5f;
    }
}
