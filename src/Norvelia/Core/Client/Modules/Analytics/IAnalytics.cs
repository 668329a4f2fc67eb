/*
 * Contract for an analytics provider module that reports its kind, logs named events with
 * key/value data, logs purchases with or without receipt and signature, and records user
 * demographics.
 */
using System;
using System.Collections.Generic;

using static Norvelia.Analytics;

namespace Norvelia.Core.Client.Modules.Analytics
{
    public interface IAnalytics : IModule
    {
        AnalyticsTypes Type { get; }

        void LogEvent(string eventLabel, Dictionary<string, object> eventData);

        void LogTransaction(string productId, float cost, string currencyType);
        void LogTransaction(string productId, float cost, string currencyType, string receipt, string signature);

        void SetUserInfo(string userId, Gender gender, int birthYear);
    }
}
