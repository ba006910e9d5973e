/*
 * Turns the special-attack input action into a special attack release. Enabling the component
 * applies the saved binding, enables the action, and subscribes to it and to rebinding changes;
 * disabling undoes these steps. A press only goes through while gameplay is Playing and the
 * current special attack reports it can activate. It then releases the attack, bumps the run's
 * per-character usage counter, raises OnSpecialAttack, and starts a coroutine that empties the
 * gauge and animates its refill in a highlight color. PlayCheerSFX separately plays a cheer clip
 * chosen by the current character.
 */
using System.Collections;
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CalveDex.Manager
{
    public class SpecialAttackManager : MonoBehaviour
    {
        private static SpecialAttackManager _;
        public static SpecialAttackManager Services
        {
            get
            {
                // A destroyed or missing instance compares as null under Unity's equality, so the
                // registry is queried again until it returns one.
                if (_ == null)
                {
                    _ = CalveDex.Services.Game.Services.Get<SpecialAttackManager>();
                }

                return _;
            }
        }
        public SpecialAttack currentSpecialAttack;
        
        /// <summary>
        /// Raised after the attack is released and counted, before the gauge coroutine starts.
        /// </summary>
        public event System.Action OnSpecialAttack;

        /// <summary>
        /// Read again from InputManager.Instance on every access, so OnEnable and OnDisable act on
        /// whatever action that instance holds at the time.
        /// </summary>
        private InputAction Input { get => InputManager.Instance.PInput.Character.SpecialAttack; }

        protected void OnEnable()
        {
            // The saved binding is applied before the action is enabled. It is applied again
            // whenever InputRebindManager reports a change while this component is enabled.
            LoadBind();
            Input.Enable();
            Input.performed += TryPerformingSpecialAttack;
            InputRebindManager.OnAnyChanges += LoadBind;
        }
        
        protected void OnDisable()
        {
            // Unsubscribing here pairs with OnEnable, so repeated enable/disable cycles don't
            // stack handlers and fire one press several times.
            Input.Disable();
            Input.performed -= TryPerformingSpecialAttack;
            InputRebindManager.OnAnyChanges -= LoadBind;
        }

        private void TryPerformingSpecialAttack(InputAction.CallbackContext obj)
        {
            // Presses are ignored when no GameplayManager is registered or its state is anything
            // other than Playing.
            if (GameplayManager.Services == null ||
                GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) return;

            // An unassigned special attack, or one whose CanActivate.Value is false, also drops
            // the press.
            if (currentSpecialAttack == null || currentSpecialAttack.CanActivate.Value == false) return;

            PerformSpecialAttack();
        }

        private void PerformSpecialAttack()
        {
            if (currentSpecialAttack == null)
            {
                // Falls back to the first SpecialAttack found in the loaded scenes when none is
                // assigned.
                currentSpecialAttack = FindObjectOfType<SpecialAttack>();
            }
            
            currentSpecialAttack.ReleaseSpecialAttack();
            // Counts this use against the current character in the run's transient data.
            CurrentRunTransientData.Get().AddCharacterSpecialAttackCounter(GameplayManager.CurrentCharacter);
            OnSpecialAttack?.Invoke();
            StartCoroutine(ReduceSpecialAttackGradually());
        }

        IEnumerator ReduceSpecialAttackGradually()
        {
            // The gauge animation's third argument is held at 1 or more. For example, an
            // EffectValueCondition of 0.4 is passed as 1, while 3 stays 3.
            float baseCondition = Mathf.Max(currentSpecialAttack._data.EffectValueCondition, 1f);
            
            // The gauge is emptied and the fill color switched before the tween starts, so the
            // refill from 0 up to SpecialAttackCeil is drawn in the max-level color. The tween
            // runs in late update, and the default color only returns after WaitForCompletion.
            GameplayManager.Services.EmptySpecialAttack();
            GameplayUIManager.Services.ChangeColorSpecialAttackFill(GameplayManager.Services.maxCharacterLevelColor);
            yield return GameplayUIManager.Services.UpdateSpecialAttackFill(0, GameplayManager.Services.SpecialAttackCeil, baseCondition).SetUpdate(UpdateType.Late).WaitForCompletion();
            GameplayUIManager.Services.ChangeColorSpecialAttackFill(GameplayManager.Services.defaultSpecialGaugeColor);


        }

        public void PlayCheerSFX()
        {
            // The audio manager is tested with Unity's bool conversion, so nothing plays when it
            // is absent or destroyed. A character with no branch below also plays nothing, and
            // both Renfield variants share one clip.
            if (AudioManager.Services)
            {
                if (GameplayManager.CurrentCharacter == PlayableCharacter.RENFIELD)
                {
                    AudioManager.Services.PlaySfx("RenfieldCheers", AudioManager.Services.OtherSoundEffectsList);
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.REBECCAQ)
                {
                    AudioManager.Services.PlaySfx("RebeccaCheers", AudioManager.Services.OtherSoundEffectsList);
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.MAKEOVERRENFIELD)
                {
                    AudioManager.Services.PlaySfx("RenfieldCheers", AudioManager.Services.OtherSoundEffectsList);
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.TEDDYLOBO)
                {
                    AudioManager.Services.PlaySfx("TeddyLoboCheers", AudioManager.Services.OtherSoundEffectsList);
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.DRACULA)
                {
                    AudioManager.Services.PlaySfx("DraculaCheers", AudioManager.Services.OtherSoundEffectsList);
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.SUNKISSEDDRACULA)
                {
                    AudioManager.Services.PlaySfx("SunkissedDraculaCheers", AudioManager.Services.OtherSoundEffectsList);
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.MARK)
                {
                    AudioManager.Services.PlaySfx("MarkCheers", AudioManager.Services.OtherSoundEffectsList);
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.CHEERLEADER)
                {
                    AudioManager.Services.PlaySfx("CheerleaderCheer", AudioManager.Services.OtherSoundEffectsList);
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.SISTERCHARLOTTE)
                {
                    AudioManager.Services.PlaySfx("SisterCharlotteCheers", AudioManager.Services.OtherSoundEffectsList);
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.RICHARDTHEWEREWOLF)
                {
                    AudioManager.Services.PlaySfx("RichardTheWereloboCheers", AudioManager.Services.OtherSoundEffectsList);
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.REMYBROUSSARD)
                {
                    AudioManager.Services.PlaySfx("RemyCheer", AudioManager.Services.OtherSoundEffectsList);    
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.MINAHARKER)
                {
                    AudioManager.Services.PlaySfx("MinaCheer", AudioManager.Services.OtherSoundEffectsList);    
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.THEMAESTRO)
                {
                    AudioManager.Services.PlaySfx("MaestroCheer", AudioManager.Services.OtherSoundEffectsList);    
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.BATHEAD)
                {
                    AudioManager.Services.PlaySfx("BatHeadCheer", AudioManager.Services.OtherSoundEffectsList);    
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.GOREGOLEM)
                {
                    AudioManager.Services.PlaySfx("GoreGolemCheer", AudioManager.Services.OtherSoundEffectsList);    
                }
                else if (GameplayManager.CurrentCharacter == PlayableCharacter.REDDEATH)
                {
                    AudioManager.Services.PlaySfx("RedDeathCheer", AudioManager.Services.OtherSoundEffectsList);    
                }
            }
        }
        
        private void LoadBind()
        {
            // Applies whatever binding InputRebindManager has stored for the special-attack
            // action.
            InputRebindManager.LoadBind(Input);
        }
    }
}
