/*
 * Builds status-effect objects from a StatusType. The enum value indexes a serialized array of
 * StatusData, and a switch picks the status class that receives that data and the owner. Two types
 * also spawn their power-up visuals through PowerUpsManager and pass them to the status.
 * MoonlightStep hooks room changes so the status is applied again whenever the player changes
 * room. Types without a case log an error and yield null.
 */
using CalveDex.FlowChart;
using CalveDex.Weapons;
using UnityEngine;

namespace CalveDex.Managers{
    /// <summary>
    /// This class will help to create a customized manager class for the statuses.
    /// </summary>
    public class StatusManager: MonoBehaviour {
        
        static StatusManager _;
        /// <summary>
        /// Cached service lookup, fetched again when the cached component has been destroyed.
        /// </summary>
        public static StatusManager Services => _ ? _ : _ = CalveDex.Services.Game.Services.Get<StatusManager>();
        
        /// <summary>
        /// Must hold one entry per StatusType, in enum order, because CreateStatus indexes it by
        /// the enum's integer value.
        /// </summary>
        [SerializeField] StatusData[] _statuses;

        public Status CreateStatus(StatusType type, MonoBehaviour owner){

            // This lookup runs before the switch, so a type whose integer value is beyond the
            // array length throws IndexOutOfRangeException rather than reaching the default case.
            // For example, with 10 entries a type with value 12 throws.
            StatusData data = _statuses[(int)type];
            
            switch(type) {
                case StatusType.Stun:
                    return new StunStatus(data, owner);
                case StatusType.Slow:
                    return new SlowStatus(data, owner);
                case StatusType.Firefly:
                    // The firefly is created under the player's power-up anchor before the status
                    // exists, and the status is given that instance.
                    var firefly = PowerUpsManager.Services.CreateFireflyPowerup();
                    return new FireflyStatus(data, owner, firefly);
                case StatusType.Egghead:
                    return new EggheadStatus(data, owner);
                case StatusType.Bloodsucker:
                    return new BloodsuckerStatus(data, owner);
                case StatusType.Grasshopper:
                    var grasshopperVfx = PowerUpsManager.Services.CreateGrasshopperVFX(); 
                    return new GrasshopperStatus(data, owner, grasshopperVfx);
                case StatusType.BlackButterfly:
                    return new BlackButterflyStatus(data, owner);
                case StatusType.Ladybug:
                    return new LadybugStatus(data, owner);
                case StatusType.MistForm:
                    return new MistFormStatus(data, owner);
                case StatusType.Undying:
                    return new UndyingStatus(data, owner);
                case StatusType.CoffinBuff:
                    return new CoffinBuffStatus(data, owner);
                case StatusType.MoonlightStep:
                    // On every room change this listener asks GameplayManager to apply
                    // MoonlightStep again. The listener is registered each time this case runs.
                    LevelManager.Services.onPlayerChangedRoom.AddListener(() => { GameplayManager.Services.ApplyStatus(StatusType.MoonlightStep); });
                    return new MoonlightStepStatus(data, owner);
                case StatusType.Stupefy:
                    return new StupefyStatus(data, owner);
                case StatusType.Boundaries:
                    return new KnockBackStatus(data, owner);
                case StatusType.DetectiveAffliction:
                    return new DetectiveAfflictionStatus(data, owner);
                case StatusType.WolfClawMarked:
                    return new WolfClawMarkedStatus(data, owner);
                // The normal and power variants of the howl share one status class, as do the two
                // raven-fly variants below. They differ only by the StatusData their enum value
                // selects.
                case StatusType.WolfHowl or StatusType.PowerWolfHowl:
                    return new WolfHowlStatus(data, owner);
                case StatusType.RavenFly or StatusType.PowerRavenFly:
                    return new RavenFlyStatus(data, owner);
                case StatusType.NoseCandyStun:
                    return new NoseCandyStunStatus(data, owner);
                case StatusType.NoseCandyMovementSpeedDebuff:
                    return new NoseCandyMovementSpeedDebuffStatus(data, owner);
                case StatusType.PowerAlligatorAffliction:
                    return new DetectiveAfflictionStatus(data, owner);
                case StatusType.CenturyPistolMovementBonus:
                    return new CenturyPistolMovementBonusStatus(data, owner);
                case StatusType.AbeAttackSpeedAffliction:
                    return new AbeAttackSpeedAfflictionStatus(data, owner);
                case StatusType.HonestAbeAttackSpeedAffliction:
                    return new HonestAbeAttackSpeedAffliction(data, owner);
                case StatusType.BloodBubbleStun:
                    return new BloodBubbleStunStatus(data, owner);
                case StatusType.HellMarked:
                    return new HellMarkedStatus(data, owner);
                case StatusType.TeddyLoboDashPunchStun:
                    return new TeddyLoboDashPunchStatus(data, owner);
                case StatusType.MutagenicMenaceMovementSpeedDebuff:
                    return new MutagenicMenaceMovementSpeedDebuffStatus(data, owner);
                case StatusType.SonicDisruptionSlow:
                    return new SonicDisruptionStatus(data, owner);
                case StatusType.ThornyPursuitMovementSpeedDebuff:
                    return new ThornyPursuitMovementSpeedDebuff(data, owner);
                case StatusType.DrSweetStakeDisorientDebuff:
                    return new DrSweetStakeDisorientDebuffStatus(data, owner);
                case StatusType.ZeroHourMovementSpeedDebuff:
                    return new ZeroHourStatus(data, owner);
                default:
                    // Reached for types that have array data but no case here. The method then
                    // returns null, so callers must handle a null status.
                    Debug.LogError("Status does not exist");
                    break;
            }
            
            return null;
        }
    }
}
