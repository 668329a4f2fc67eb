using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Norvelia.Core.Shared.Models.Client;
using Norvelia;

/// <summary>
/// Localized text component
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Id of the string in file
    /// </summary>
    public int StringId;

    /// <summary>
    /// Transformer for making string Upper Case
    /// </summary>
    public bool ToUpper;

    /// <summary>
    /// Transformer for making string Lower Case
    /// </summary>
    public bool ToLower;

    /// <summary>
    /// Transformer for making first letter capital
    /// </summary>
    public bool CapitalizeFirstLetter;

    /// <summary>
    /// When set, applied after the other case transformers, so it can re-case letters that
    /// CapitalizeFirstLetter or ToUpper already changed.
    /// </summary>
    public bool TitleCase;

    /// <summary>
    /// Format overrides
    /// </summary>
    [SerializeField]
    public List<FormatOverride> FormatOverrides;

    /// <summary>
    /// Scanned in order on each SetString; an entry for Languages.All sets the default size and an
    /// entry for the current language wins and stops the scan.
    /// </summary>
    [SerializeField]
    public List<FontSizeOverride> SizeOverrides;

    /// <summary>
    /// Chached string from language file
    /// </summary>
    public string CachedString = string.Empty;

    /// <summary>
    /// Formated string for setting to text
    /// </summary>
    public string FormattedString = string.Empty;

    /// <summary>
    /// Lazily filled by the text property; RequireComponent guarantees a Text on the same object.
    /// </summary>
    private Text _cachedText;

    public Text text
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed component as null, so a fresh
            // lookup happens after destruction.
            if (_cachedText == null)
            {
                _cachedText = GetComponent<Text>();
            }

            return _cachedText;
        }
    }

    #endregion Fields

    #region Local Methods

    /// <summary>
    /// Sets up the default settings
    /// </summary>
    private void Reset()
    {
        // Reset runs in the editor when the component is added or reset, so the default size is
        // taken from the Text as it is at that moment.
        FormatOverrides = new List<FormatOverride>();
        SizeOverrides = new List<FontSizeOverride>
        {
            new FontSizeOverride
            {
                // Languages.All acts as the fallback size when no entry matches the current
                // language.
                Language    = Languages.All,
                Size        = text.fontSize
            }
        };
    }

    private void Awake()
    {
        // Subscribe before the first manual refresh so a language load that follows is not missed;
        // the handler is removed in OnDestroy.
        Localization.OnLanguageLoaded += Localization_OnLanguageLoaded;
        // Shows the text for whatever language is already loaded, because the event may have fired
        // before this object woke.
        Localization_OnLanguageLoaded();
    }

    private void OnDestroy()
    {
        Localization.OnLanguageLoaded -= Localization_OnLanguageLoaded;
    }

    /// <summary>
    /// The default string has been loaded defaults
    /// </summary>
    private void Localization_OnLanguageLoaded()
    {
        // An empty result means the id has no string in the loaded language file.
        var str = Localization.Utils.GetString(StringId);

        // Empty then fail back on cache
        if (str == string.Empty)
        {
            // CachedString keeps the label from going blank when the id is missing; if it is also
            // empty, an empty string is shown.
            str = CachedString;
        }

        // CurrentLanguage picks which SizeOverrides entry applies.
        SetString(str, Localization.CurrentLanguage);
    }

    #endregion Local Methods

    #region Public Methods

    /// <summary>
    /// Sets the source of the string
    /// </summary>
    public void SetSource(int id)
    {
        // Changing the id alone does not refresh the label; the reload below must follow.
        StringId = id;
        Localization_OnLanguageLoaded();
    }

    /// <summary>
    /// Sets the displayed text
    /// </summary>
    public void SetString(string t, Languages language)
    {
        // Apply display transformers
        if (t.Length > 0)
        {
            // Upper
            if (ToUpper)
            {
                // Transformers run in fixed order Upper, Lower, Capitalize, Title; if both ToUpper
                // and ToLower are set, the text ends lowercase.
                t = t.ToUpper();
            }

            // Lower
            if (ToLower)
            {
                t = t.ToLower();
            }

            // Capitalize first
            if (CapitalizeFirstLetter)
            {
                // Only the first character changes, e.g. "hello world" becomes "Hello world"; the
                // Length check above keeps Substring from throwing on empty input.
                t = t.Substring(0, 1).ToUpper() + t.Substring(1);
            }

            // Capitalize all
            if (TitleCase)
            {
                // Uses the device culture, not the game language, so casing rules can differ from
                // the text's language.
                t = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(t);
            }
        }

        // Format any data settings.
        FormattedString = t;
        // Each override may read and replace FormattedString; they run in list order, so a later
        // one sees the earlier one's result.
        if (!ReferenceEquals(FormatOverrides, null) && FormatOverrides.Count > 0)
        {
            foreach (var formatOverride in FormatOverrides)
            {
                if (!ReferenceEquals(formatOverride, null))
                {
                    formatOverride.Invoke(this);
                }
            }
        }

        // Set text.
        text.text = FormattedString;

        // Apply the language/platform specific sizez.
        foreach (var sizeOverride in SizeOverrides)
        {
            // Default size.
            if (sizeOverride.Language == Languages.All)
            {
                // Keeps scanning after a default match so that a language entry later in the list
                // can still override it.
                text.fontSize = sizeOverride.Size;
            }

            // Language specific overide takes precedence.
            if (sizeOverride.Language == language)
            {
                text.fontSize = sizeOverride.Size;
                // Return at the first language match; a Languages.All entry placed after it is
                // never applied.
                return;
            }
        }
    }

    #endregion Public Methods

    /// <summary>
    /// The format override class
    /// </summary>
    [System.Serializable]
    public class FormatOverride : UnityEvent<LocalizedText> { }

    [System.Serializable]
    public class FontSizeOverride
    {
        [SerializeField]
        private Languages _language;

        [SerializeField]
        private int _size;

        public Languages Language
        {
            get { return _language; }
            set { _language = value; }
        }

        public int Size
        {
            get { return _size; }
            set { _size = value; }
        }
    }
}
