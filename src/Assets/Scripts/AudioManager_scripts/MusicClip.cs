using UnityEngine;

/// <summary>
/// A background music track: its clip, volume and the delay before it starts. It is found by its asset name.
/// </summary>
[CreateAssetMenu(fileName = "New Music Clip", menuName = "Audio/Music Clip")]
public class MusicClip : ScriptableObject
{
    [SerializeField]
    private AudioClip _audioClip;
    [SerializeField, Range(0f, 1f)]
    private float _volume = 1f;
    [SerializeField, Min(0f)]
    private float _startDelay;

    public AudioClip AudioClip => _audioClip;
    public float Volume => _volume;
    public float StartDelay => _startDelay;
}
