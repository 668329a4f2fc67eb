/*
 * Loads localized application strings and language metadata, keeps them in static state, and
 * serves strings by numeric id. SetLanguage downloads when Manager.Online is true and reads the
 * local cache otherwise. LoadLanguage falls back to DownloadLanguage when no cached lexicon
 * exists. Both replace the shared loadedStrings map and set CurrentLanguage before raising
 * OnLanguageLoaded, so GetString already returns the new language inside event handlers.
 * DownloadLanguageInfo and GetLanguageInfo fill LanguageInfo; GetLanguageInfo tries the local
 * "langinfo" copy, then a download. Downloads save their results locally so a later session can
 * load them without a connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Norvelia;
using Norvelia.Core.Client.Modules;
using Norvelia.Core.Shared.Models.Client;

namespace Norvelia
{
    public static class Localization
    {
        public static class Utils
        {
            /// <summary>
            /// Returns an empty string in three cases: id 0, no language loaded yet, or an id
            /// missing from the loaded strings; only the last case logs an error. For example,
            /// GetString(5) before any language has loaded returns empty without looking 5 up.
            /// </summary>
            public static string GetString(int id)
            {
                if (id == 0)
                    return string.Empty;

                if (CurrentLanguage == Languages.Unknown)
                    return string.Empty;

                if (!loadedStrings.ContainsKey(id))
                {
                    Debug.LogErrorFormat("Failed to return string with Id [{0}] for Language [{1}]. Check that the Id is valid.", id, CurrentLanguage.ToString());
                    return string.Empty;
                }

                return loadedStrings[id];
            }

            public static void LoadLanguage(Languages language, Action<bool> responseHandler)
            {
                // The local key is "lexicon" followed by the enum name, the same key
                // DownloadLanguage saves under, so a language downloaded once can be read back
                // here.
                Data.Utils.LoadLocal<LocalizedAppStringsModel>(string.Format("lexicon{0}", language.ToString()), delegate (string container, LocalizedAppStringsModel data)
                {
                    if (data == null)
                    {
                        // A missing local copy turns into a download, so the handler's result then
                        // comes from DownloadLanguage, including its validation and session
                        // checks.
                        DownloadLanguage(language, responseHandler);
                        return;
                    }

                    // Process the data for client to use
                    loadedStrings = new Dictionary<int, string>();
                    foreach (var str in data.Strings)
                    {
                        // Dictionary.Add throws on a repeated Id, so the string data must hold
                        // each Id once.
                        loadedStrings.Add(str.Id, str.String);
                    }

                    // Store reference to the current language
                    CurrentLanguage = language;

                    // Notify the system that a new language has been loaded
                    if (OnLanguageLoaded != null)
                    {
                        OnLanguageLoaded();
                    }

                    if (responseHandler != null)
                    {
                        responseHandler(true);
                    }
                });
            }

            public static void DownloadLanguage(Languages language, Action<bool> responseHandler)
            {
                // The third option is Optional here, unlike the group requests; a failed
                // validation reports false to the handler without logging anything.
                Manager.ResponseTypes result = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);
                if (result != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                    {
                        responseHandler(false);
                    }

                    return;
                }

                var session = Manager.GetSession();
                if (session == null)
                {
                    Debug.LogErrorFormat("Unable to load language. Session is invalid.");
                    if (responseHandler != null)
                    {
                        responseHandler(false);
                    }

                    return;
                }

                // The request body carries the language as its numeric enum value in LanguageId.
                var op = new OpModel
                {
                    Action = "Localization_Get_App_Strings",
                    UserId = session.Id,
                    Token = session.SessionToken,
                    ApplicationId = Core.Client.Modules.Manager.Settings.ApplicationId,
                    OrganizationId = Core.Client.Modules.Manager.Settings.OrganizationId,
                    Data = Core.Client.Modules.Manager.Serialize(new AppStringsRequestModel
                    {
                        ApplicationId = Core.Client.Modules.Manager.Settings.ApplicationId,
                        LanguageId = (int)language
                    })
                };
                // Without a handler the strings are still applied and cached.
                responseHandler = responseHandler ?? delegate { };
                Core.Client.Modules.Manager.SendWebOp(op, delegate (bool success, string response)
                {
                    if (!success)
                    {
                        responseHandler(false);
                    }
                    else
                    {
                        // Process the data for client to use
                        var data = Core.Client.Modules.Manager.Deserialize<LocalizedAppStringsModel>(response);
                        // The new strings replace the current ones, and the event fires before the
                        // local save is attempted, so the language is already in use even if the
                        // handler later receives false.
                        loadedStrings = new Dictionary<int, string>();
                        foreach (var str in data.Strings)
                        {
                            loadedStrings.Add(str.Id, str.String);
                        }

                        // Store reference to the current language
                        CurrentLanguage = language;

                        // Notify the system that a new language has been loaded
                        if (OnLanguageLoaded != null)
                        {
                            OnLanguageLoaded();
                        }

                        // Save to disc for client to load next session
                        Data.Utils.SaveLocal<LocalizedAppStringsModel>(string.Format("lexicon{0}", language.ToString()), data, delegate (string container, bool saved)
                        {
                            if (!saved)
                            {
                                Debug.LogErrorFormat("Failed to save local copy for language [{0}].", language.ToString());
                                responseHandler(false);
                            }
                            else
                            {
                                responseHandler(true);
                            }
                        });
                    }
                });
            }

            /// <summary>
            /// Fetches the application's language list; unlike DownloadLanguage, it sends the
            /// application id itself as Data and never raises OnLanguageLoaded.
            /// </summary>
            public static void DownloadLanguageInfo(Action<bool> responseHandler)
            {
                Manager.ResponseTypes result = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);
                if (result != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                    {
                        responseHandler(false);
                    }

                    return;
                }

                var session = Manager.GetSession();
                if (session == null)
                {
                    Debug.LogErrorFormat("Unable to load language. Session is invalid.");
                    if (responseHandler != null)
                    {
                        responseHandler(false);
                    }

                    return;
                }

                var op = new OpModel
                {
                    Action = "Localization_Get_App_Languages",
                    UserId = session.Id,
                    Token = session.SessionToken,
                    ApplicationId = Core.Client.Modules.Manager.Settings.ApplicationId,
                    OrganizationId = Core.Client.Modules.Manager.Settings.OrganizationId,
                    Data = Core.Client.Modules.Manager.Settings.ApplicationId
                };
                // Without a handler the language list is still stored and cached.
                responseHandler = responseHandler ?? delegate { };
                Core.Client.Modules.Manager.SendWebOp(op, delegate (bool success, string response)
                {
                    if (!success)
                    {
                        responseHandler(false);
                    }
                    else
                    {
                        // Process the data for client to use
                        var data = Core.Client.Modules.Manager.Deserialize<List<LanguageModel>>(response);
                        LanguageInfo = new Dictionary<Languages, LanguageModel>();
                        foreach (var info in data)
                        {
                            // Each model is keyed by its Id cast to Languages, so a lookup by enum
                            // value finds the model whose Id equals that value's number; a
                            // repeated Id makes Add throw.
                            LanguageInfo.Add((Languages)info.Id, info);
                        }

                        // Save to disc for client to load next session
                        Data.Utils.SaveLocal<List<LanguageModel>>("langinfo", data, delegate (string container, bool saved)
                        {
                            if (!saved)
                            {
                                Debug.LogErrorFormat("Failed to save local copy for language info.");
                                responseHandler(false);
                            }
                            else
                            {
                                responseHandler(true);
                            }
                        });
                    }
                });
            }

            /// <summary>
            /// Private to Utils and shared by GetString, LoadLanguage and DownloadLanguage; each
            /// successful load swaps in a fresh dictionary instead of clearing this one.
            /// </summary>
            static Dictionary<int, string> loadedStrings = new Dictionary<int, string>();
        }

        /// <summary>
        /// Raised by LoadLanguage and DownloadLanguage once a language has been applied, and never
        /// by the language-info methods.
        /// </summary>
        public static event Action OnLanguageLoaded;

        /// <summary>
        /// Public and writable; while it is Unknown, GetString returns empty for every id.
        /// </summary>
        public static Languages CurrentLanguage = Languages.Unknown;

        /// <summary>
        /// Starts empty, and GetLanguageInfo treats an empty map as not loaded yet.
        /// </summary>
        public static Dictionary<Languages, LanguageModel> LanguageInfo = new Dictionary<Languages, LanguageModel>();

        public static void SetLanguage(Languages language, Action<bool> responseHandler)
        {
            // If live language is same, don't load anything
            if (CurrentLanguage == language)
                return;

            // If we are online, we fresh download
            if (Manager.Online)
            {
                Utils.DownloadLanguage(language, responseHandler);
            }

            // If we are offline, we try to get from cache
            else
            {
                Utils.LoadLanguage(language, responseHandler);
            }
        }

        /// <summary>
        /// Answers from LanguageInfo, filling it first when it is empty and loadIfNecessary is
        /// true; the handler is always given some value unless it is null.
        /// </summary>
        public static void GetLanguageInfo(Languages language, Action<LanguageModel> responseHandler, bool loadIfNecessary = true)
        {
            if (LanguageInfo.Count == 0 && loadIfNecessary == true)
            {
                Data.Utils.LoadLocal<List<LanguageModel>>("langinfo", delegate (string container, List<LanguageModel> data)
                {
                    if (data != null)
                    {
                        LanguageInfo = new Dictionary<Languages, LanguageModel>();
                        foreach (var info in data)
                        {
                            LanguageInfo.Add((Languages)info.Id, info);
                        }

                        // The recursive calls pass false, so they go straight to the lookup and
                        // never load again, even if LanguageInfo is still empty.
                        GetLanguageInfo(language, responseHandler, false);
                    }
                    else
                    {
                        // Try a download
                        Utils.DownloadLanguageInfo(delegate (bool success)
                        {
                            GetLanguageInfo(language, responseHandler, false);
                        });
                    }
                });
            }
            else
            {
                if (LanguageInfo.ContainsKey(language))
                {
                    if (responseHandler != null)
                    {
                        responseHandler(LanguageInfo[language]);
                    }
                }
                else
                {
                    Debug.LogErrorFormat("Failed to GetLanguageInfo for language [{0}] because the info does not exist. Returning default.", language.ToString());
                    if (responseHandler != null)
                    {
                        // For a language that has no entry, the handler still receives the first
                        // value in the dictionary's enumeration order, or the default when the
                        // dictionary is empty.
                        responseHandler(LanguageInfo.Values.FirstOrDefault());
                    }
                }
            }
        }
    }
}
