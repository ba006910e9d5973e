using UnityEngine;

/// <summary>
/// A voice-over line: its clip, volume and the delay before it starts.
/// </summary>
[CreateAssetMenu(fileName = "New Voice Clip", menuName = "Audio/Voice Clip")]
public class VoiceClip : ScriptableObject
{
    [SerializeField]
    private AudioClip _audioClip;
    [SerializeField, Range(0f, 1f)]
    private float _volume = 1f;
    [SerializeField, Min(0f)]
    private float _startDelay;

    public string Name => name;
    public AudioClip AudioClip => _audioClip;
    public float Volume => _volume;
    public float StartDelay => _startDelay;
}
