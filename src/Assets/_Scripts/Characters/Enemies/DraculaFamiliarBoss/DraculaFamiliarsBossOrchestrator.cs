/*
 * Tracks the living DraculaFamiliarBoss children, runs one state machine for the group and plays
 * its own background music. Familiars call back into it to start the jump-to-centre state and to
 * report their deaths. When the last child is removed, it moves to that child's position and dies,
 * which switches to the death state. Collective HP and max HP are sums over the living children.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.StateMachine;
using UnityEngine;

public class DraculaFamiliarsBossOrchestrator : Enemy, IHaveBgmMusic {
        [Header("Asset Dependencies")]
        [field: SerializeField] public DraculaFamiliarBoss DraculaFamiliarBossPrefab { get; private set; }

        [SerializeField, Header("Music Settings")]
        private string _bgmMusicName = "Renfield - Ruined Souls";

        public string BgmMusicName => _bgmMusicName;

        private StateMachine _stateMachine;

        /// <summary>
        /// ActiveEnemies returns this same list, so callers see later additions and removals.
        /// </summary>
        private List<DraculaFamiliarBoss> _activeEnemies = new();

        public bool HasSpawnVFX => hasSpawnVFX;

        private DraculaFamiliarsBossOrchestratorActiveState _activeState;
        private DraculaFamiliarsBossOrchestratorDeathState _deathState;
        private DraculaFamiliarsBossOrchestratorSpiralAttackState _spiralAttackState;
        private DraculaFamiliarsBossOrchestratorMovementState _movementState;
        private DraculaFamiliarsBossOrchestratorJumpAtCenterState _jumpAtCenterState;
        
        private bool hasSpawnVFX;

        [field: SerializeField] public GameObject SwirlVFXPrefab { get; private set; }

        #region Methods

        #region Base Methods
        protected override void OnEnable() {
                base.OnEnable();

                // A fresh state machine and set of states is built on every enable, starting in
                // the active state.
                InitStateMachine();

                AudioManager.Services.TransitionToBGM(_bgmMusicName, false);
        }
        protected override void Update() {
                // States stop updating after death or game over.
                if (_isDead || GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver) {
                        return;
                }

                _stateMachine.ExecuteStateUpdate();
        }
        #endregion

        private void InitStateMachine() {
                _stateMachine = new StateMachine();

                _activeState = new DraculaFamiliarsBossOrchestratorActiveState(this);
                _deathState = new DraculaFamiliarsBossOrchestratorDeathState(this);
                _stateMachine.ChangeState(_activeState);

                _spiralAttackState = new DraculaFamiliarsBossOrchestratorSpiralAttackState(this);
                _jumpAtCenterState = new DraculaFamiliarsBossOrchestratorJumpAtCenterState(this);
                _movementState = new DraculaFamiliarsBossOrchestratorMovementState(this);
        }

        public void AddChildEnemy(DraculaFamiliarBoss draculaFamiliarBoss) {
                _activeEnemies.Add(draculaFamiliarBoss);
        }
        public void RemoveChildEnemy(DraculaFamiliarBoss draculaFamiliarBoss, bool directKill) {
                _activeEnemies.Remove(draculaFamiliarBoss);

                // Every remaining familiar's whirlwind count is reset, so each needs two more
                // whirlwinds before a spiral attack.
                foreach(DraculaFamiliarBoss enemy in _activeEnemies) {
                        enemy.attackCounter = 0;
                }

                if (_activeEnemies.Count == 0) {

                        // Moving to the last familiar first puts the orchestrator's death where
                        // the group fell.
                        transform.position = draculaFamiliarBoss.transform.position;
                        Die(directKill);
                }
        }

        public List<DraculaFamiliarBoss> ActiveEnemies() {
                return _activeEnemies;
        }
        public void JumpCenter(DraculaFamiliarBoss draculaFamiliarBoss) {
                _stateMachine.ChangeState(_jumpAtCenterState);
        }
        public void MovementState() {
                // Entering the movement state clears the flag that SpawnVFXSetter sets.
                hasSpawnVFX = false;
                _stateMachine.ChangeState(_movementState);
        }
        public void SpawnVFXSetter(bool val) {
                hasSpawnVFX = val;
        }
        public void SpiralAttackState(DraculaFamiliarBoss draculaFamiliarBoss) {
                _stateMachine.ChangeState(_spiralAttackState);
        }

        public void RefreshCollectiveMaxHp() {
                // Sums over living familiars only; e.g. three children with 100 InitialHP each
                // give 300.
                InitialHP = _activeEnemies.Sum(draculaFamiliarBoss => draculaFamiliarBoss.InitialHP);
        }
        public void RefreshCollectiveHp() {
                HP = _activeEnemies.Sum(draculaFamiliarBoss => draculaFamiliarBoss.HP);
        }

        #region Event Methods
        protected override bool CanPlayHurtAnimation() {
                return false;
        }

        public override void Die(bool directKill = true) {
                base.Die(directKill);
                // The death state is entered after the base death handling.
                _stateMachine.ChangeState(_deathState);
        }
        #endregion
        #endregion
}
