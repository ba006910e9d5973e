/*
 * Displays an authored string on a TMP_Text, with each '#' swapped for a button sprite.
 * RefreshInformations numbers the markers as "#1", "#2" and pairs each with a TextSetting,
 * carrying over the existing settings by position. Refresh then rebuilds the shown text from that
 * numbered copy and lets each setting replace its own marker. While enabled, Refresh reruns
 * whenever bindings, devices or keys change, or when refreshAll fires.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DynamicText : MonoBehaviour
{
    [TooltipAttribute("Setting this false means turning off the OnValidate function")]
    public bool automateSettings = true;
    [HeaderAttribute("By default typing '#' is the button sprite")]
    [TextArea, SerializeField]
    private string myText;

    [SerializeField] private NonUILayering layering;

    [SerializeField] private List<TextSetting> settings;

    private TMP_Text _textMesh;

    public delegate void RefreshEvent();

    public static RefreshEvent refreshAll;

    private string processedText;

    private TMP_Text TextMeshPro
    {
        get
        {
            if (!_textMesh)
            {
                return _textMesh = GetComponent<TMP_Text>();
            }
            return _textMesh;
        }
    }

    private string Text { get { return TextMeshPro.text; } set { TextMeshPro.text = value; } }


    protected virtual void Awake()
    {
        // Forced so the markers are numbered even when automateSettings is off.
        RefreshInformations(true);
    }

    protected void OnEnable()
    {
        Refresh();
        refreshAll += Refresh;
        InputRebindManager.OnAnyChanges += Refresh;
        InputManager.Instance.OnControllerDeviceChanged += Refresh;
        InputManager.Instance.OnAnyKeysUpdate += Refresh;
    }

    private void Refresh(ControlDevice curDevice)
    {
        Refresh();
    }

    protected void OnDisable()
    {
        refreshAll -= Refresh;
        InputRebindManager.OnAnyChanges -= Refresh;
        InputManager.Instance.OnControllerDeviceChanged -= Refresh;
        InputManager.Instance.OnAnyKeysUpdate -= Refresh;
    }

    public void SetString(string text)
    {
        myText = text;
        RefreshInformations();
    }

    public void AppendText(string append)
    {
        myText += append;
        RefreshInformations();
    }

    /// <summary>
    /// Only clears the shown text; processedText is kept, so the next Refresh restores it.
    /// </summary>
    public void ResetText()
    {
        TextMeshPro.text = "";
    }

    public void Refresh()
    {
        // Starts from the numbered text each time, so placeholders replaced by an earlier pass
        // come back and can change with the current bindings.
        Text = processedText;
        foreach (var item in settings)
        {
            Text = item.ApplyChanges(Text);
        }

        // StartCoroutine needs an active object, so inactive ones skip the sorting update.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(Layering());
        }
    }

    private IEnumerator Layering()
    {
        yield return new WaitForSeconds(0.2f);
        var tmp = GetComponent<TextMeshProUGUI>();
        bool isTMPUGUI = tmp && GetComponentInChildren<Renderer>();
        var subMeshes = GetComponentsInChildren<TMP_SubMesh>().ToList();
        // Sorting is only set when the object is not a TextMeshProUGUI with a child Renderer; each
        // TMP_SubMesh renderer then takes its layer and order from layering.
        for (int i = 0; !isTMPUGUI && i < subMeshes.Count; i++)
        {
            subMeshes[i].renderer.sortingLayerName = layering.sortlayerName;
            subMeshes[i].renderer.sortingOrder = layering.orderInLayer;
        }
    }

    public void overrideTextSetting(List<TextSetting> textSettings)
    {
        settings = textSettings;
        Refresh();
    }

    public void RefreshInformations(bool isForce = false)
    {
        // With automation off, the raw text is used without numbering, and the current settings
        // stay as they are.
        if (!automateSettings && !isForce)
        {
            processedText = myText;
            Refresh();
            return;
        }
        Text = myText;

        // Empty text has no markers, so every setting is dropped.
        if (string.IsNullOrEmpty(myText))
        {
            settings?.Clear();
            return;
        }
        processedText = myText;

        var chars = myText.ToCharArray();
        List<TextSetting> temps = new List<TextSetting>();

        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i].Equals('#'))
            {
                temps.Add(new TextSetting() { textToReplace = "#" + (temps.Count + 1) });
                // Each insert goes just after its '#', shifted by one for every digit added before
                // it, so "Press # or #" becomes "Press #1 or #2".
                processedText = processedText.Insert(i + temps.Count, $"{temps.Count}");
            }
        }
        // Copies the options by position; textToReplace is not copied, so each setting keeps its
        // new "#n" placeholder.
        for (int i = 0; i < settings.Count && i < temps.Count; i++)
        {
            temps[i].whatButton = settings[i].whatButton;
            temps[i].hideIfNull = settings[i].hideIfNull;
            temps[i].automateSetting = settings[i].automateSetting;
            temps[i].displayIfDevice = settings[i].displayIfDevice;
            temps[i].textSprite = settings[i].textSprite;
            temps[i].hideIfHasDuplicate = settings[i].hideIfHasDuplicate;
        }
        settings = temps;
        Refresh();
    }
}


[System.Serializable]
public class NonUILayering
{
    public string sortlayerName = "Overlay";
    public int orderInLayer = 1;
}
