using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Norvelia;
using Norvelia.Core.Shared.Models.Client;

/// <summary>
/// This is an example of a custom class to fit multiple languages in a Unity Canvas Text instances.
/// You can replace this with your own system for fitting multiple language text in UI.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizedFont : MonoBehaviour
{
    #region Internal classes/structs

    [Serializable]
    public class FontSizeOverride
    {
        [SerializeField]
        private Languages _language;
        public Languages Language { get { return _language; } set { _language = value; } }

        [SerializeField]
        private int _size;
        public int Size { get { return _size; } set { _size = value; } }
    }

    #endregion

    #region Members

    [SerializeField]
    public List<FontSizeOverride> SizeOverrides;

    Text _cachedText;
    public Text text
    {
        get
        {
            if (_cachedText == null) { _cachedText = GetComponent<Text>(); }
            return _cachedText;
        }
    }

    #endregion

    #region Unity Methods

    /// <summary>
    /// Called when this component is added or reset in the inspector.
    /// Defaults font sizes to the component being added/reset.
    /// </summary>
    void Reset()
    {
        // The English entry takes the Text component's size at the time of reset.
        SizeOverrides = new List<FontSizeOverride>(new FontSizeOverride[] {
            new FontSizeOverride()
            {
                Language = Languages.English, Size = this.text.fontSize,
            },
        });
    }

    /// <summary>
    /// The handler is subscribed and then run once, so the current language applies before any load
    /// event. OnDestroy removes the handler.
    /// </summary>
    void Awake()
    {
        Localization.OnLanguageLoaded += Localization_OnLanguageLoaded;
        Localization_OnLanguageLoaded();
    }

    void OnDestroy()
    {
        Localization.OnLanguageLoaded -= Localization_OnLanguageLoaded;
    }

    private void Localization_OnLanguageLoaded()
    {
        UpdateFont(Localization.CurrentLanguage);
    }

    #endregion

    #region Public

    /// <summary>
    /// An English entry sets the size as a fallback. A matching entry sets it and stops the loop.
    /// With neither, the size is left as it is.
    /// </summary>
    public void UpdateFont(Languages language)
    {
        foreach (FontSizeOverride sizeOverride in SizeOverrides)
        {
            if (sizeOverride.Language == Languages.English)
            {
                // Default
                this.text.fontSize = sizeOverride.Size;
            }

            if (sizeOverride.Language == language)
            {
                this.text.fontSize = sizeOverride.Size;
                break;
            }
        }
    }

    #endregion
}
