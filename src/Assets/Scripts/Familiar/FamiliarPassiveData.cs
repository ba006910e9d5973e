/*
 * Asset linking a passive prefab to its data. The compendium text is read from the prefab's
 * component on every access.
 */
using UnityEngine;

namespace CalveDex.Pawns
{
    [CreateAssetMenu(menuName = "Familiars/Passive Data")]
    public class FamiliarPassiveData : ScriptableObject
    {
        [field: HeaderAttribute("Settings")]
        [field: SerializeField]
        public FamiliarPassive PassivePrefab { get; private set; }

        public string CompendiumDescription => PassivePrefab.GetCompendiumDescription();
    }
}
