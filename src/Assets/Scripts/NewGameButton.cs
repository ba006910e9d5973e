/*
 * Loads the "Prototype" scene after a click, once a short fixed pause and then either a set
 * duration or the end of the audio source's playback have passed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NewGameButton : MonoBehaviour
{
    [SerializeField] private DelayType _delayType;
    [SerializeField] private float _duration = 2f;
    [SerializeField] private AudioSource _audioSource;

    public enum DelayType
    {
        FixedDuration, UntilSFXEnds
    }
    
    public void OnButtonClicked()
    {
        StartCoroutine(Co_LoadSceneAfterSFXEnds());
    }

    private System.Collections.IEnumerator Co_LoadSceneAfterSFXEnds()
    {
        yield return new WaitForSeconds(.05f);

        switch (_delayType)
        {
            case DelayType.FixedDuration:
                yield return new WaitForSeconds(_duration);
                break;
            // Any delay type other than FixedDuration waits on the audio source.
            default:
                yield return new WaitWhile(() => _audioSource.isPlaying);
                break;
        }

        SceneManager.LoadScene("Prototype");
    }
}
