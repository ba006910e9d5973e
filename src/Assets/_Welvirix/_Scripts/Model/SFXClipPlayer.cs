/*
 * Plays sound effects through the shared audio manager on an optional audio source, with an
 * optional clip played once on enable. Looping clips it starts are recorded, and those still
 * recorded when the object is destroyed are stopped.
 */
using CalveDex.Managers;
using System.Collections.Generic;
using UnityEngine;

public class SFXClipPlayer : MonoBehaviour
{
    [Header("Asset Dependencies - Optional")]
    [SerializeField]
    private SFXClip _onEnableSfxClip;
    [SerializeField]
    private AudioSource _sfxAudioSource;
    [Header("Fade Out Settings - Optional")]
    [SerializeField]
    private AudioManager.FadeOutType _fadeOutType;
    [SerializeField]
    private float _fadeOutDuration = 1.5f;
    [SerializeField]
    private AnimationCurve _fadeOutCurve;

    /// <summary>
    /// A set, so starting the same loop twice records it once.
    /// </summary>
    private readonly HashSet<SFXClip> _activeLoopingSfxs = new();

    private void OnEnable()
    {
        if (_onEnableSfxClip != null)
        {
            PlayOneShot(_onEnableSfxClip);
        }
    }

    public void PlayOneShot(SFXClip sfxClip)
    {
        AudioManager.Services.PlaySfx(sfxClip, _sfxAudioSource, 0f);
    }

    public void PlayLoop(SFXClip sfxClip)
    {
        AudioManager.Services.PlayLoop(sfxClip, _sfxAudioSource);
        _activeLoopingSfxs.Add(sfxClip);
    }

    public void StopLoop(SFXClip sfxClip)
    {
        AudioManager.Services.StopLoop(sfxClip);
        _activeLoopingSfxs.Remove(sfxClip);
    }

    public void FadeOutStopLoop(SFXClip sfxClip)
    {
        // Unlike StopLoop, this leaves the clip in the looping set, so OnDestroy still calls
        // StopLoop for it.
        AudioManager.Services.FadeOutAudioLoop(sfxClip, _fadeOutType, _fadeOutDuration, _fadeOutCurve, _sfxAudioSource);
    }

    private void OnDestroy()
    {
        foreach (var looping in _activeLoopingSfxs)
        {
            AudioManager.Services.StopLoop(looping);
        }
    }
}
