/*
 * Makes a selectable button select itself when the pointer moves over it, so mouse and navigation
 * share one selection. It plays the Normal animator trigger on enter and exit. Every handler does
 * nothing for a non-interactable button. The cursor manager's limiter parent, when set, confines
 * pointer selection to buttons directly under that parent. OnHover fires only when the selection
 * actually changes to this object.
 */
using CalveDex.Services;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSelectorUI : MonoBehaviour, IPointerMoveHandler, IPointerEnterHandler, IPointerExitHandler,
    IDeselectHandler
{
    private Animator _animator;
    private Selectable _selectable;

    /// <summary>
    /// A new AnimationTriggers holds Unity's default trigger names, and the animator's parameters
    /// must match them.
    /// </summary>
    private readonly AnimationTriggers _animationTriggers = new AnimationTriggers();

    [SerializeField] private UnityEvent OnHover;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _selectable = GetComponent<Selectable>();
    }

    public void OnPointerMove(PointerEventData eventData)
    {
        if (!_selectable.interactable)
            return;

        // Block any active pointers outside of the parent popup
        var limitedTo = CursorManager.Services.PointerInteractionLimiterParent;
        if (limitedTo != null && limitedTo != transform.parent)
        {
            return;
        }

        // Returning when already selected keeps OnHover from firing on every pointer move.
        if (EventSystem.current.currentSelectedGameObject == gameObject)
            return;

        EventSystem.current.SetSelectedGameObject(gameObject);
        OnHover?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!_selectable.interactable)
            return;

        var limitedTo = CursorManager.Services.PointerInteractionLimiterParent;
        if (limitedTo != null && limitedTo != transform.parent)
        {
            TriggerAnimation(_animationTriggers.normalTrigger);
            return;
        }

        // While the UI is being navigated with another input, pointer enter leaves the animation
        // alone.
        if (CursorManager.Services.IsUsedToNavigateUI)
            return;

        TriggerAnimation(_animationTriggers.normalTrigger);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_selectable.interactable)
            return;

        // A selected button keeps its look when the pointer leaves.
        if (EventSystem.current.currentSelectedGameObject == gameObject)
            return;

        TriggerAnimation(_animationTriggers.normalTrigger);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        // Routes deselection through the Selectable's own pointer-exit handling.
        GetComponent<Selectable>().OnPointerExit(null);
    }

    void TriggerAnimation(string triggername)
    {
        if (_animator == null)
            return;

        // Clearing every default trigger first stops a trigger set earlier from firing after the
        // new one.
        _animator.ResetTrigger(_animationTriggers.normalTrigger);
        _animator.ResetTrigger(_animationTriggers.highlightedTrigger);
        _animator.ResetTrigger(_animationTriggers.pressedTrigger);
        _animator.ResetTrigger(_animationTriggers.selectedTrigger);
        _animator.ResetTrigger(_animationTriggers.disabledTrigger);

        _animator.SetTrigger(triggername);
    }
}
