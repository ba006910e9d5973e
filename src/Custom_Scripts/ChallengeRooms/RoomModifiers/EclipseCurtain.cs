using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The darkness of an Eclipsed Chamber, spawned on the player by the darkness modifier: dark sprites that leave only some
/// light around the player. It fades in when spawned, and fades out then goes when the room is cleared.
/// </summary>
public class EclipseCurtain : MonoBehaviour
{
    [SerializeField]
    private List<SpriteRenderer> _curtainRenderers = new List<SpriteRenderer>();

    [SerializeField]
    [Min(0f)]
    private float _fadeInDuration = 1f;

    [SerializeField]
    [Min(0f)]
    private float _fadeOutDuration = 1f;

    private float[] _curtainAlphas;
    // How far the curtain is faded in: 0 is clear, 1 is the renderers' own alpha
    private float _fade;
    private Coroutine _fadeRoutine;

    private void Awake()
    {
        _curtainAlphas = new float[_curtainRenderers.Count];
        for (int i = 0; i < _curtainRenderers.Count; i++)
        {
            _curtainAlphas[i] = _curtainRenderers[i].color.a;
        }

        SetFade(0f);
    }

    private void Start()
    {
        _fadeRoutine = StartCoroutine(Co_Fade(0f, 1f, _fadeInDuration));
    }

    /// <summary>
    /// Lifts the darkness, then removes the curtain.
    /// </summary>
    public void FadeOut()
    {
        if (_fadeRoutine != null)
        {
            StopCoroutine(_fadeRoutine);
        }

        _fadeRoutine = StartCoroutine(Co_FadeOutAndDestroy());
    }

    private IEnumerator Co_FadeOutAndDestroy()
    {
        yield return Co_Fade(_fade, 0f, _fadeOutDuration);
        Destroy(gameObject);
    }

    private IEnumerator Co_Fade(float from, float to, float duration)
    {
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            SetFade(Mathf.Lerp(from, to, t / duration));
            yield return null;
        }

        SetFade(to);
    }

    private void SetFade(float fade)
    {
        _fade = fade;

        for (int i = 0; i < _curtainRenderers.Count; i++)
        {
            Color color = _curtainRenderers[i].color;
            color.a = _curtainAlphas[i] * fade;
            _curtainRenderers[i].color = color;
        }
    }
}
