/*
 * Pops in a localized error message over a level-up card when a banish is refused. Show plays the
 * PopIn state and sets the text, and OnValidate fills a missing Animator reference.
 */
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class LevelUpItemIllegalBanishPopup : MonoBehaviour
{
    private static readonly int ANIMATOR_POPIN = Animator.StringToHash("PopIn");

    [Header("Local Dependencies")]
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private TMP_Text _text;

    public void Show(string errorMessage)
    {
        _animator.Play(ANIMATOR_POPIN);
        _text.text = errorMessage.Localize();
    }

    private void OnValidate()
    {
        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
        }
    }
}
