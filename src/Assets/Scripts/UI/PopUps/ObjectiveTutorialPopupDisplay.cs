/*
 * Popup that shows the title and description given to Initialize, plays FadeIn, waits
 * _lifetimeDuration, plays FadeOut, waits _fadeOutDuration and then destroys itself. When
 * destroyed, it asks its manager to remove it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class ObjectiveTutorialPopupDisplay : MonoBehaviour
{
    [Header("Settings"), SerializeField]
    private float _lifetimeDuration = 4;
    [SerializeField]
    private float _fadeOutDuration = 1; // refers to the "FadeOut" animation

    [Header("Local Dependencies"), SerializeField]
    private Animator _animator;
    [SerializeField]
    private TMP_Text _titleText;
    [SerializeField]
    private TMP_Text _descriptionText;

    private TutorialPopupDisplayManager _manager;

    public void Initialize(TutorialPopupDisplayManager manager, ObjectiveTutorialPopupInfo info)
    {
        _manager = manager;

        _titleText.text = info.Title;
        _descriptionText.text = info.Description;
    }

    /// <summary>
    /// With the default values the popup lives 4 + 1 = 5 seconds.
    /// </summary>
    private IEnumerator Start()
    {
        _animator.Play("FadeIn");

        yield return new WaitForSeconds(_lifetimeDuration);
        _animator.Play("FadeOut");

        yield return new WaitForSeconds(_fadeOutDuration);
        Destroy(gameObject);
    }

    /// <summary>
    /// The null check covers popups that were never initialized.
    /// </summary>
    private void OnDestroy()
    {
        if (_manager != null)
        {
            _manager.RemovePopup(this);
        }
    }

    private void OnValidate()
    {
        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
        }
    }
}
