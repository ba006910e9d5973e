/*
 * Turns a set of child trail renderers and particle systems on and off together. In the editor,
 * OnValidate refills both arrays from this object and its children. Play starts emission on all of
 * them. StopAllEmission stops new emission but lets existing particles and trail segments finish
 * their lifetime.
 */
using UnityEngine;

public class VFX : MonoBehaviour
{
  [Header("Local Dependencies")]
  [SerializeField] private TrailRenderer[] _trailRenderers;
  [SerializeField] private ParticleSystem[] _particleSystems;

  public void Play()
  {
    foreach (TrailRenderer trailRenderer in _trailRenderers)
    {
      trailRenderer.emitting = true;
    }

    foreach (ParticleSystem particleSystem in _particleSystems)
    {
      particleSystem.Play();
    }
  }

  public void StopAllEmission()
  {
    foreach (TrailRenderer trailRenderer in _trailRenderers)
    {
      // Null entries are skipped, so a child destroyed after OnValidate filled the array does not
      // throw here.
      if (trailRenderer == null) continue;

      trailRenderer.emitting = false;
    }

    foreach (ParticleSystem particleSystem in _particleSystems)
    {
      if (particleSystem == null) continue;

      // Only this system is stopped here, not its children, because the children are already
      // separate entries in the array from GetComponentsInChildren.
      particleSystem.Stop(false, ParticleSystemStopBehavior.StopEmitting);
    }
  }

  private void OnValidate()
  {
    _trailRenderers = GetComponentsInChildren<TrailRenderer>();
    _particleSystems = GetComponentsInChildren<ParticleSystem>();
  }
}
