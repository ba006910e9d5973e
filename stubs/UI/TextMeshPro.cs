// Stand-in for TextMesh Pro (TMPro): text components keep their text (SetText formats numbers as TMP does), fonts and sprite assets
// are blank assets; TMP_Dropdown keeps its options and value and raises onValueChanged, and its open list is walked with up/down
// and picked with submit; TMP_InputField keeps its text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, Left = 513, Center = 514, Right = 516, Justified = 520,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, Converted = 65535
    }

    public enum HorizontalAlignmentOptions { Left = 1, Center = 2, Right = 4, Justified = 8, Flush = 16, Geometry = 32 }

    public enum VerticalAlignmentOptions { Top = 256, Middle = 512, Bottom = 1024, Baseline = 2048, Geometry = 4096, Capline = 8192 }

    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }

    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }

    public enum TextWrappingModes { NoWrap, Normal, PreserveWhitespace, PreserveWhitespaceNoWrap }

    public class TMP_Asset : ScriptableObject
    {
        public int hashCode;
        public Material material;
    }

    public class TMP_FontAsset : TMP_Asset
    {
        public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();
        /// <summary>
        /// This stub claims every character is present, unlike TMP, which checks the font's
        /// character table and, where asked, its fallbacks.
        /// </summary>
        public bool HasCharacter(char character) => true;
        public bool HasCharacters(string text) => true;
    }

    public class TMP_SpriteAsset : TMP_Asset
    {
        [SerializeField] List<string> m_SpriteNames = new List<string>();
        public List<TMP_SpriteAsset> fallbackSpriteAssets = new List<TMP_SpriteAsset>();

        /// <summary>The index of a named sprite; a sprite that the asset does not list yet is added (art is blank here).</summary>
        public int GetSpriteIndexFromName(string name)
        {
            int i = m_SpriteNames.IndexOf(name);
            if (i >= 0) return i;
            // A name the asset does not list is appended and its new index returned, unlike TMP,
            // which returns -1 for an unknown sprite name.
            m_SpriteNames.Add(name);
            return m_SpriteNames.Count - 1;
        }

        public void UpdateLookupTables() { }
    }

    public class TMP_Settings : ScriptableObject
    {
        public static TMP_SpriteAsset defaultSpriteAsset { get; set; } = CreateDefault();
        public static TMP_FontAsset defaultFontAsset { get; set; }
        public static bool enableWordWrapping => true;

        static TMP_SpriteAsset CreateDefault()
        {
            var a = CreateInstance<TMP_SpriteAsset>();
            a.name = "Default Sprite Asset";
            return a;
        }
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int wordCount;
        public int lineCount = 1;
        public int pageCount = 1;
        public TMP_Text textComponent;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected FontStyles m_fontStyle;
        [SerializeField] protected TMP_SpriteAsset m_spriteAsset;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;

        readonly TMP_TextInfo m_TextInfo = new TMP_TextInfo();

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public virtual Material fontSharedMaterial { get => material; set => material = value; }
        public virtual Material fontMaterial { get => material; set => material = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
        public HorizontalAlignmentOptions horizontalAlignment { get; set; } = HorizontalAlignmentOptions.Left;
        public VerticalAlignmentOptions verticalAlignment { get; set; } = VerticalAlignmentOptions.Top;
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public TMP_SpriteAsset spriteAsset { get => m_spriteAsset; set => m_spriteAsset = value; }
        public bool richText { get => m_isRichText; set => m_isRichText = value; }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }
        public int maxVisibleWords { get; set; } = 99999;
        public int maxVisibleLines { get; set; } = 99999;
        public bool enableWordWrapping { get; set; } = true;
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public TextOverflowModes overflowMode { get; set; }
        /// <summary>
        /// This stub always reports false, unlike TMP, which reports whether the laid-out text
        /// exceeds its container.
        /// </summary>
        public bool isTextOverflowing => false;
        public float characterSpacing { get; set; }
        public float wordSpacing { get; set; }
        public float lineSpacing { get; set; }
        public float paragraphSpacing { get; set; }
        public Vector4 margin { get; set; }
        public bool havePropertiesChanged { get; set; }
        public bool autoSizeTextContainer { get; set; }
        public bool isVolumetricText => false;
        public bool parseCtrlCharacters { get; set; } = true;
        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
        public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);
        public float outlineWidth { get; set; }
        public bool enableVertexGradient { get; set; }
        public bool isRightToLeftText { get; set; }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
        /// <summary>
        /// This stub fills in only characterCount, from the tag-stripped text, and leaves
        /// wordCount, lineCount and pageCount at their initial values, unlike TMP, which fills all
        /// of them, plus per-character data, from the generated mesh.
        /// </summary>
        public TMP_TextInfo textInfo { get { m_TextInfo.textComponent = this; m_TextInfo.characterCount = GetParsedText().Length; return m_TextInfo; } }
        /// <summary>
        /// This stub gives an estimate rather than a measurement: each visible character counts as
        /// half the font size, so 10 characters at size 36 give 180. TMP measures glyph metrics
        /// from the font instead.
        /// </summary>
        public float preferredWidth => GetParsedText().Length * m_fontSize * 0.5f;
        public float preferredHeight => m_fontSize;
        public Bounds textBounds => new Bounds(Vector3.zero, new Vector2(preferredWidth, preferredHeight));
        public Bounds bounds => textBounds;
        public virtual Renderer renderer => GetComponent<Renderer>();

        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public void SetText(StringBuilder sourceText) => text = sourceText?.ToString();
        public void SetText(char[] sourceText) => text = sourceText == null ? "" : new string(sourceText);
        public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0, 0, 0, 0, 0, 0, 0, 0);
        public void SetText(string sourceText, float arg0, float arg1) => text = Format(sourceText, arg0, arg1, 0, 0, 0, 0, 0, 0);
        public void SetText(string sourceText, float arg0, float arg1, float arg2) => text = Format(sourceText, arg0, arg1, arg2, 0, 0, 0, 0, 0);
        public void SetText(string sourceText, float arg0, float arg1, float arg2, float arg3) => text = Format(sourceText, arg0, arg1, arg2, arg3, 0, 0, 0, 0);
        public void SetText(string sourceText, float arg0, float arg1, float arg2, float arg3, float arg4) => text = Format(sourceText, arg0, arg1, arg2, arg3, arg4, 0, 0, 0);
        public void SetText(string sourceText, float arg0, float arg1, float arg2, float arg3, float arg4, float arg5) => text = Format(sourceText, arg0, arg1, arg2, arg3, arg4, arg5, 0, 0);

        /// <summary>TMP's number formatting: {n} is argument n rounded to whole units, {n:d} keeps d decimals.</summary>
        static string Format(string format, params float[] args)
        {
            if (format == null) return "";
            var sb = new StringBuilder();
            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                int close = c == '{' ? format.IndexOf('}', i) : -1;
                if (close > i)
                {
                    string inner = format.Substring(i + 1, close - i - 1);
                    string[] parts = inner.Split(':');
                    if (int.TryParse(parts[0], out int index) && index >= 0 && index < args.Length)
                    {
                        int decimals = parts.Length > 1 && int.TryParse(parts[1], out int d) ? d : 0;
                        sb.Append(Math.Round(args[index], decimals, MidpointRounding.AwayFromZero).ToString("F" + decimals, CultureInfo.InvariantCulture));
                        i = close;
                        continue;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        public string GetParsedText()
        {
            if (!m_isRichText) return m_text;
            var sb = new StringBuilder();
            bool inTag = false;
            foreach (char c in m_text)
            {
                // Anything between '<' and '>' is dropped, whether or not it is a real tag, unlike
                // TMP, which removes only the tags it recognizes and leaves unknown ones as
                // visible text.
                if (c == '<') { inTag = true; continue; }
                if (c == '>' && inTag) { inTag = false; continue; }
                if (!inTag) sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// This method does nothing in this stub, unlike TMP, which regenerates the mesh and
        /// textInfo at once.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
        public void UpdateMeshPadding() { }
        public virtual void UpdateVertexData() { }
        public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);
        public Vector2 GetPreferredValues(string text) => new Vector2((text ?? "").Length * m_fontSize * 0.5f, m_fontSize);
        public Vector2 GetPreferredValues(float width, float height) => GetPreferredValues();
        public Vector2 GetRenderedValues() => GetPreferredValues();
        public TMP_TextInfo GetTextInfo(string text) => textInfo;
        public override string ToString() => m_text;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public override Renderer renderer => GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>();
    }

    public class TMP_SubMesh : MonoBehaviour
    {
        public Renderer renderer => GetComponent<Renderer>() ?? gameObject.AddComponent<MeshRenderer>();
        public TMP_SpriteAsset spriteAsset { get; set; }
    }

    public class TMP_SubMeshUI : MaskableGraphic
    {
        public TMP_SpriteAsset spriteAsset { get; set; }
    }

    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get => m_Options; set => m_Options = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] RectTransform m_Template;
        [SerializeField] TMP_Text m_CaptionText;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] TMP_Text m_ItemText;
        [SerializeField] Image m_ItemImage;
        [SerializeField] int m_Value;
        [SerializeField] OptionDataList m_Options = new OptionDataList();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        bool m_Expanded;
        int m_Highlighted;

        public RectTransform template { get => m_Template; set => m_Template = value; }
        public TMP_Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get => m_CaptionImage; set => m_CaptionImage = value; }
        public TMP_Text itemText { get => m_ItemText; set => m_ItemText = value; }
        public Image itemImage { get => m_ItemImage; set => m_ItemImage = value; }
        public List<OptionData> options { get => m_Options.options; set { m_Options.options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float alphaFadeSpeed { get; set; } = 0.15f;
        public bool IsExpanded => m_Expanded;

        public int value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int input, bool sendCallback)
        {
            if (Application.isPlaying && (input == m_Value || options.Count == 0)) return;
            m_Value = Mathf.Clamp(input, 0, Math.Max(0, options.Count - 1));
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText != null) m_CaptionText.text = options.Count > 0 && m_Value < options.Count ? options[m_Value].text ?? "" : "";
            if (m_CaptionImage != null) m_CaptionImage.sprite = options.Count > 0 && m_Value < options.Count ? options[m_Value].image : null;
        }

        public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { this.options.AddRange(options.Select(o => new OptionData(o))); RefreshShownValue(); }
        public void AddOptions(List<Sprite> options) { this.options.AddRange(options.Select(o => new OptionData(o))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void Show()
        {
            if (!m_Expanded) m_Highlighted = m_Value;
            // This stub only marks the list as open, unlike TMP, which builds a list of toggles
            // from the template.
            m_Expanded = true;
        }

        public void Hide() => m_Expanded = false;
        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        /// <summary>Closed, it opens its list on the current item; open, the list's highlighted item is picked (value, then the list closes).</summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!m_Expanded)
            {
                Show();
                return;
            }
            value = m_Highlighted;
            Hide();
        }

        public virtual void OnCancel(BaseEventData eventData) => Hide();

        /// <summary>While the list is open, up and down move through its items (as navigation moves through the list's toggles).</summary>
        public override void OnMove(AxisEventData eventData)
        {
            if (!m_Expanded)
            {
                base.OnMove(eventData);
                return;
            }
            if (eventData.moveDir == MoveDirection.Down) m_Highlighted = Math.Min(m_Highlighted + 1, options.Count - 1);
            else if (eventData.moveDir == MoveDirection.Up) m_Highlighted = Math.Max(m_Highlighted - 1, 0);
            eventData.Use();
        }
    }

    public class TMP_InputField : Selectable, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] TMP_Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] int m_CharacterLimit;
        bool m_Focused;

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (m_TextComponent != null) m_TextComponent.text = value;
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }

        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }
        public TMP_Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public Graphic placeholder { get => m_Placeholder; set => m_Placeholder = value; }
        public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = value; }
        /// <summary>
        /// This stub only stores contentType and lineType, unlike TMP, which checks each entered
        /// character against the content type.
        /// </summary>
        public ContentType contentType { get; set; }
        public LineType lineType { get; set; }
        public bool readOnly { get; set; }
        public bool isFocused => m_Focused;
        public int caretPosition { get; set; }

        public void ActivateInputField() => m_Focused = true;
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_Focused) return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); m_Focused = true; m_OnSelect.Invoke(m_Text); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); m_OnDeselect.Invoke(m_Text); base.OnDeselect(eventData); }
        public virtual void OnSubmit(BaseEventData eventData) => m_OnSubmit.Invoke(m_Text);
    }
}
