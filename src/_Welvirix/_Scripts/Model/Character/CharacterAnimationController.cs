/*
 * Drives the player character's animator and sprite: it writes movement or aim direction into
 * animator parameters, picks the sprite's horizontal flip from facing and per-costume flags, plays
 * hurt, victory and death triggers, and fades a red hurt tint and transparency through coroutines.
 * Start reads the flip settings and east-animation flags from the current costume, so the update
 * methods rely on it having run. The instance is reached through a lazily cached service lookup.
 * Transparency is counted, so overlapping requests restore full opacity only once every on has
 * been matched by an off.
 */
using System.Collections;
using CalveDex.Managers;
using CalveDex.Services.Game;
using UnityEngine;
using UnityEngine.Rendering;

public class CharacterAnimationController : MonoBehaviour
{
    /// <summary>
    /// Parameter IDs are hashed once so each SetFloat skips a string lookup.
    /// </summary>
    private static readonly int InputX = Animator.StringToHash("inputX");
    private static readonly int InputY = Animator.StringToHash("inputY");
    private static readonly int InputMagnitude = Animator.StringToHash("inputMagnitude");
    private static readonly int LastDirectionX = Animator.StringToHash("lastDirectionX");
    private static readonly int LastDirectionY = Animator.StringToHash("lastDirectionY");
    private static readonly int MoveSpeedMulti = Animator.StringToHash("moveSpeedMulti");

    private static CharacterAnimationController _;

    public static CharacterAnimationController Services
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed instance as null, so the
            // lookup runs again after the cached one is destroyed.
            if (_ == null)
            {
                _ = CalveDex.Services.Game.Services.Get<CharacterAnimationController>();
            }

            return _;
        }
    }

    [field: Header("Local Dependencies")]
    [field: SerializeField]
    public Animator Animator { get; private set; }
    [field: SerializeField]
    public SpriteRenderer SpriteRenderer { get; private set; }

    /// <summary>
    /// While true, UpdateCharacterMovementAnimation returns at once and leaves parameters and flip
    /// untouched.
    /// </summary>
    public bool PreventUpdatingMovementAnimation { get; set; }
    /// <summary>
    /// Changes the flip choice in the no-east-animation branches and in the exclusive aiming
    /// branch; Start resets it to false.
    /// </summary>
    public bool IsCriticalBatFormOn { get; set; }

    private bool _isGoingUp;
    private bool _isGoingDown;
    private bool _isRunning;

    private AudioSource _renfieldGrunt;
    private float _transparency;
    /// <summary>
    /// Count of TurnTransparencyOn calls not yet matched by TurnTransparencyOff; fades start only
    /// when it crosses zero, and if offs outnumber ons it goes negative and each extra off restarts
    /// the fade to opaque.
    /// </summary>
    private float _transparencyCounter;
    /// <summary>
    /// Handles of running fades, null when idle; SetHurtTint relies on this to avoid a second tint.
    /// </summary>
    private Coroutine _transparencyRoutine;
    private Coroutine _hurtTintRoutine;

    private bool _flipIdleSpriteXEnabled = false;
    private bool _flipRunSpriteXEnabled = false;
    private bool _facingWest = false;
    /// <summary>
    /// Last stored direction, starting as down; reused when the movement update gets no input.
    /// </summary>
    private Vector2 _inputDirection = Vector2.down;

    /// <summary>
    /// Per-costume flags read in Start; when set, the flip branches mirror the sprite when facing
    /// east instead of west.
    /// </summary>
    private bool hasNoRunEastAnimation;
    private bool hasNoIdleEastAnimation;
    /// <summary>
    /// Selects a separate flip table in the aim-direction idle overload.
    /// </summary>
    [SerializeField]
    private bool exclusiveAimingFlip;

    /// <summary>
    /// Fixed flipX values applied just before the victory and death triggers.
    /// </summary>
    [SerializeField]
    private bool victoryAnimFlip;
    [SerializeField]
    private bool deathAnimFlip;

    private void Start()
    {
        // The costume is applied before its flip flags and animation flags are read.
        GameplayManager.Services.SetCharacterCostume();
        _flipIdleSpriteXEnabled = GameplayManager.Services._baseStatsData.FlipIdleSpriteXEnabled;
        _flipRunSpriteXEnabled = GameplayManager.Services._baseStatsData.FlipRunSpriteXEnabled;
        IsCriticalBatFormOn = false;

        // costumeIndex must be a valid index into CharacterCostume or Start throws here.
        hasNoRunEastAnimation = GameplayManager.Services._baseStatsData.CharacterCostume[GameplayManager.Services._baseStatsData.costumeIndex].HasNoRunEastAnimation;
        hasNoIdleEastAnimation = GameplayManager.Services._baseStatsData.CharacterCostume[GameplayManager.Services._baseStatsData.costumeIndex].HasNoIdleEastAnimation;

        _inputDirection = Vector2.down;
    }

    /// <summary>
    /// Passing a direction stores it; passing nothing reapplies the last one. Last-direction
    /// parameters get the same value as the input ones, even a zero vector.
    /// </summary>
    public void UpdateCharacterMovementAnimation(Vector2? input = null)
    {
        if (PreventUpdatingMovementAnimation) return;

        if (input.HasValue)
        {
            _inputDirection = input.Value;
        }

        Animator.SetFloat(InputX, _inputDirection.x);
        Animator.SetFloat(InputY, _inputDirection.y);
        Animator.SetFloat(InputMagnitude, _inputDirection.magnitude);
        // The animator gets the product of the global and player move speed multipliers, e.g. 1.2
        // and 1.5 give 1.8.
        Animator.SetFloat(MoveSpeedMulti, GlobalBalanceParameters.current.globalSpeedMulti * GlobalBalanceParameters.current.playerMoveSpeedMulti);

        Animator.SetFloat(LastDirectionX, _inputDirection.x);
        Animator.SetFloat(LastDirectionY, _inputDirection.y);

        // Below 0.01 magnitude facing and flip keep their previous values, so stopping does not
        // snap the sprite around.
        if (_inputDirection.magnitude >= 0.01f)
        {
            // An x between -0.01 and 0 counts as east; straight down (0, -1) gives _facingWest
            // false.
            _facingWest = _inputDirection.x < -0.01f;

            if (!hasNoRunEastAnimation)
            {
                if(_flipRunSpriteXEnabled)
                {
                    SpriteRenderer.flipX = _facingWest;
                }
                else
                {
                    SpriteRenderer.flipX = false;
                }

            }
            else // has no east animation
            {
                // Without east frames the rule is inverted, so facing east mirrors the sprite;
                // IsCriticalBatFormOn swaps back to the rule used with east frames.
                if (_flipRunSpriteXEnabled)
                {
                    if (!IsCriticalBatFormOn)
                    {
                        SpriteRenderer.flipX = !_facingWest;
                    }
                    else
                    {
                        SpriteRenderer.flipX = _facingWest;
                    }
                }
                else
                {
                    if (!IsCriticalBatFormOn)
                    {
                        SpriteRenderer.flipX = true;
                    }
                    else
                    {
                        SpriteRenderer.flipX = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Zero magnitude switches the animator to idle while direction parameters and facing stay as
    /// they were; the flip then follows the idle flags with the same rules as running.
    /// </summary>
    public void UpdateCharacterAnimationToIdle()
    {
        Animator.SetFloat(InputMagnitude, 0.0f);

        if (!hasNoIdleEastAnimation)
        {
            if (_flipIdleSpriteXEnabled)
            {
                SpriteRenderer.flipX = _facingWest;
            }
            else
            {
                SpriteRenderer.flipX = false;
            }
        }
        else
        {
            if (_flipIdleSpriteXEnabled)
            {
                if(!IsCriticalBatFormOn)
                {
                   SpriteRenderer.flipX = !_facingWest;
                }
                else
                {
                   SpriteRenderer.flipX = _facingWest;
                }
            }
            else
            {
                if (!IsCriticalBatFormOn)
                {
                    SpriteRenderer.flipX = true;
                }
                else
                {
                    SpriteRenderer.flipX = false;
                }
            }
        }
    }

    /// <summary>
    /// Writes the aim into input and last-direction parameters with zero magnitude so the idle pose
    /// faces the aim; facing changes only when the aim is at least 0.01 long.
    /// </summary>
    public void UpdateCharacterAnimationToIdle(Vector2 aimDirection)
    {
        Animator.SetFloat(InputX, aimDirection.x);
        Animator.SetFloat(InputY, aimDirection.y);
        Animator.SetFloat(InputMagnitude, 0.0f);

        Animator.SetFloat(LastDirectionX, aimDirection.x);
        Animator.SetFloat(LastDirectionY, aimDirection.y);

        if (aimDirection.magnitude >= 0.01f)
        {
            _facingWest = aimDirection.x < -0.01f;

            if (!exclusiveAimingFlip)
            {

                // This branch tests the run east-animation flag together with the idle flip
                // setting.
                if (!hasNoRunEastAnimation)
                {

                    if (_flipIdleSpriteXEnabled)
                        SpriteRenderer.flipX = _facingWest;
                    else
                        SpriteRenderer.flipX = false;
                }
                else // has no east animation 
                {
                    if (_flipIdleSpriteXEnabled)
                        SpriteRenderer.flipX = !_facingWest;
                    else
                        SpriteRenderer.flipX = true;

                }
            }
            else
            {
                // With IsCriticalBatFormOn the idle flip setting is ignored: with east frames
                // flipX follows facing west, without them it stays off.
                if (IsCriticalBatFormOn)
                {
                    if (!hasNoRunEastAnimation)
                    {
                        SpriteRenderer.flipX = _facingWest;
                    }
                    else
                    {
                        SpriteRenderer.flipX = false;
                    }
                    
                }
                else
                {
                    // Otherwise the outcomes are swapped: with east frames, idle flipping mirrors
                    // when facing east and no idle flipping always mirrors; without east frames,
                    // flipX follows facing west or stays off.
                    if (!hasNoRunEastAnimation)
                    {

                        if (_flipIdleSpriteXEnabled)
                            SpriteRenderer.flipX = !_facingWest;
                        else
                            SpriteRenderer.flipX = true;
                    }
                    else // has no east animation 
                    {
                        if (_flipIdleSpriteXEnabled)
                            SpriteRenderer.flipX = _facingWest;
                        else
                            SpriteRenderer.flipX = false;

                    }
                }
            }
        }
    }

    public void TakeDamage()
    {
        // Outside the Playing state no effect, trigger, grunt or tint is played.
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) return;

        VisualEffectsManager.Services.SpawnVisualEffect("EnemyHit", transform.position, Quaternion.identity, Vector3.one);
        Animator.SetTrigger("takeDamage");

        if (AudioManager.Services)
        {
            // Each playable character maps to a grunt clip name; both Renfield variants share one,
            // and a character not listed plays no grunt.
            if (GameplayManager.CurrentCharacter == PlayableCharacter.RENFIELD)
            {
                AudioManager.Services.PlaySfx("RenfieldGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.REBECCAQ)
            {
                AudioManager.Services.PlaySfx("RebeccaGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.MAKEOVERRENFIELD)
            {
                AudioManager.Services.PlaySfx("RenfieldGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.TEDDYLOBO)
            {
                AudioManager.Services.PlaySfx("TeddyLoboGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.DRACULA)
            {
                AudioManager.Services.PlaySfx("DraculaGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.SUNKISSEDDRACULA)
            {
                AudioManager.Services.PlaySfx("SunkissedDraculaGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.MARK)
            {
                AudioManager.Services.PlaySfx("MarkGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.CHEERLEADER)
            {
                AudioManager.Services.PlaySfx("CheerleaderGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.SISTERCHARLOTTE)
            {
                AudioManager.Services.PlaySfx("SisterCharlotteGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.RICHARDTHEWEREWOLF)
            {
                AudioManager.Services.PlaySfx("RichardTheWereloboGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.REMYBROUSSARD)
            {
                AudioManager.Services.PlaySfx("RemyGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.MINAHARKER)
            {
                AudioManager.Services.PlaySfx("MinaGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.THEMAESTRO)
            {
                AudioManager.Services.PlaySfx("MaestroGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.BATHEAD)
            {
                AudioManager.Services.PlaySfx("BatHeadGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.GOREGOLEM)
            {
                AudioManager.Services.PlaySfx("GoreGolemGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
            else if (GameplayManager.CurrentCharacter == PlayableCharacter.REDDEATH)
            {
                AudioManager.Services.PlaySfx("RedDeathGrunt", AudioManager.Services.OtherSoundEffectsList);
            }
        }

        SetHurtTint();
    }

    public void PlayVictoryAnimation()
    {

        SpriteRenderer.flipX = victoryAnimFlip;
        Animator.SetTrigger("victory");
    }

    public void PlayDeathAnimation()
    {
        SpriteRenderer.flipX = deathAnimFlip;
        Animator.SetTrigger("dead");
    }

    public void SetHurtTint()
    {
        // A tint starts only when none is running; a hit during an active tint does not restart
        // it.
        _hurtTintRoutine ??= StartCoroutine(Co_SetHurtTint());
    }

    private IEnumerator Co_SetHurtTint()
    {
        // At 2 per second the tint lasts about half a second: green and blue drop to 0, leaving
        // only red, then rise back together.
        float incrementValue = 2f;
        float percentage;

        var color = SpriteRenderer.color;
        color.g = 0;
        color.b = 0;

        SpriteRenderer.color = color;

        percentage = 0;

        while (percentage < 1)
        {
            percentage += Time.deltaTime * incrementValue;

            var color2 = SpriteRenderer.color;
            color2.g = percentage;
            color2.b = percentage;

            SpriteRenderer.color = color2;

            yield return null;
        }

        // The loop's last frame can write a value slightly over 1, so the channels are pinned to
        // exactly 1.
        var colorAtRisk = SpriteRenderer.color;
        colorAtRisk.g = 1;
        colorAtRisk.b = 1;

        SpriteRenderer.color = colorAtRisk;

        _hurtTintRoutine = null;
    }

    /// <summary>
    /// Only the first of overlapping calls starts a fade; two ons then one off leaves the count at
    /// 1 and the sprite still transparent.
    /// </summary>
    public void TurnTransparencyOn(float transparency = 0.25f)
    {
        if (_transparencyCounter <= 0)
        {
            // A fade running in the other direction is stopped first so two routines never fight
            // over alpha.
            if (_transparencyRoutine != null) StopCoroutine(_transparencyRoutine);

            _transparencyRoutine = StartCoroutine(Co_SetTransparency(true, transparency));
        }

        ++_transparencyCounter;
    }

    public void TurnTransparencyOff(float transparency = 0.25f)
    {
        --_transparencyCounter;

        if (_transparencyCounter <= 0)
        {
            if (_transparencyRoutine != null) StopCoroutine(_transparencyRoutine);

            _transparencyRoutine = StartCoroutine(Co_SetTransparency(false, transparency));
        }
    }

    private IEnumerator Co_SetTransparency(bool turnTransparent, float transparency)
    {
        float incrementValue = 2f;

        float startValue = turnTransparent ? 1 : transparency;
        float endValue = turnTransparent ? transparency : 1;
        float percentage;

        // find value of percentage based upon currentValue
        float currentValue = SpriteRenderer.color.a - transparency;
        float endValue2 = 1 - transparency;

        // Progress starts from the current alpha so an interrupted fade continues smoothly: with
        // transparency 0.25 and alpha 0.625, currentValue is 0.375 over 0.75, giving 0.5 both
        // ways, and Lerp at 0.5 returns 0.625; fading out from alpha 1 starts at 0, fading in from
        // alpha 1 starts at 1 and skips the loop.
        percentage = turnTransparent ? 1 - (currentValue / endValue2) : 1 - ((endValue2 - currentValue) / endValue2);

        while (percentage < 1)
        {
            // At 2 per second a full fade takes about 0.5 seconds, a half-done one about 0.25.
            percentage += Time.deltaTime * incrementValue;

            var color = SpriteRenderer.color;
            color.a = Mathf.Lerp(startValue, endValue, percentage);

            SpriteRenderer.color = color;

            yield return null;
        }

        // Setting the end value here also covers the case where progress already started at 1 and
        // the loop never ran.
        var colorAt = SpriteRenderer.color;
        colorAt.a = endValue;

        SpriteRenderer.color = colorAt;

        _transparencyRoutine = null;
    }

    /// <summary>
    /// Fills the animator and sprite renderer from the same object in the editor when they are left
    /// unset.
    /// </summary>
    void OnValidate()
    {
        if (Animator == null)
        {
            Animator = GetComponent<Animator>();
        }
        if (SpriteRenderer == null)
        {
            SpriteRenderer = GetComponent<SpriteRenderer>();
        }
    }
}
