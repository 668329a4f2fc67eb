using UnityEngine;

/// <summary>
/// Static wrapper that makes sure Universal Analytics is initialised before each hit is sent.
/// </summary>
public class Analytics
{
    public static bool AnalyticsEnabled = true;

    public static bool SessionActive = false;
    static bool _Initialized = false;

    public static bool Init()
    {
        // Initialisation is retried on every call until the library reports it is ready. Calls
        // made before then are dropped.
        if (!_Initialized)
        {
            Norvelia.Core.Client.Modules.Analytics.Google.UniversalAnalytics.Initialize("UA-XXXXXXXX-X", "Critter Escape", "51", null, true);
            Debug.LogFormat("Initializing Google Analytics: [Critter Escape]");

            _Initialized = Norvelia.Core.Client.Modules.Analytics.Google.UniversalAnalytics.initialized;
        }

        return _Initialized;
    }

    public static void StartSession()
    {
        if (!Init())
        {
            return;
        }

        Debug.Log("Beginning Analytics Session");

        // The session start is attached to the next hit, which is the Launch event just below.
        Norvelia.Core.Client.Modules.Analytics.Google.UniversalAnalytics.StartSessionOnNextHit();

        Norvelia.Core.Client.Modules.Analytics.Google.UniversalAnalytics.LogEvent("Application", "Launch", 0);

        SessionActive = true;
    }

    public static void Unload()
    {
        // Only ends a session that StartSession began, so calling this twice sends a single Exit
        // event.
        if (!SessionActive)
        {
            return;
        }

        // The flag is cleared first, so nothing logged during shutdown starts another Exit.
        SessionActive = false;

        Debug.Log("Ending Analytics Session");

        // The session end is attached to the Exit event sent right after it.
        Norvelia.Core.Client.Modules.Analytics.Google.UniversalAnalytics.EndSessionOnNextHit();
        Norvelia.Core.Client.Modules.Analytics.Google.UniversalAnalytics.LogEvent("Application", "Exit", 0);

    }

    /// <summary>
    /// Log a screen view hit.
    /// </summary>
    /// <param name="title">The title of the screen you are viewing.</param>
    public static void LogScreen(string title)
    {
        if (!Init())
        {
            return;
        }

        Debug.Log(string.Format("Logging Screen Analytic [{0}]", title));

        Norvelia.Core.Client.Modules.Analytics.Google.UniversalAnalytics.LogScreenView(title);
    }

    /// <summary>
    /// Log an event hit.
    /// </summary>
    /// <param name="eventCategory">Typically the object that was interacted with (i.e. Video)</param>
    /// <param name="eventAction">The type of interaction (i.e. play)</param>
    /// <param name="eventLabel">Useful for categorizing events (i.e. Nentertainment)</param>
    /// <param name="value">Values must be non-negative. Useful to pass counts (i.e. 4, 360)</param>
    public static void LogEvent(string eventCategory, string eventAction, string eventLabel = "", long value = 0)
    {
        if (!Init())
        {
            return;
        }

        // The library takes an int, so the long value is narrowed here.
        Norvelia.Core.Client.Modules.Analytics.Google.UniversalAnalytics.LogEvent(eventCategory, eventAction, eventLabel, (int)value);
    }

    /// <summary>
    /// Log a transaction hit.
    /// </summary>
    /// <param name="transactionId">(Required) A unique identifier for the transaction.</param>
    /// <param name="source">(Optional) The source of the transaction. I.e. Google Play, iTunes, Amazon, etc..</param>
    /// <param name="name">
    /// (Required) The name of the item purchased. Max: 500 Bytes
    /// Note: In any instance 500 bytes is the maximum byte size allowed for this param
    /// </param>
    /// <param name="sku">(Optional) The SKU/Code of the item purchased. Max: 500 Bytes</param>
    /// <param name="category">(Optional) The category of the item purchased (Type3 in GameAnalytics). Max: 500 Bytes. Default: null</param>
    /// <param name="price">(Required) The price of the item in units of the specified currency.</param>
    /// <param name="currencyCode">(Optional) The ISO 4217 [1] currency code. Defaults to deafult shop currency.</param>
    public static void LogTransaction(string transactionId, string source, string name, string sku, string category, double price, string currencyCode = "")
    {
        if (!Init())
        {
            return;
        }

        Norvelia.Core.Client.Modules.Analytics.Google.UniversalAnalytics.LogTransaction(transactionId, source, name, sku, category, price, currencyCode);
    }

    /// <summary>
    /// Log an exception hit.
    /// </summary>
    /// <param name="exceptionDescription">Description of the exception if any</param>
    /// <param name="isFatal">Whether or not the exception is fatal</param>
    public static void LogException(string exceptionDescription, bool isFatal)
    {
        if (!Init())
        {
            return;
        }

        Norvelia.Core.Client.Modules.Analytics.Google.UniversalAnalytics.LogException(exceptionDescription, isFatal);
    }
}
