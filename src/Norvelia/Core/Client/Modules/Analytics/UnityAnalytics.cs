/*
 * Maps the shared analytics interface onto Unity's built-in UnityEngine.Analytics calls for custom
 * events, transactions, and the user's id, gender and birth year. OnLoad loads the
 * AnalyticsSettings asset found under Manager.ResourcePath into cachedSettings.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Collections.Generic;
using static Norvelia.Analytics;
using Norvelia;

namespace Norvelia.Core.Client.Modules.Analytics {
    public class UnityAnalytics : IAnalytics, IModule {
        AnalyticsTypes IAnalytics.Type { get { return AnalyticsTypes.Unity; } }
        public AnalyticsSettings cachedSettings;

        public void LogEvent(string eventLabel, Dictionary<string, object> eventData) {
            // The "label" entry is removed from the caller's own dictionary, so it is gone after
            // this call. The remaining entries become the custom event's parameters.
            if (eventData.ContainsKey("label")) {
                eventData.Remove("label");
            }
            UnityEngine.Analytics.Analytics.CustomEvent(eventLabel, eventData);
        }

        public void LogEvent(string eventLabel, Vector3 eventPosition) {
            UnityEngine.Analytics.Analytics.CustomEvent(eventLabel, eventPosition);
        }

        public void LogTransaction(string productId, float cost, string currencyType) {
            LogTransaction(productId, cost, currencyType, null, null);
        }
        public void LogTransaction(string productId, float cost, string currencyType, string receipt, string signature) {
            // Unity's Transaction call takes the cost as a decimal, so the float is converted
            // here.
            UnityEngine.Analytics.Analytics.Transaction(productId, (decimal)cost, currencyType, receipt, signature);
        }

        public void SetUserInfo(string userId, Norvelia.Analytics.Gender gender = Norvelia.Analytics.Gender.Unknown, int birthYear = 0) {
            UnityEngine.Analytics.Analytics.SetUserId(userId);

            // Male and Female map to Unity's matching values; Unknown, and any other value, map to
            // Unity's Unknown.
            switch (gender) {
                case (Norvelia.Analytics.Gender.Male):
                    UnityEngine.Analytics.Analytics.SetUserGender(UnityEngine.Analytics.Gender.Male);
                    break;
                case (Norvelia.Analytics.Gender.Female):
                    UnityEngine.Analytics.Analytics.SetUserGender(UnityEngine.Analytics.Gender.Female);
                    break;
                default:
                    UnityEngine.Analytics.Analytics.SetUserGender(UnityEngine.Analytics.Gender.Unknown);
                    break;
            }

            // The default birthYear of 0, or any negative value, skips the call, so no birth year
            // is set.
            if (birthYear > 0) {
                UnityEngine.Analytics.Analytics.SetUserBirthYear(birthYear);
            }
        }

        public void OnLoad() {
            cachedSettings = (AnalyticsSettings)Resources.Load(string.Format("{0}Analytics", Manager.ResourcePath), typeof(AnalyticsSettings));
        }

        public void OnUnload() {
        }
    }
}
