/*
 * Adds a fixed movement speed bonus to the shared familiar-passive stat modifier when applied and
 * subtracts the same amount when unapplied, provided both manager services still exist.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalveDex.Pawns
{
    public class FamiliarPassive_AddMovementSpeed : FamiliarPassive
    {
        /// <summary>
        /// FormerlySerializedAs makes assets saved under the old field name load into this field.
        /// </summary>
        [SerializeField, Header("Settings"), FormerlySerializedAs("_valueIncreasePerRoomClear")] float _value = 0.05f;

        protected override void OnApply()
        {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierFamiliarPassive).MovementSpeed += _value;
        }

        protected override void OnUnapply()
        {
            var gameplayManager = GameplayManager.Services;
            if (gameplayManager == null) return;
            var levelManager = LevelManager.Services;
            // Returning here leaves the bonus in place.
            if (levelManager == null) return;
            
            gameplayManager.GetStatModifierData(CharacterDataType.StatModifierFamiliarPassive).MovementSpeed -= _value;
        }

        public override string GetCompendiumDescription()
        {
            float p1 = _value * 100;
            return "Increases player's Movement Speed by <#>%.".Localize().Replace("<#>", p1.ToString("0.##"));
        }
    }
}
