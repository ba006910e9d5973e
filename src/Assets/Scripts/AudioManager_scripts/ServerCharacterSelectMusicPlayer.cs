/*
 * Hands a music clip to the shared audio manager as background music, and can do this once in
 * Awake with a clip chosen in the inspector.
 */
using CalveDex.Managers;
using UnityEngine;

[DisallowMultipleComponent]
public class MusicClipPlayer : MonoBehaviour
{
    [Header("Asset Dependencies")]
    [SerializeField]
    private bool _isPlayMusicClipOnAwake;
    [SerializeField]
    private MusicClip _onAwakeMusicClip;

    private void Awake()
    {
        if (_isPlayMusicClipOnAwake)
        {
            ChangeBGM(_onAwakeMusicClip);
        }
    }

    public void ChangeBGM(MusicClip musicClip)
    {
        AudioManager.Services.ChangeBGM(musicClip, false);
    }
}
