/*
 * Periodically turns the player into a bat for Duration seconds. Update advances the cooldown only
 * while the game is playing and no form is active, and each completion starts the Attack
 * coroutine. Attack applies stat modifiers, grants invincibility and spawns a BatFormProjectile on
 * the character's centre. It then either swaps the animator controller (on an evolved critical
 * roll) or hides the sprite. After Duration everything is undone. GainHpContract runs alongside it
 * and raises canHeal near the end, which the projectile reads to allow healing.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class BatFormWeapon : Weapon
    {
        [SerializeField]
        [Header("Asset Dependencies")]
        private BatFormProjectile _batFormProjectile;
        [SerializeField]
        private RuntimeAnimatorController _batFormController;
        [SerializeField]
        [Header("Local Dependencies")]
        private GameObject _visualsGameObject;
        [SerializeField]
        private GameObject _evolveVisualsGameObject;
        [Header("Events")]
        [SerializeField]
        private UnityEvent _onAttackStarted;
        [SerializeField]
        private UnityEvent _onAttackTransform;
        [SerializeField]
        private UnityEvent _onAttackEnded;
        [SerializeField]
        [Header("Settings")]
        private float _additionalMovementSpeedFromEvolution = 0.5f;

        private bool _isDoubleCast;
        private bool _doubleCastActive;
        bool _isAttacking;
        /// <summary>
        /// Read by BatFormProjectile.GainHP; true only from the last second of a form until Attack
        /// finishes.
        /// </summary>
        public bool canHeal;
        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
            _isAttacking = false;
        }
        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            // The cooldown is paused during a form, so the next wait starts counting after the
            // form ends.
            if (_isAttacking)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;

            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtracting the max keeps any overshoot toward the next form.
                CooldownCountdown -= CooldownCountdownMax;

                if (_isDoubleCast)
                {
                    CooldownCountdownMax = HitTimer;

                    _doubleCastActive = true;
                    _isDoubleCast = false;
                }
                else
                {
                    CooldownCountdownMax = RechargeTime;

                    _doubleCastActive = false;
                }

                StartCoroutine(Attack());
            }
        }
        private IEnumerator Attack()
        {
            // Toggled rather than set: one success queues a double cast, and a second success
            // before it fires cancels it. No toggle happens while a double cast is active.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }

            _isAttacking = true;

            RuntimeAnimatorController prevAnimController = CharacterAnimationController.Services.Animator.runtimeAnimatorController;
            float duration = Duration;
            // Rolled once per form, so one flag drives the speed bonus, Initialize and the restore
            // branch.
            bool isBatFormEvolutionCritical = RollBatFormEvolution();
            // Example: MovementSpeed 1 on an evolved critical roll gives 1.5.
            float movementSpeedBuffValue = MovementSpeed + (isBatFormEvolutionCritical ? _additionalMovementSpeedFromEvolution : 0f);
            float receiveContactDamageValue = TakeContactDamage;
            float receiveProjectileDamageValue = TakeProjectileDamage;
            // Buff amounts are held in locals, so the same amounts are subtracted after the wait
            // even if the stats change meanwhile.
            CharacterData statModifierData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon);

            statModifierData.MovementSpeed += movementSpeedBuffValue;
            statModifierData.TakeContactDamageMultiplier += receiveContactDamageValue;
            statModifierData.TakeProjectileDamageMultiplier += receiveProjectileDamageValue;

            // Parented to the character's centre transform so it follows the player.
            BatFormProjectile projectile = Instantiate(_batFormProjectile, transform.position, Quaternion.identity, CharacterController.Services.CenterTransform);
            projectile.Initialize(_visualsGameObject, isBatFormEvolutionCritical, this);
            // Paired with the decrement after the wait; a counter lets overlapping invincibility
            // sources nest.
            GameplayManager.Services.IncrementInvincibilityCounter();
            projectile.Owner = this;

            if (isBatFormEvolutionCritical)
            {
                // Captured just before the swap so the restore after the wait puts back this
                // controller.
                prevAnimController = CharacterAnimationController.Services.Animator.runtimeAnimatorController;
                CharacterAnimationController.Services.Animator.runtimeAnimatorController = _batFormController;
                CharacterAnimationController.Services.IsCriticalBatFormOn = true;
                _onAttackTransform?.Invoke();
            }
            else
            {
                CharacterController.Services.CharSpriteRenderer.enabled = false;
                CharacterAnimationController.Services.IsCriticalBatFormOn = false;
                _onAttackStarted?.Invoke();
            }

            // Started after _isAttacking is set, because its loop runs only while that flag is
            // true.
            StartCoroutine(GainHpContract());

            yield return new WaitForSeconds(duration);

            Destroy(projectile.gameObject);
            statModifierData.MovementSpeed -= movementSpeedBuffValue;
            statModifierData.TakeContactDamageMultiplier -= receiveContactDamageValue;
            statModifierData.TakeProjectileDamageMultiplier -= receiveProjectileDamageValue;

            if (isBatFormEvolutionCritical)
            {
                CharacterAnimationController.Services.Animator.runtimeAnimatorController = prevAnimController;
                CharacterAnimationController.Services.IsCriticalBatFormOn = false;
            }
            else
            {
                CharacterController.Services.CharSpriteRenderer.enabled = true;
                CharacterAnimationController.Services.IsCriticalBatFormOn = false;
            }

            _onAttackEnded?.Invoke();
            GameplayManager.Services.DecrementInvincibilityCounter();

            _isAttacking = false;
            // Cleared so healing stops with the form.
            canHeal = false;
        }
        private bool RollBatFormEvolution()
        {
            // Random.value lies in [0, 1]. With CritChance 0.3, about 30% of forms are critical
            // when evolved; when not evolved, none are.
            return IsEvolved && Random.value < CritChance;
        }

        /// <summary>
        /// Counts time each frame until Duration - 1 seconds, then sets canHeal and exits. With
        /// Duration 5, healing opens at 4 s. With Duration of 1 or less, maxDuration is 0 or below,
        /// so canHeal is raised on the first frame.
        /// </summary>
        public IEnumerator GainHpContract()
        {
            float duration = Duration;
            float maxDuration = duration - 1;
            float timer = 0;

            while (_isAttacking)
            {
                timer += Time.deltaTime;

                if (timer < maxDuration)
                {
                    canHeal = false;
                    yield return null;
                }
                else
                {
                    canHeal = true;
                    break;
                }
            }
        }
    }
}
