/*
 * Holds game-wide tuning values as one asset, mostly multipliers where 1 leaves the base behaviour
 * unchanged, plus two chance values.
 */
using UnityEngine;
namespace CalveDex.Managers
{
    [CreateAssetMenu(fileName ="GlobalBalanceParams", menuName = "ScriptableObjects/GlobalBalanceParams", order = 0)]
    public class GlobalBalanceParameters : ScriptableObject
    {
        /// <summary>
        /// A static reference that lets code reach one instance without holding a reference; it
        /// stays null until some code assigns it.
        /// </summary>
        public static GlobalBalanceParameters current;
        public float playerMoveSpeedMulti = 1;
        public float enemyMoveSpeedMulti = 1;
        public float weaponRateMulti = 1;
        public float playerDamageTakenMulti = 1;
        public float enemySpawnCountMulti = 1;
        public float enemySpawnRateMulti = 1;
        public float globalSpeedMulti = 1;
        public float baselineUnityTimescale = 1;
        public float spawnRateMultiForExtractionPhase = 1.35f;
        public float globalExpRate = 1;

        public float talentChance = 0.35f;
        public float evolveChance = 0.35f;
    }
}
