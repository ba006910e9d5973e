/*
 * Plays the configured sound effect through the audio manager whenever particles of the
 * ParticleSystem on this object enter a trigger. Awake caches the system so the trigger callback
 * can ask which particles entered.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

public class PlaySfxOnParticleTrigger : MonoBehaviour
{
  [Header("Audio Settings")]
  [SerializeField] private SFXClip _sfxClip;

  private ParticleSystem _particleSystem;

  private void Awake()
  {
    _particleSystem = GetComponent<ParticleSystem>();
  }

  private void OnParticleTrigger()
  {
    List<ParticleSystem.Particle> enteringParticles = new();

    _particleSystem.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, enteringParticles);

    // One sound plays per callback, however many particles entered in that step.
    if (enteringParticles.Count > 0)
    {
      AudioManager.Services.PlaySfx(_sfxClip, null, 0);
    }
  }
}
