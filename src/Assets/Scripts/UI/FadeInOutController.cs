/*
 * Fades a canvas group, sprite renderers and TMP texts together using one DOTween sequence.
 * TweenShow and TweenHide kill any running sequence and build a new one. Each helper first snaps
 * its targets to the opposite alpha, then joins a fade to the sequence, so all the fades run in
 * parallel. A hide can destroy the object once it completes, and OnValidate fills any empty
 * references from this object and its children.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class FadeInOutController : MonoBehaviour
{
    [Header("Settings"), SerializeField, Min(0)]
    private float _fadeInDuration = 1;
    [SerializeField]
    private Ease _fadeInTweenEase = Ease.Linear;
    [SerializeField, Min(0)]
    private float _fadeOutDuration = 1;
    [SerializeField]
    private Ease _fadeOutTweenEase = Ease.Linear;
    [SerializeField]
    private bool _destroyOnTweenFinished = true;

    [Header("Local Dependencies"), SerializeField]
    private CanvasGroup _canvasGroup;
    [SerializeField]
    private SpriteRenderer[] _spriteRenderers;
    [SerializeField]
    private TMP_Text[] _texts;

    /// <summary>
    /// Only one sequence is kept. Killing it without completing means that a hide interrupted by
    /// TweenShow never runs its destroy callback.
    /// </summary>
    private Sequence _currentTweenSequence;

    public void TweenShow()
    {
        _currentTweenSequence?.Kill();

        _currentTweenSequence = DOTween.Sequence();
        TweenCanvasGroup(1, _fadeInDuration, _fadeInTweenEase);
        TweenSpriteRenderers(1, _fadeInDuration, _fadeInTweenEase);
        TweenTexts(1, _fadeInDuration, _fadeInTweenEase);
    }
    public void TweenHide()
    {
        _currentTweenSequence?.Kill();

        _currentTweenSequence = DOTween.Sequence();
        TweenCanvasGroup(0, _fadeOutDuration, _fadeOutTweenEase);
        TweenSpriteRenderers(0, _fadeOutDuration, _fadeOutTweenEase);
        TweenTexts(0, _fadeOutDuration, _fadeOutTweenEase);

        if (_destroyOnTweenFinished)
        {
            _currentTweenSequence.OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }
    }

    private void TweenCanvasGroup(float endValue, float duration, Ease ease)
    {
        if (_canvasGroup == null)
        {
            return;
        }

        // The fade always covers the full 0 to 1 range: showing starts at 0 and hiding starts at
        // 1, whatever the current alpha is.
        _canvasGroup.alpha = 1 - endValue;
        // Join adds each fade in parallel with the others, so the sequence lasts as long as one
        // fade.
        _currentTweenSequence.Join(_canvasGroup.DOFade(endValue, duration).SetEase(ease));
    }

    private void TweenSpriteRenderers(float endValue, float duration, Ease ease)
    {
        if (_spriteRenderers == null)
        {
            return;
        }

        foreach (var spriteRenderer in _spriteRenderers)
        {
            Color startColor = spriteRenderer.color;
            startColor.a = 1 - endValue;
            spriteRenderer.color = startColor;
            _currentTweenSequence.Join(spriteRenderer.DOFade(endValue, duration).SetEase(ease));
        }
    }

    private void TweenTexts(float endValue, float duration, Ease ease)
    {
        if (_texts == null)
        {
            return;
        }

        foreach (var text in _texts)
        {
            text.alpha = 1 - endValue; // set the initial value first before tweening (because if it's from disabled object it won't become visible)
            _currentTweenSequence.Join(text.DOFade(endValue, duration).SetEase(ease));
        }
    }

    /// <summary>
    /// Fills only fields that are unset or empty. GetComponentsInChildren also searches this object
    /// itself.
    /// </summary>
    private void OnValidate()
    {
        if (_canvasGroup == null)
        {
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        if (_spriteRenderers == null || _spriteRenderers.Length == 0)
        {
            _spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        }

        if (_texts == null || _texts.Length == 0)
        {
            _texts = GetComponentsInChildren<TMP_Text>();
        }
    }
}
