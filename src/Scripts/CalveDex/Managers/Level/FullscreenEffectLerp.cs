/*
 * Fades one float property of the referenced material between zero and a shown intensity over a
 * set time, with one fade coroutine at a time. Awake resets the property to zero. Each show or
 * hide stops any fade still running and starts a new one from the property's current value.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Lerps a fullscreen effect's material in and out: the "dream" effect the level shows while the extraction countdown
/// has run out (the player loses HP every second) and hides once the countdown stops.
/// </summary>
public class FullscreenEffectLerp : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The material the fullscreen pass draws with")]
    private Material _fullscreenMaterial;

    [SerializeField]
    [Tooltip("The material's float that scales the effect (0 shows nothing)")]
    private string _intensityPropertyName = "_Intensity";

    [SerializeField]
    [Min(0f)]
    private float _shownIntensity = 1f;

    [SerializeField]
    [Min(0f)]
    [Tooltip("How long the effect takes to show or hide, in seconds")]
    private float _lerpDuration = 1f;

    private int _intensityPropertyId;
    private Coroutine _lerpRoutine;

    private void Awake()
    {
        // The ID is computed only once here, so changing the property name later at runtime has no
        // effect.
        _intensityPropertyId = Shader.PropertyToID(_intensityPropertyName);
        _fullscreenMaterial.SetFloat(_intensityPropertyId, 0f);
    }

    public void ShowDreamEffect()
    {
        LerpIntensityTo(_shownIntensity);
    }

    public void HideDreamEffect()
    {
        LerpIntensityTo(0f);
    }

    private void LerpIntensityTo(float targetIntensity)
    {
        if (_lerpRoutine != null)
        {
            StopCoroutine(_lerpRoutine);
        }

        _lerpRoutine = StartCoroutine(Co_LerpIntensity(targetIntensity));
    }

    private IEnumerator Co_LerpIntensity(float targetIntensity)
    {
        float startIntensity = _fullscreenMaterial.GetFloat(_intensityPropertyId);

        // A new fade starts from the value the stopped fade left behind. For example, hiding
        // halfway through a 1 s show from 0 to 1 fades from about 0.5 to 0 over a full second.
        for (float t = 0f; t < _lerpDuration; t += Time.deltaTime)
        {
            _fullscreenMaterial.SetFloat(_intensityPropertyId, Mathf.Lerp(startIntensity, targetIntensity, t / _lerpDuration));
            yield return null;
        }

        // Sets the exact target, because the last lerp step stops short of t = 1; a zero duration
        // skips the loop and jumps straight here.
        _fullscreenMaterial.SetFloat(_intensityPropertyId, targetIntensity);
        _lerpRoutine = null;
    }
}
