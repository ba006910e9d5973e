/*
 * Spawns power-up visuals as children of the player's power-up anchor and hands the instances back
 * to the caller. StatusManager passes them into the matching status objects.
 */
using UnityEngine;

namespace CalveDex.Managers{
    public class PowerUpsManager : MonoBehaviour{
        static PowerUpsManager _;
        /// <summary>
        /// The lookup is cached. Unity's destroyed-object check makes a destroyed cached instance
        /// test false, which triggers a fresh lookup.
        /// </summary>
        public static PowerUpsManager Services => _ ? _ : _ = CalveDex.Services.Game.Services.Get<PowerUpsManager>();

        [SerializeField] FireflyPowerUp _fireflyPrefab = default;
        [SerializeField] GameObject _grasshopperVFX;

        public GameObject CreateFireflyPowerup(){
            Transform anchor = CharacterController.Services.PowerupTransform;
            var powerup = Instantiate(_fireflyPrefab, anchor);
            powerup.transform.localPosition = Vector3.zero + new Vector3(0f, 0.2f);
            
            return powerup.gameObject;
        }

        public GameObject CreateGrasshopperVFX()
        {
            Transform anchor = CharacterController.Services.PowerupTransform;
            var powerup = Instantiate(_grasshopperVFX, anchor);
            powerup.transform.localPosition = Vector3.zero;
            
            return powerup;
        }
    }
}
