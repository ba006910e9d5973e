/*
 * Controls one familiar in a group run by DraculaFamiliarsBossOrchestrator. It chases the player,
 * dashes at them in a timed whirlwind, jumps back, may dodge, and gains buffs at half and at a
 * quarter of its HP. The CanAttack override gates attacks; Attack then runs either the whirlwind
 * coroutine or, once the spiral conditions hold, asks the orchestrator to jump to the centre. An
 * attack or dodge turns off _canAttack, _canFlipSprite and IsPathfinding, and EnableCanAttack or
 * DisableDodge restores them. Initialize must supply the orchestrator before a spiral check or
 * death, since both use it.
 */
using System;
using System.Collections;
using CalveDex.Managers;
using Pathfinding;
using UnityEngine;
using UnityEngine.Events;

public class DraculaFamiliarBoss : Enemy {
        /// <summary>
        /// Distance to the player below which CanAttack allows a whirlwind, and how long the dash
        /// runs before the stop trigger.
        /// </summary>
        [field: Header("Dracula Familiar Settings")]
        [field: SerializeField] private float _whirlwindAttackDistanceFromPlayerToStart = 2f;
        [field: SerializeField] private float _whirlwindAttackDuration = 3f;
        [field: SerializeField, Min(0)] public float SpiralFireShootRate { get; private set; } = 0.1f;
        [field: SerializeField, Min(0)] public float SpiralFireRotationSpeed { get; private set; } = 1f;
        [field: SerializeField, Min(0)] public float SpiralFireRadius { get; private set; } = 0.5f;
        [field: SerializeField, Min(0)] public float SpiralFireDuration { get; private set; } = 6f;

        [field: SerializeField, Min(0)] public float JumpTravelTime { get; private set; } = 1f;
        [field: SerializeField] public GunWeapon GunWeapon { get; private set; }

        /// <summary>
        /// The dash speed toward the player, and the rate per second at which the dash is braked to
        /// zero afterwards.
        /// </summary>
        [SerializeField] private float _whirlwindAttackMoveSpeed = 2f;
        [SerializeField] private float _whirlwindAttackMoveStoppingAcceleration = 4f;
        
        [field: SerializeField, Min(0)] public AnimationCurve CenterTravelCurve{ get; private set; }

        private bool _canFlipSprite = true;

        private bool _canAttack = true;


        [SerializeField]
        private Collider2D projectileCollider;

        /// <summary>
        /// Retreat sets this speed away from the player and gives JumpingDeceleration to the base
        /// class as its stopping deceleration.
        /// </summary>
        [SerializeField] private float JumpBackForce = 3;
        [SerializeField] private float JumpingDeceleration = 1.5f;
        [SerializeField] private float dodgeDeceleration = 3;
        [SerializeField] private float dodgePercentage = 3;
        [SerializeField] private float dodgeForce = 3;

        [Header("Dracula Familiar Events")]
        public UnityEvent OnBuffActivatedFromHalfHp;
        public UnityEvent OnBuffActivatedFromQuarterHp;

        [Header("SFX Clips")]
        [SerializeField]
        private AudioSource _audioSource;

        [SerializeField]
        private AudioClip _whirlwindSFX;
        [SerializeField]
        private AudioClip _enemyHurtSFX;

        /// <summary>
        /// Counts finished whirlwinds: 0, 1, 2, 3, then back to 0. The orchestrator also resets it
        /// whenever a sibling is removed.
        /// </summary>
        public int attackCounter = 0;
        private DraculaFamiliarsBossOrchestrator _orchestrator;
        /// <summary>
        /// The spiral needs two or more whirlwinds since the last reset, fewer than three living
        /// familiars, and HP at or below 40 percent; e.g. InitialHP 100 means HP 40 or less.
        /// </summary>
        private bool canSpiralAttack => attackCounter >= 2 && _orchestrator.ActiveEnemies().Count < 3 && HP <= 40 * InitialHP / 100;
        /// <summary>
        /// Counts up: CanAttack adds frame time and allows an attack once the value reaches
        /// Data.CalcCooldown().
        /// </summary>
        private float _attacksIntervalCountdown;

        private bool _isBuffActiveFromHalfHp;
        private bool _isBuffActiveFromQuarterHp;
        private bool _hurtReaction;

        bool isRunning;
        bool isChasing;

        public void Initialize(DraculaFamiliarsBossOrchestrator orchestrator) {
                _orchestrator = orchestrator;
        }

        #region Methods

        #region Base Methods

        protected override void OnEnable() {
                // A random 0 to 2 second head start means familiars enabled together don't attack
                // in step.
                _attacksIntervalCountdown = UnityEngine.Random.Range(0f, 2f);
                TookDamageNoDeath += OnTookDamageNoDeath;
                // Two handlers share one event; one checks the half-HP buff and the other the
                // quarter-HP buff.
                TookDamageNoDeath += TookDamage;
                OnBeforeReceivingDamaged += DodgeAction;
                isChasing = true;
                base.OnEnable();
        }
        private void OnDisable() {
                TookDamageNoDeath -= OnTookDamageNoDeath;
                OnBeforeReceivingDamaged -= DodgeAction;
                TookDamageNoDeath -= TookDamage;
        }

        protected override void Update() {
                // Outside Playing, the audio pauses and nothing else updates.
                if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) {
                        _audioSource.Pause();

                        return;
                }

                else {
                        _audioSource.UnPause();
                }

                // A dead familiar first forces the Death animation and skips the rest of the
                // frame; once Death is playing, base Update and facing still run.
                if (_isDead) {
                        if (!Animator.GetCurrentAnimatorStateInfo(0).IsName("Death")) {
                                Animator.Play("Death");

                                return;
                        }
                }

                base.Update();

                isRunning = !IsIdle;

                Animator.SetBool("isRunning", isRunning);

                // flipX is true when the player is to the right; an equal x keeps the current
                // facing.
                if (_canFlipSprite) {
                        if (PlayerRef.GetPlayerPosition().x > transform.position.x) {
                                SpriteRenderer.flipX = true;
                        }

                        else if (PlayerRef.GetPlayerPosition().x < transform.position.x) {
                                SpriteRenderer.flipX = false;
                        }
                }
        }
        #endregion

        public void DodgeAction() {
                // Rolls only while chasing. With dodgePercentage 3, a value from 1 to 100 falls
                // below 3 about 2 times in 99, roughly 2 percent.
                if (UnityEngine.Random.Range(1f, 100f) < dodgePercentage && isChasing) {
                        EnableDodge();
                }
        }
        public void EnableDodge() {
                hasDodge = true;
                isChasing = false;
                Animator.SetTrigger("Dodge");
        }
        public void ToggleHurtReaction(bool value) {
                _hurtReaction = value;
        }
        protected override bool CanPlayHurtAnimation() {
                return _hurtReaction;
        }
        public void ResetFlipSprite() {
                SpriteRenderer.flipX = false;
        }
        /// <summary>
        /// Restores the body, pathfinding, facing and attacking after a dodge, and resets the
        /// counter so the next attack waits a full cooldown.
        /// </summary>
        public void DisableDodge() {
                Rigidbody2D.isKinematic = true;
                IsPathfinding = true;
                _attacksIntervalCountdown = 0;
                _canFlipSprite = true;
                _canAttack = true;
                hasDodge = false;
        }
        protected override bool CanAttack() {
                if (!_canAttack) {
                        return false;
                }

                // The counter grows on every call while attacks are enabled, even when a later
                // check rejects, so time spent out of range still counts toward the cooldown.
                _attacksIntervalCountdown += Time.deltaTime;

                if (_isDead) {
                        return false;
                }

                if (GameplayManager.Services.IsInvisible) {
                        return false;
                }

                if (Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition()) >= _whirlwindAttackDistanceFromPlayerToStart) {
                        return false;
                }

                float cooldown = Data.CalcCooldown();

                if (_attacksIntervalCountdown < cooldown) {
                        return false;
                }

                return true;
        }

        

        public override void Attack() {
                // When the spiral conditions hold, no whirlwind runs, and the spiral starts only
                // if _canAttack is still true.
                if (!canSpiralAttack) {
                        StartCoroutine(Co_Attack());
                }

                else {
                        if (_canAttack) {
                                ActivateSpiralAttack();
                        }
                }
        }
        public void ActivateSpiralAttack() {
                _orchestrator.JumpCenter(this);
                _canAttack = false;
                IsPathfinding = false;
                _canFlipSprite = false;
        }
        #region Audio Handling
        public void PlayWhirlwindAudio() {
                _audioSource.clip = _whirlwindSFX;
                _audioSource.Play();
        }
        public void DisableWhirlwindAudio() {
                _audioSource.Stop();
                _audioSource.clip = _enemyHurtSFX;
        }
        #endregion

        #region Coroutines

        private IEnumerator Co_Attack() {
                isChasing = false;
                // The direction is fixed at the start, so the dash doesn't follow the player.
                var playerDirection = ((Vector2)PlayerRef.GetPlayerPosition() - (Vector2)transform.position).normalized;
                // A dynamic body lets the velocity below move the familiar; DisableDodge makes it
                // kinematic again.
                Rigidbody2D.isKinematic = false;
                IsPathfinding = false;


                _canFlipSprite = false;
                _canAttack = false;

                if (_isBuffActiveFromQuarterHp) {
                        projectileCollider.enabled = true;
                }

                Rigidbody2D.velocity = playerDirection * _whirlwindAttackMoveSpeed;

                Animator.SetTrigger("attack");

                base.Attack();

                yield return new WaitForSeconds(_whirlwindAttackDuration);
                Animator.SetTrigger("attack_stop");

                // After each whirlwind the counter goes 0 to 1, 1 to 2, 2 to 3 and 3 to 0, so the
                // spiral's check of 2 or more holds after the second and third.
                if (attackCounter > 2) {
                        attackCounter = 0;
                }

                else {
                        attackCounter++;
                }

                // Brakes by a fixed amount each frame until EnableCanAttack or DisableDodge
                // re-enables attacking; e.g. a speed of 2 with a deceleration of 4 reaches zero
                // after 0.5 seconds.
                while (!_canAttack) {
                        float actualStopDecceleration = _whirlwindAttackMoveStoppingAcceleration * Time.deltaTime;
                        Rigidbody2D.velocity = Vector2.MoveTowards(Rigidbody2D.velocity, Vector2.zero, actualStopDecceleration);
                        yield return null;
                }
        }

        #region Animation Methods
        private void OnAttackOutroAnimationFinished() {
                DisableWhirlwindAudio();

                Retreat();
        }
        private void Retreat() {
                DisableRunning();

                Vector3 playerPosition = PlayerRef.GetPlayerPosition();
                _stoppingDeceleration = JumpingDeceleration;
                // Pushes straight away from the player. flipX follows the same rule as Update,
                // true when the player is to the right, so the familiar faces the player while it
                // backs off.
                Vector2 backJumpVector = transform.position - playerPosition;
                Rigidbody2D.velocity = (backJumpVector.normalized) * JumpBackForce;

                SpriteRenderer.flipX = backJumpVector.x < 0;
                isChasing = true;
                // The quarter-HP projectile collider is on only during a whirlwind: Co_Attack
                // turns it on and this turns it off.
                if (_isBuffActiveFromQuarterHp) {
                        projectileCollider.enabled = false;
                }
        }
        public void EnableCanAttack() {
                ResumeRunning();
                IsPathfinding = true;
                _attacksIntervalCountdown = 0;
                _canFlipSprite = true;
                _canAttack = true;
        }
        #endregion
        #endregion

        #region Event Methods
        private void OnTookDamageNoDeath(float realDamage) {
                if (_isBuffActiveFromHalfHp) {
                        return;
                }

                // A one-time buff at half HP or less multiplies speed by 1.33 and damage by 1.1;
                // e.g. MovementSpeed 3 becomes 3.99, and AIPath.maxSpeed is updated so pathfinding
                // moves at the new speed.
                bool hasHalfHealthLost = HP <= (InitialHP / 2);

                if (!_isBuffActiveFromHalfHp && hasHalfHealthLost) {
                        _isBuffActiveFromHalfHp = true;

                        float speedIncreaseMultiplier = 1.33f;
                        MovementSpeed *= speedIncreaseMultiplier;
                        finalSpeed = MovementSpeed;
                        AIPath.maxSpeed = finalSpeed;

                        float damageMultiplier = 1.1f;
                        Damage *= damageMultiplier;
                        ContactDamage *= damageMultiplier;

                        OnBuffActivatedFromHalfHp?.Invoke();
                }
        }


        private void TookDamage(float realDamage)
        {
                if (_isBuffActiveFromQuarterHp)
                {
                        return;
                }
                // A one-time buff at 25 percent HP or less, e.g. 50 of 200, turns on the
                // projectile collider, which later whirlwinds then toggle.
                bool hasThreeQuartersOfHealthLost = HP <= ((25 * InitialHP) / 100);

                if (!_isBuffActiveFromQuarterHp && hasThreeQuartersOfHealthLost)
                {
                        _isBuffActiveFromQuarterHp = true;
                        projectileCollider.enabled = true;
                        OnBuffActivatedFromQuarterHp?.Invoke();
                }
        }
        #endregion

        #region Animationn Event Methods
        public void OnAnimationFinished() {
                // The dissolve starts only when the finished animation is Death.
                if (Animator.GetCurrentAnimatorStateInfo(0).IsName("Death")) {
                        SpritesDissolve.enabled = true;
                        SpritesDissolve.RemoveFill();
                }
        }
        #endregion

        public override void Die(bool directKill = true) {
                base.Die(directKill);
                // The orchestrator is told after the base death handling, and it dies too if this
                // was the last familiar.
                _orchestrator.RemoveChildEnemy(this, directKill);
        }

        #endregion
}
