/*
 * Base for modifier assets: each subclass adds its change to a WeaponData in Apply and may
 * override the four text builders, which return an empty string unless overridden.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    public abstract class WeaponDataModifier : ScriptableObject
    {
        public abstract void Apply(WeaponData weaponData);
        [field: SerializeField]
        public bool IsShowDescriptionOnLevelUp { get; private set; } = true;

        public virtual string GetLocalizedDescription()
        {
            return "";
        }
        
        public virtual string GetLocalizedEvolveDescription(EvolutionData evolutionData)
        {
            return "";
        }

        public virtual string GetLocalizedNewValueDescription(Weapon weapon)
        {
            return "";
        }
        
        public virtual string GetLocalizedNewEvolveValueDescription(EvolutionData evolutionData)
        {
            return "";
        }
    }
}
