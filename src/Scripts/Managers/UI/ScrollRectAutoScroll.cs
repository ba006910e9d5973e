/*
 * Keeps the selected element of a ScrollRect's content in view during keyboard or gamepad
 * navigation by easing the scroll position toward a target worked out from that element's index.
 * The selectable list is gathered from the content's children, rebuilt when it is empty or stale,
 * and reset whenever a parent ISelectablePopulator reports new content. Each Update reads the UI
 * Move action, recomputes the target when there is movement, and lerps toward it. With
 * _gamepadOnly set, Update does nothing unless a controller is in use.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


[RequireComponent(typeof(ScrollRect))]
public class ScrollRectAutoScroll : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies")]
    private ScrollRect _scrollRect;


    [UnityEngine.Serialization.FormerlySerializedAs("scrollSpeed")]
    [SerializeField]
    [Header("Settings")]
    private float _scrollSpeed = 10f;


    [UnityEngine.Serialization.FormerlySerializedAs("defaultNextScrollPosition")] [SerializeField]
    private Vector2 _defaultNextScrollPosition = Vector2.up;

    [UnityEngine.Serialization.FormerlySerializedAs("dir")] [SerializeField] private ScrollDirection _scrollDirection;

    [UnityEngine.Serialization.FormerlySerializedAs("numberOfColumns")] [SerializeField]
    private int _numberOfColumns = 3;

    /// <summary>
    /// Index of the last selection that produced a target. In vertical mode, selecting that same
    /// index again is skipped.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("previousSelectedIndex")] [SerializeField] private int _previousSelectedIndex = 0;
    [UnityEngine.Serialization.FormerlySerializedAs("gamepadOnly")] [SerializeField] private bool _gamepadOnly;

    /// <summary>
    /// The list keeps hierarchy order, and the target math treats an element's index as its place
    /// in the layout.
    /// </summary>
    private readonly System.Collections.Generic.List<Selectable> _selectables = new System.Collections.Generic.List<Selectable>();
    private Vector2 _nextScrollPosition = Vector2.up;
    
    private bool _mouseOver = false;
    
    private ISelectablePopulator _selectablePopulator;

    private void Awake()
    {
        _selectablePopulator = GetComponentInParent<ISelectablePopulator>();

        _nextScrollPosition = _defaultNextScrollPosition;
    }


    private void OnEnable()
    {
        if(_selectablePopulator != null)
            _selectablePopulator.SelectableContentPopulated += OnSelectableContentPopulated;
        
        ResetScroll();
    }

    private void Start()
    {
        PopulateList();
        ScrollToSelected(false);
    }

    private void Update()
    {
        if (_gamepadOnly)
        {

            if (!InputManager.Instance.UsingController)
                return;

            InputScroll();

            // The lerp factor is speed times unscaled frame time, so easing continues while
            // Time.timeScale is 0. At speed 10 and 60 fps, each frame covers about a sixth of the
            // remaining distance.
            if(!_mouseOver)
                _scrollRect.normalizedPosition = Vector2.Lerp(_scrollRect.normalizedPosition, _nextScrollPosition,
                    _scrollSpeed * Time.unscaledDeltaTime);
            else
                _nextScrollPosition = _scrollRect.normalizedPosition;
        }
        else
        {
            InputScroll();
            
            if(!_mouseOver)
                _scrollRect.normalizedPosition = Vector2.Lerp(_scrollRect.normalizedPosition, _nextScrollPosition,
                    _scrollSpeed * Time.unscaledDeltaTime);
            else
                _nextScrollPosition = _scrollRect.normalizedPosition;
        }
    
    }
    
    private void InputScroll()
    {
        var inputVector = InputManager.Instance.PInput.UI.Move.ReadValue<Vector2>();

        if (inputVector.magnitude > 0)
            ScrollToSelected(false);
    }

    /// <summary>
    /// Works like InputScroll but takes the move vector from the caller instead of reading the UI
    /// Move action.
    /// </summary>
    public void ForceInputScroll(Vector2 move)
    {
        if (move.magnitude > 0)
            ScrollToSelected(false);
    }
    
    public void ResetScroll()
    {
        _nextScrollPosition = _defaultNextScrollPosition;
        _previousSelectedIndex = 0;
        ScrollToSelected(false);
    }

    private void ScrollToSelected(bool quickScroll)
    {
        // A null first entry means the cached children were destroyed, so the list is gathered
        // again.
        if(_selectables.Count == 0 || _selectables[0] == null)
            PopulateList();

        var count = _selectables.Count;
        
        if (_selectables.Count == 0)
            return;

        var index = -1;
        Selectable global = EventSystem.current.currentSelectedGameObject
            ? EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>()
            : null;
        if (global != null)
        {
            // only change selection when the index is different or we are scrolling horizontally
            if (_selectables.IndexOf(global) != _previousSelectedIndex ||
                _scrollDirection == ScrollDirection.Horizontal)
            {
                index = _selectables.IndexOf(global);
            }
        }

        // index stays -1 when nothing is selected, when the selection is outside the list, or when
        // vertical mode reselects the same index. In those cases the target is left unchanged.
        if (index > -1)
        {
            Vector2 dir = (_scrollDirection == ScrollDirection.Horizontal) ? Vector2.right : Vector2.up;

            if (quickScroll)
            {
                // With 5 items and index 1, this gives (1 + 1) / 4 = 0.5.
                _scrollRect.normalizedPosition = dir * ((index + 1) / (count - 1f));
                _nextScrollPosition = _scrollRect.normalizedPosition;
            }
            else if (_scrollDirection == ScrollDirection.Horizontal)
            {
                // The target is index over last index, so index 2 of 5 gives 2 / 4 = 0.5. A single
                // item gives zero.
                _nextScrollPosition = count > 1 ? dir * (index / (float)(count - 1)) : Vector2.zero;
            }
            else
            {
                var columns = (float)_numberOfColumns;

                var rowSpan = ((float)count / columns) - 1;
                // Counts from the top. With 9 items in 3 columns, rowSpan is 2, and index 3 gives
                // 1 - 3/3 * 1/2 = 0.5. The index is not floored to a row, so index 4 in the same
                // row gives about 0.33. When count equals the column count, the target is the top.
                _nextScrollPosition = rowSpan != 0 ? dir * (1 - (index / columns * (1 / rowSpan))) : dir;
            }
        }

        if (index != -1)
            _previousSelectedIndex = _selectables.IndexOf(global);
    }

    private void PopulateList()
    {
        _selectables.Clear();
        // This overload collects only active children.
        _scrollRect.content.GetComponentsInChildren(_selectables);
    }

    private void OnSelectableContentPopulated()
    {
        ResetScroll();
    }

    private void OnDisable()
    {
        if(_selectablePopulator != null)
            _selectablePopulator.SelectableContentPopulated -= OnSelectableContentPopulated;
    }

    private void OnValidate()
    {
        // Fills the reference in the editor when it is left empty. RequireComponent makes sure a
        // ScrollRect exists on this object.
        if(_scrollRect == null)
            _scrollRect = GetComponent<ScrollRect>();
    }
}
