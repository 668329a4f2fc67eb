using System;
using System.Collections.Generic;
using UnityEngine;
using Norvelia.Core.Client.Modules;
using Norvelia.Core.Client.Modules.Analytics;
using Norvelia.Core.Shared.Utilities;

namespace Norvelia
{
	/// <summary>
	/// Analytics class for logging and transmitting user analytics to various third party analytic services.
	/// </summary>
	public static class Analytics
	{
		public enum Gender
		{
			Male = 0,
			Female = 1,
			Unknown = 2
		}

		[Flags]
		public enum AnalyticsTypes
		{
			Unity = 1 << 0,
			Google = 1 << 1,
			Firebase = 1 << 2
		}

		public static void LogEvent(Analytics.AnalyticsTypes type, string category, string action, string label, int value = 0)
		{
			foreach (IAnalytics module in Utils.GetModules())
			{
				if (type.Has(module.Type))
				{
					// The label is used as the event name and is also repeated inside the payload.
					module.LogEvent(label, new Dictionary<string, object>() {
					{ "category", category}, 
					{ "action", action}, 
					{ "label", label}, 
					{ "value", value}
				});
				}
			}
		}

		public static void LogTransaction(Analytics.AnalyticsTypes type, string productId, float cost, string currencyType)
		{
			foreach (IAnalytics module in Utils.GetModules())
			{
				if (type.Has(module.Type))
				{
					module.LogTransaction(productId, cost, currencyType);
				}
			}
		}

		public static void LogTransaction(Analytics.AnalyticsTypes type, string productId, float cost, string currencyType, string receipt, string signature)
		{
			foreach (IAnalytics module in Utils.GetModules())
			{
				if (type.Has(module.Type))
				{
					module.LogTransaction(productId, cost, currencyType, receipt, signature);
				}
			}
		}

		/// <summary>
		/// A suite of Utility methods for interacting with AnalyticsClients.
		/// </summary>
		public static class Utils
		{
			/// <summary>
			/// Logs the custom event.
			/// </summary>
			/// <param name="eventLabel">Event label.</param>
			/// <param name="eventData">Event data.</param>
			public static void LogCustomEvent(AnalyticsTypes type, string eventLabel, Dictionary<string, object> eventData)
			{
				foreach (IAnalytics module in GetModules())
				{
					if (type.Has(module.Type))
					{
						module.LogEvent(eventLabel, eventData);
					}
				}
			}

			/// <summary>
			/// Logs the transaction.
			/// </summary>
			/// <param name="productId">Product identifier.</param>
			/// <param name="cost">Cost.</param>
			/// <param name="currencyType">Currency type.</param>
			public static void LogTransaction(AnalyticsTypes type, string productId, float cost, string currencyType)
			{
				foreach (IAnalytics module in GetModules())
				{
					if (type.Has(module.Type))
					{
						module.LogTransaction(productId, cost, currencyType);
					}
				}
			}

			/// <summary>
			/// Logs the transaction.
			/// </summary>
			/// <param name="productId">Product identifier.</param>
			/// <param name="cost">Cost.</param>
			/// <param name="currencyType">Currency type.</param>
			/// <param name="receipt">Receipt.</param>
			/// <param name="signature">Signature.</param>
			public static void LogTransaction(AnalyticsTypes type, string productId, float cost, string currencyType, string receipt, string signature)
			{
				foreach (IAnalytics module in GetModules())
				{
					if (type.Has(module.Type))
					{
						module.LogTransaction(productId, cost, currencyType, receipt, signature);
					}
				}
			}

			/// <summary>
			/// Sets some basic user meta.
			/// </summary>
			/// <param name="userId">User identifier.</param>
			/// <param name="gender">Gender.</param>
			/// <param name="birthYear">Birth year.</param>
			public static void SetUserInfo(AnalyticsTypes type, string userId, Gender gender, int birthYear)
			{
				foreach (IAnalytics module in GetModules())
				{
					if (type.Has(module.Type))
					{
						module.SetUserInfo(userId, gender, birthYear);
					}
				}
			}

			/// <summary>
			/// Gets the analytics modules.
			/// </summary>
			/// <returns>The modules.</returns>
			public static List<IAnalytics> GetModules()
			{
				List<IAnalytics> results = new List<IAnalytics>();

				List<IModule> modules = Norvelia.Core.Client.Modules.Manager.GetModules(Modules.Analytics);

				if (modules == null)
				{
					return results;
				}

				foreach (var module in modules)
				{
					// The direct cast throws if a module registered under Analytics does not
					// implement IAnalytics.
					results.Add((IAnalytics)module);
				}

				return results;
			}

			/// <summary>
			/// Load modules based on the loaded settings.
			/// </summary>
			public static List<IModule> LoadModules()
			{
				var results = new List<IModule>();
				// The path resolves to "Settings/Analytics" under a Resources folder.
				AnalyticsSettings settings = Resources.Load(string.Format("{0}Analytics", Norvelia.Core.Client.Modules.Manager.ResourcePath), typeof(AnalyticsSettings)) as AnalyticsSettings;

				// Without the settings asset the list is empty, so every analytics call does
				// nothing instead of failing.
				if (settings == null)
				{
					Debug.LogWarning("Failed to load Norvelia.AnalyticsSettings. Disabling Analytics to prevent errors.");
					return results;
				}

				// Each service is added only when its setting is enabled. Values with no case here
				// add nothing.
				foreach (AnalyticsTypes type in Enum.GetValues(typeof(AnalyticsTypes)))
				{
					switch (type)
					{
						case AnalyticsTypes.Unity:
							if (settings.UnityAnalyticsEnabled)
							{
								results.Add(new UnityAnalytics());
							}
							break;
						case AnalyticsTypes.Google:
							if (settings.GoogleAnalyticsEnabled)
							{
								results.Add(new GoogleAnalytics());
							}
							break;
					}
				}

				return results;
			}
		}
	}
}
