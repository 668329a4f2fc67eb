/*
 * Forwards analytics calls to UniversalAnalytics. OnLoad must run first: it initializes that class
 * with the tracking id from the AnalyticsSettings asset and with the application id and version
 * from Manager.Settings. Dictionary events are flattened into the category, action, label and
 * value fields, and a position becomes three separate events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static Norvelia.Analytics;
using Norvelia.Core.Client.Modules.Analytics.Google;
using Norvelia;

namespace Norvelia.Core.Client.Modules.Analytics {
    public class GoogleAnalytics : IAnalytics, IModule {
        AnalyticsTypes IAnalytics.Type { get { return AnalyticsTypes.Google; } }
        public AnalyticsSettings cachedSettings;

        public void LogEvent(string eventLabel, Dictionary<string, object> eventData) {
            var category = string.Empty;
            var action = string.Empty;
            var label = string.Empty;
            var value = 0;
            // Only the keys category, action, label and value are read, and any others are
            // ignored; missing keys stay empty or 0. The casts require strings and a boxed int, so
            // a value stored as a long or float throws InvalidCastException.
            foreach (var data in eventData) {
                switch (data.Key) {
                    case "category":
                        category = (string)data.Value;
                        break;
                    case "action":
                        action = (string)data.Value;
                        break;
                    case "label":
                        label = (string)data.Value;
                        break;
                    case "value":
                        value = (int)data.Value;
                        break;
                }
            }

            UniversalAnalytics.LogEvent(category,
                                        action,
                                        label,
                                        value);
        }

        public void LogEvent(string eventLabel, Vector3 eventPosition) {
            // Each axis is logged as its own event, with the coordinate truncated toward zero:
            // (2.7, -1.5, 0) sends 2, -1 and 0.
            UniversalAnalytics.LogEvent(eventLabel, "position", "x", (int)eventPosition.x);
            UniversalAnalytics.LogEvent(eventLabel, "position", "y", (int)eventPosition.y);
            UniversalAnalytics.LogEvent(eventLabel, "position", "z", (int)eventPosition.z);
        }

        public void LogTransaction(string productId, float cost, string currencyType) {
            LogTransaction(productId, cost, currencyType, null, null);
        }
        public void LogTransaction(string productId, float cost, string currencyType, string receipt, string signature) {
            // productId fills two argument positions and the literal "Transaction" a third; from
            // the short overload, receipt and signature arrive as null.
            UniversalAnalytics.LogTransaction(receipt, signature, productId, productId, "Transaction", cost, currencyType);
        }

        public void SetUserInfo(string userId, Gender gender, int birthYear) {
            // Only the user id reaches UniversalAnalytics.
            UniversalAnalytics.userId = userId;
        }

        public void OnLoad() {
            cachedSettings = (AnalyticsSettings)Resources.Load(string.Format("{0}Analytics", Manager.ResourcePath), typeof(AnalyticsSettings));

            UniversalAnalytics.Initialize(cachedSettings.GoogleTrackingId, Manager.Settings.ApplicationId, Manager.Settings.ApplicationVersion.ToString());
            // Console logging is only ever switched on here, never off.
            if (cachedSettings.DebugMode) {
                UniversalAnalytics.logToConsole = true;
            }
        }

        public void OnUnload() {
        }
    }
}
