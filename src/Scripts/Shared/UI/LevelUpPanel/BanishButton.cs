using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BanishButton : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies")]
    private LevelUpManager _levelUpManager;
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private TMP_Text _banishText;
    [Header("Settings")]
    [SerializeField] private float _banishAvailableAlphaValue = 1f;
    [SerializeField] private Color _banishAvailableTextColor = Color.white;
    [SerializeField] private float _banishUnavailableAlphaValue = 0.5f;
    [SerializeField] private Color _banishUnavailableTextColor = Color.red;

    public LayoutGroup layoutToUpdate;

    /// <summary>
    /// Shows the current count straight away, then follows later changes.
    /// </summary>
    void OnEnable()
    {
        var currentData = CurrentRunTransientData.Get();
        OnBanishChanged(currentData.BanishRemaining);
        currentData.onBanishChanged.AddListener(OnBanishChanged);
        _levelUpManager.OnLevelUpItemSelectionSwitched += OnLevelUpItemSelectionSwitched;
    }

    void OnDisable()
    {
        CurrentRunTransientData.Get().onBanishChanged.RemoveListener(OnBanishChanged);
        _levelUpManager.OnLevelUpItemSelectionSwitched -= OnLevelUpItemSelectionSwitched;
    }

    /// <summary>
    /// Dims the button and recolours its text when the highlighted item can't be banished.
    /// </summary>
    void OnLevelUpItemSelectionSwitched(LevelUpItem levelUpItem, bool isBanishAvailable)
    {
        if (isBanishAvailable)
        {
            _canvasGroup.alpha = _banishAvailableAlphaValue;
            _banishText.color = _banishAvailableTextColor;
        }
        else
        {
            _canvasGroup.alpha = _banishUnavailableAlphaValue;
            _banishText.color = _banishUnavailableTextColor;
        }
    }

    /// <summary>
    /// Editor-only convenience: picks up the manager from a parent when the field is empty.
    /// </summary>
    void OnValidate()
    {
        // Auto set _levelUpManager
        if (_levelUpManager == null)
        {
            _levelUpManager = GetComponentInParent<LevelUpManager>();
        }
    }

    void OnBanishChanged(int banishCount)
    {
        UpdateBanishText(banishCount);
    }

    // update banish text but delay 1 frame and force rebuild layout and recalculate preferred size
    // otherwise size will be wrong (not updated 1 frame later)
    void UpdateBanishText(int banishCount)
    {
        // Negative counts are shown as 0.
        if (banishCount <= 0)
        {
            banishCount = 0;
        }

        StartCoroutine(DelayFixLayout(banishCount));
    }

    System.Collections.IEnumerator DelayFixLayout(int banishCount)
    {
        // delay update banish remaining text once
        yield return null;

        // Only the label is localised. The count is appended as a plain number, giving "<label>:
        // 3".
        _banishText.SetText("Banishes remaining"
            .Localize() + ": " + banishCount.ToString());
        // delay again to make sure that text is really changed
        yield return null;
        // rebuild layout to recalculate size
        LayoutRebuilder.ForceRebuildLayoutImmediate(layoutToUpdate.transform as RectTransform);
        // trigger dirty layout by disable and re-enable layout group
        layoutToUpdate.enabled = false;
        // Toggling enabled marks the layout dirty, so it is recalculated on the next layout pass.
        layoutToUpdate.enabled = true;
        // also force content size fitter update (since it's transform is the same one as layout group)
        var contentSizeFitter = layoutToUpdate.GetComponent<ContentSizeFitter>();
        // The fitter is optional; without one only the layout group is refreshed.
        if (contentSizeFitter)
        {
            contentSizeFitter.enabled = false;
            contentSizeFitter.enabled = true;
        }
    }
}
