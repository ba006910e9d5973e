using System.Collections.Generic;
using System.Linq;
using CalveDex.Weapons;
using UnityEngine;

namespace CalveDex.Managers
{
    /// <summary>
    /// Weapon evolutions of the run: which evolutions (a max-level weapon with its max-level talent) can be offered at a
    /// level-up, and which were taken. Taking one adds its evolved weapon to the player's weapons.
    /// </summary>
    public class EvolutionManager : MonoBehaviour
    {
        static EvolutionManager _;
        public static EvolutionManager Services => _ ? _ : _ = CalveDex.Services.Game.Services.Get<EvolutionManager>();

        private readonly List<EvolutionData> _appliedEvolutions = new List<EvolutionData>();

        /// <summary>
        /// Starts the run with no evolution taken. The evolved weapons go under the player's weapon transform, where
        /// the WeaponManager (initialized with the same transform) puts every equipped weapon.
        /// </summary>
        public void Initialize(Transform playerWeaponTransform)
        {
            _appliedEvolutions.Clear();

            foreach (EvolutionData evolutionData in EvolveDataContainer.AllData)
            {
                evolutionData.Initialize();
            }
        }

        /// <summary>
        /// The evolutions that can be offered now: the weapon is equipped at max level, its talent is equipped at max
        /// level, the evolution was not taken yet, and the crown it costs can be paid (none when the weapon is already evolved).
        /// </summary>
        public IEnumerable<EvolutionData> FindPossibleEvolveCombinations()
        {
            return EvolveDataContainer.AllData.Where(IsEvolveCombinationPossible);
        }

        /// <summary>
        /// Records a taken evolution and equips its evolved weapon.
        /// </summary>
        public void AddEvolution(EvolutionData evolutionData)
        {
            if (_appliedEvolutions.Contains(evolutionData))
            {
                return;
            }

            _appliedEvolutions.Add(evolutionData);
            WeaponManager.Services.AddOrUpgradeWeapon(evolutionData.EvolvedWeapon);
        }

        private bool IsEvolveCombinationPossible(EvolutionData evolutionData)
        {
            if (_appliedEvolutions.Contains(evolutionData))
            {
                return false;
            }

            if (!WeaponManager.Services.HasWeaponEquipped(evolutionData.WeaponData))
            {
                return false;
            }

            if (!TalentsManager.Services.CurrentTalents.Contains(evolutionData.TalentData))
            {
                return false;
            }

            if (!evolutionData.CanUpgrade())
            {
                return false;
            }

            // Taking the evolution evolves the base weapon, which consumes a crown unless it is evolved already
            return evolutionData.WeaponData.IsEvolved || CurrentRunTransientData.Get().CurrentConsumableCrowns > 0;
        }
    }
}
