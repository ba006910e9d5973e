/*
 * Shows and hides a prompt through its animator: Show activates the object and plays the intro,
 * Hide only plays the outro, and the object stays active until OnHideAnimationFinished is called.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class BanishConfirmationPrompt : MonoBehaviour
{
    [Header("Local Dependencies")]
    [SerializeField]
    private Animator _animator;

    public void Show()
    {
        gameObject.SetActive(true);
        _animator.Play("IntroPrompt");
    }

    public void Hide()
    {
        _animator.Play("OutroPrompt");
    }

    public void OnHideAnimationFinished()
    {
        gameObject.SetActive(false);
    }

    void OnValidate()
    {
        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
        }
    }
}
