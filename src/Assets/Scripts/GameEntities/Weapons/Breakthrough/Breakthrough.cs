/*
 * Runs the Breakthrough special attack. On release it spawns a damaging effect object and an
 * afterimage VFX object, and hands the effect its duration, speed bonus and damage values. For the
 * same duration it swaps the character's sprite to an outline material and plays the MMFeedbacks
 * player. The duration is read from the current character's special-attack data in Awake, so Awake
 * must run before any release. A game-state listener stops the flash feedback whenever play leaves
 * the Playing state.
 */
using System.Collections;
using CalveDex.Managers;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Events;

public class Breakthrough : SpecialAttack
{
    [Header("Modifiable Variables")]
    public float _damage;
    public float _damageModifier;
    public float _bonusMovementSpeed;
    float _duration;
    public GameObject breakThroughPrefab;

    [Header("Modifiable VFX")]
    public GameObject vfxPrefab;

    [SerializeField]
    SpriteRenderer _renfieldSR;
    [SerializeField] Material _outlineMaterial;
    [SerializeField] Material _defaultRenfieldOutline;


    [Range(0, 1)]
    public float spriteAlphaSlider;
    [SerializeField]
    [Header("Feedbacks VFX")]
    private MMF_Player _feedbackVFX;
    [SerializeField] private MMF_Flash _feedbackFlash;
    [SerializeField] private MMF_SpriteRenderer _feedbackSR;

    [Header("Events")]
    [SerializeField] private UnityEvent _onStartAttack;
    [SerializeField] private UnityEvent _onEndAttack;

    void Awake()
    {
        _duration = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.EffectValueCondition;
        // Failures here, such as a missing character controller, are only logged; _renfieldSR then
        // keeps its inspector value and the feedback is left unbound.
        try
        {
            _renfieldSR = CharacterController.Services.CharSpriteRenderer;
            _feedbackVFX.GetFeedbackOfType<MMF_SpriteRenderer>().BoundSpriteRenderer = _renfieldSR;
        }
        catch
        {
            Debug.Log("BREAKTHROUGH! Special Attack: Failed to fetch SpriteRenderer!");
        }

        try
        {
            _feedbackFlash = _feedbackVFX.GetFeedbackOfType<MMF_Flash>();
        }
        catch
        {
            Debug.Log("BREAKTHROUGH! Special Attack: Failed to fetch Flash!");
        }

        GameplayManager.Services.GameStateChanged += OnGameStateChanged;
    }

    private void OnDestroy()
    {
        GameplayManager.Services.GameStateChanged -= OnGameStateChanged;
    }

    public void OnGameStateChanged(GameplayManager.GameplayState state)
    {
        if (state != GameplayManager.GameplayState.Playing)
        {
            // Only the flash feedback is stopped here; other feedbacks on the player are not
            // touched by this call.
            _feedbackFlash.Stop(transform.position);
        }
    }

    public override void ReleaseSpecialAttack()
    {
        base.ReleaseSpecialAttack();
        _onStartAttack?.Invoke();
        StartCoroutine(Co_Breakthrough());
        // Both objects are created under Player and then re-parented to this object. SetParent
        // keeps their world position, so they start where Player is.
        var breakthrough = Instantiate(breakThroughPrefab, Player);
        var breakthroughVFX = Instantiate(vfxPrefab, Player);

        // This runs in the same frame as Instantiate and before the effect's Start begins its
        // coroutine, so the duration and speed bonus are set when it reads them.
        breakthrough.GetComponent<BreakthroughEffect>().InIt(this, _duration, _bonusMovementSpeed,
                                        _damage, _damageModifier);

        // Parent the instantiated objects to this object
        breakthrough.transform.SetParent(gameObject.transform);
        breakthroughVFX.transform.SetParent(gameObject.transform);
    }

    public void ReturnToDefaultMaterial()
    {
        _renfieldSR.material = _defaultRenfieldOutline;
    }

    IEnumerator Co_Breakthrough()
    {
        _feedbackVFX?.PlayFeedbacks();
        ManipulateSpriteRenderer(1);
        _renfieldSR.material = _outlineMaterial;

        // This wait uses the same _duration passed to BreakthroughEffect, so the outline ends
        // together with the invincibility and speed bonus.
        yield return new WaitForSeconds(_duration);
        _onEndAttack?.Invoke();
        ReturnToDefaultMaterial();
        ManipulateSpriteRenderer(1);
        IsActive = false;
    }
}
