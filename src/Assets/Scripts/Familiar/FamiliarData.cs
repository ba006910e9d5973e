/*
 * Describes one familiar type as an editor-created asset: its prefab, costumes, icon, identity
 * text, base combat stats and the passives it brings. Familiar reads MaxHealth and Armor from it
 * in Initialize and hands the passive list to FamiliarPassivesController.
 */
using System;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

namespace CalveDex.Pawns
{
    [CreateAssetMenu(menuName = "Familiars/Data")]
    public class FamiliarData : ScriptableObject
    {
        [field: SerializeField]
        [field: Header("Asset Dependencies")]
        public Familiar FamiliarPrefab { get; private set; }

        [field: SerializeField]
        public List<CostumeData> FamiliarCostumes { get; private set; }

        /// <summary>
        /// Not serialized, so the chosen costume index lives only in memory on this asset and is
        /// seen by every object that references it.
        /// </summary>
        public int costumeIndex
        {
            get; set;
        }

        [field: SerializeField]
        public Sprite Icon { get; private set; }

        [field: SerializeField]
        [field: Header("Settings")]
        public FamiliarId Id { get; private set; }

        [field: SerializeField]
        public string Description { get; private set; }

        [field: SerializeField]
        public string Name { get; private set; }

        [field: SerializeField]
        public float Armor { get; private set; }

        [field: SerializeField]
        public bool IsDisplayInHud { get; private set; } = true;

        [field: SerializeField]
        public float MaxHealth { get; private set; } = 100f;

        [field: SerializeField]
        public float Power { get; private set; } = 1f;

        [field: SerializeField]
        public float Range { get; private set; } = 1f;

        [field: SerializeField]
        public float ProjectileRadius { get; private set; } = 1f;

        [field: SerializeField]
        public float AttackSpeed { get; private set; } = 1f;

        [field: SerializeField]
        public float CriticalRate { get; private set; } = 0.1f;

        [SerializeField]
        private List<FamiliarPassiveData> _familiarPassivesData;
        
        /// <summary>
        /// Queried from the player's persistence stats by Id on each read rather than stored on the
        /// asset.
        /// </summary>
        public bool HasDiscover => GameplayManager.GetPlayerPersistenceStats()
            .GetFamiliarHasDiscover(Id);

        public IReadOnlyList<FamiliarPassiveData> FamiliarPassivesData => _familiarPassivesData;

        /// <summary>
        /// Joins the passives' compendium text with newlines, so descriptions "A" and "B" give
        /// "A\nB". A newline is added only once result is non-empty, so leading empty descriptions
        /// add no blank lines. A passive list with no entries returns an empty string.
        /// </summary>
        public string GetPassivesCompendiumDescription()
        {
            var result = string.Empty;

            foreach (var familiarPassiveData in _familiarPassivesData)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += "\n";
                }

                result += familiarPassiveData.CompendiumDescription;
            }

            return result;
        }
    }
}
