/*
 * Raises the shared familiar-passive stat modifier's Radius by a fixed step when the passive is
 * applied and again on each cleared room, then subtracts the accumulated total when unapplied.
 */
using CalveDex.Managers;
using UnityEngine;

namespace CalveDex.Pawns
{
    [DisallowMultipleComponent]
    public class FamiliarPassive_AddProjectileRangeOnRoomClear : FamiliarPassive
    {
        [Header("Settings")]
        [SerializeField] float _valueIncreasePerRoomClear = 0.07f;
        /// <summary>
        /// When true, applying grants one step right away, so the bonus starts at one step instead
        /// of zero.
        /// </summary>
        [SerializeField] bool _startCounterAt1 = true;
        
        private int _counter;

        protected override void OnApply()
        {
            _counter = _startCounterAt1 ? 1 : 0;
            // With the defaults this adds 1 × 0.07 = 0.07 at apply time.
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierFamiliarPassive).Radius += _counter * _valueIncreasePerRoomClear;
            LevelManager.Services.onRoomStatusChanged.AddListener(OnRoomStatusChanged);
        }

        void OnRoomStatusChanged(LevelManager.RoomStatus roomStatus)
        {
            if (roomStatus != LevelManager.RoomStatus.Cleared) return;
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierFamiliarPassive).Radius += _valueIncreasePerRoomClear;
            // The counter stays equal to the number of steps added to Radius, so that OnUnapply
            // subtracts exactly that amount.
            _counter ++;
        }
        
        protected override void OnUnapply()
        {
            var gameplayManager = GameplayManager.Services;
            if (gameplayManager == null) return;
            var levelManager = LevelManager.Services;
            if (levelManager == null) return;
            
            gameplayManager.GetStatModifierData(CharacterDataType.StatModifierFamiliarPassive).Radius -= _counter * _valueIncreasePerRoomClear;
            levelManager.onRoomStatusChanged.RemoveListener(OnRoomStatusChanged);
        }

        public override string GetCompendiumDescription()
        {
            float p1 = _valueIncreasePerRoomClear * 100;
            // With the default value, 0.07 × 100 = 7, and "0.##" formats it as "7", so the text
            // shows the per-clear step, not the accumulated bonus.
            return "Increases player's Projectile Range by <#>%.".Localize().Replace("<#>", p1.ToString("0.##"));
        }
    }
}
