/*
 * Audio source wrapper that plays a clip once, then deactivates its own GameObject after the
 * clip's length, optionally routing through a mixer group first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class PooledAudioSource : MonoBehaviour
{
   public AudioSource self;

    public void Make2dOr3d(float normalized3dness)
    {
        // 0 is fully 2D, 1 fully 3D.
        self.spatialBlend = normalized3dness;
    }

    public void PlayThenDisable(AudioClip clip, AudioMixerGroup group)
    {
        self.outputAudioMixerGroup = group;
        StartCoroutine(DelayDisable(clip));
    }

    public void PlayThenDisable(AudioClip clip)
    {
        StartCoroutine(DelayDisable(clip));
    }

    IEnumerator DelayDisable(AudioClip clip)
    {
        yield return null;

        self.PlayOneShot(clip);
        yield return new WaitForSeconds(clip.length);
        gameObject.SetActive(false);
    }
}
