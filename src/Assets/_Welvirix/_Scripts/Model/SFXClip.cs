using UnityEngine;

/// <summary>
/// A sound effect: one or more variations of a clip (one is picked at random each time it plays),
/// its volume, an optional delay before it plays and a cooldown between two plays.
/// </summary>
[CreateAssetMenu(fileName = "New SFX Clip", menuName = "Audio/SFX Clip")]
public class SFXClip : ScriptableObject
{
    [SerializeField]
    private AudioClip[] _clips;
    [SerializeField, Range(0f, 1f)]
    private float _volume = 1f;
    [SerializeField, Min(0f)]
    private float _delay;
    [SerializeField, Min(0f), Tooltip("In seconds, the shortest time between two plays of this sound effect")]
    private float _cooldown;

    public string Name => name;
    public AudioClip[] Clips => _clips;
    public float Volume => _volume;
    public float Delay => _delay;
    public float Cooldown => _cooldown;

    public AudioClip GetClip()
    {
        if (_clips == null || _clips.Length == 0)
        {
            return null;
        }

        return _clips[Random.Range(0, _clips.Length)];
    }
}
