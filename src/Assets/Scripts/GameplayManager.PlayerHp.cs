/*
 * Applies damage to the player and decides what happens when health runs out. ReduceHp drops hits
 * that the game state, invincibility, damage-type immunity or running invincibility frames block.
 * It scales the rest by multipliers and armor and records it in the run's data. Then it either
 * holds HP at zero, spends a coffin through UseCoffin, or ends the run through Die.
 */
using System.Linq;
using UnityEngine;

namespace CalveDex.Managers
{
    public partial class GameplayManager
    {
        /// <summary>
        /// A hit that leaves HP at or below a quarter of max HP can trigger the near-death voice
        /// line; with 200 max HP, that means 50 or less.
        /// </summary>
        private const float NearDeathHpRatio = 0.25f;

        /// <summary>Every hit on the player goes through here; returns the damage taken.</summary>
        public float ReduceHp(float value, bool activateIFrames = true, bool ignoreArmor = false, DamageType damageType = DamageType.Contact)
        {
            if (GameState != GameplayState.Playing || !IsAlive)
            {
                return 0f;
            }

            if (IsInvincible || ImmunityToDamageType.Contains(damageType))
            {
                return 0f;
            }

            // Hits that want invincibility frames are dropped while frames are active, but callers
            // passing false skip this check.
            if (activateIFrames && hasIFramesFromTakingDamage)
            {
                return 0f;
            }

            value *= PlayerTakeDamageMultiplier * GlobalBalanceParameters.current.playerDamageTakenMulti;
            if (damageType == DamageType.Contact)
            {
                value *= PlayerTakeContactDamageMultiplier;
            }
            else if (damageType == DamageType.Projectile)
            {
                value *= PlayerTakeProjectileDamageMultiplier;
            }

            float armor = PlayerArmor;
            // Armor gives diminishing reduction: 120 armor halves damage and 40 armor cuts a
            // quarter (40 / 160).
            float damageReduction = ignoreArmor ? 0f : armor / (armor + 120f);
            // Any hit that gets this far deals at least 1; for example, 3 damage at 80% reduction
            // gives 0.6, which becomes 1.
            float damage = Mathf.Max(value * (1f - damageReduction), 1f);

            _hp -= damage;
            hasBeenDamagedThisRoom = true;
            var runtimeData = CurrentRunTransientData.Get();
            runtimeData.damageReceived.Value += damage;
            runtimeData.IncreaseDamageTaken(damage);

            if (_hp <= 0f)
            {
                // When the player cannot die, HP is held at zero and the rest of the hit is
                // handled as if it was survived.
                if (!CanDie)
                {
                    _hp = 0f;
                }
                else if (CoffinCount + AdditionalCoffin > 0)
                {
                    UseCoffin();
                }
                else
                {
                    Die();
                    // Returns early so a dead player gets no HP refresh, hurt effects, damage
                    // event or invincibility frames.
                    return damage;
                }
            }

            GameplayUIManager.Services.UpdateHP(_hp, PlayerMaxHealth);
            if (PlayerHurtManagerVFX != null)
            {
                PlayerHurtManagerVFX.PlayFeedbacks();
            }

            OnPlayerDamaged?.Invoke();

            // The null check stops a second invincibility coroutine from starting while one is
            // stored.
            if (activateIFrames && iframesRoutine == null)
            {
                iframesRoutine = StartCoroutine(DamageTakenIFrameRoutine());
            }

            if (_canPlayNearDeathVO && _hp <= PlayerMaxHealth * NearDeathHpRatio)
            {
                _canPlayNearDeathVO = false;
                VoiceOverManager.Services.PlayRandomVoiceFromCategory(VoiceOverManager.CATEGORY.NEARDEATH, out VoiceClip _);
            }

            return damage;
        }

        private void UseCoffin()
        {
            // Regular coffins are spent before additional ones; ReduceHp calls this only when
            // their sum is positive.
            if (CoffinCount > 0)
            {
                CoffinCount--;
            }
            else
            {
                AdditionalCoffin--;
            }

            CurrentRunTransientData.Get().hasUsedCoffin = true;

            // Every revive takes its HP ratio and effects from the first coffin entry; a 0.5 ratio
            // with 100 max HP revives at 50.
            CoffinData coffin = CoffinDataContainer.AllData.First();
            _hp = PlayerMaxHealth * coffin.hpPercentageToRecover;

            Vector3 playerPosition = CharacterController.Services.GetPlayerPosition();
            if (coffin.coffinAnimation != null)
            {
                Instantiate(coffin.coffinAnimation, playerPosition, Quaternion.identity);
            }

            if (coffin.CoffinKnockbackDealerPrefab != null)
            {
                Instantiate(coffin.CoffinKnockbackDealerPrefab, playerPosition, Quaternion.identity);
            }

            ApplyStatus(StatusType.CoffinBuff);
            StartCoroutine(Co_CoffinEffects());
            GameplayUIManager.Services.UpdateCoffins(CoffinCount + AdditionalCoffin);
            OnCoffinUsed?.Invoke();
        }

        private void Die()
        {
            _hp = 0f;
            IsAlive = false;
            GetPlayerPersistenceStats().IncrementDeathCounter();
            GameplayUIManager.Services.UpdateHP(_hp, PlayerMaxHealth);
            VoiceOverManager.Services.PlayRandomVoiceFromCategory(VoiceOverManager.CATEGORY.GAMEOVER, out VoiceClip _);
            SetGameStateAsGameOver(false);
        }
    }
}
