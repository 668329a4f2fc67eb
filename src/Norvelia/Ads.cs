using System;
using System.Collections.Generic;
using UnityEngine;
using Norvelia.Core.Client.Modules;
using Norvelia.Core.Client.Modules.Ads;
using Norvelia.Core.Client.Utilities;
using Norvelia.Core.Shared.Utilities;

namespace Norvelia
{
	/// <summary>
	/// Ads class for interacting with ad networks.
	/// </summary>
	public static class Ads
	{
		public enum AdState
		{
			Disabled = 0,
			Unsupported = 1,
			Ready = 2,
			Failed = 3,
			Skipped = 4,
			Finished = 5
		}

		[Flags]
		public enum AdTypes
		{
			Unity = 1 << 0,
			Google = 1 << 1
		}

		public static void ShowAd(AdTypes type, Action<AdState> onReadyHandler = null, Action<AdState> onCompleteHandler = null, string zone = null)
		{
			var modules = Utils.GetModules();

			foreach (IAds module in modules)
			{
				// Type is a flags value, so one call can cover several networks. Each matching
				// module then runs the steps below in turn.
				if (type.Has(module.Type))
				{
					if (module == null)
					{
						if (onCompleteHandler != null)
							onCompleteHandler(AdState.Disabled);
						return;
					}

					if (module.IsSupported() == false)
					{
						if (onCompleteHandler != null)
							onCompleteHandler(AdState.Unsupported);
						return;
					}

					// When the ad is not ready, polling starts and the method returns, so later
					// modules in the list are skipped for this call.
					if (module.IsReady(zone) == false)
					{
						// Check for ad timeout.
						var startTime = Time.realtimeSinceStartup;

						// The callback runs on each update. Returning true keeps polling and false
						// stops it.
						ThreadedDelegate.ExecuteUpdateLoop(() =>
						{
							if (module.IsReady(zone))
							{
								// Once ready, the whole request is retried so the support and
								// readiness checks run again before showing.
								ShowAd(type: type, onReadyHandler: onReadyHandler, onCompleteHandler: onCompleteHandler, zone: zone);
								return false;
							}

							// The timeout is in real seconds, unaffected by time scale. For
							// example, starting at 10.0 with a timeout of 5 gives Failed on the
							// first update after 15.0.
							if (Time.realtimeSinceStartup - startTime > module.timeout)
							{
								if (onCompleteHandler != null)
									onCompleteHandler(AdState.Failed);
								return false;
							}

							return true;
						});

						return;
					}

					// The ready handler fires only on the path that shows the ad.
					if (onReadyHandler != null)
						onReadyHandler(AdState.Ready);

					module.ShowAd(zone, onCompleteHandler);
				}
			}
		}

		/// <summary>
		/// Useful methods for managing Ads.
		/// </summary>
		public static class Utils
		{
			/// <summary>
			/// Set the ad interval timeout.
			/// </summary>
			/// <param name="type">Type.</param>
			/// <param name="timeout">Timeout.</param>
			public static void SetTimeout(AdTypes type, float timeout)
			{
				foreach (IAds module in GetModules())
				{
					if (type.Has(module.Type))
					{
						module.timeout = timeout;
					}
				}
			}

			/// <summary>
			/// Determines whether this ad type is supported
			/// </summary>
			/// <returns><c>true</c> if is supported the specified type; otherwise, <c>false</c>.</returns>
			/// <param name="type">Type.</param>
			public static bool IsSupported(AdTypes type)
			{
				foreach (IAds module in GetModules())
				{
					if (type.Has(module.Type))
					{
						// Only the first matching module answers, even when the flags name several
						// networks.
						return module.IsSupported();
					}
				}

				return false;
			}

			/// <summary>
			/// Determines whether this instance is ready the specified type zone.
			/// </summary>
			/// <returns><c>true</c> if this instance is ready the specified type zone; otherwise, <c>false</c>.</returns>
			/// <param name="type">Type.</param>
			/// <param name="zone">Zone.</param>
			public static bool IsReady(AdTypes type, string zone = null)
			{
				foreach (IAds module in GetModules())
				{
					if (type.Has(module.Type))
					{
						// As with IsSupported, only the first matching module is asked.
						return module.IsReady(zone);
					}
				}

				return false;
			}

			/// <summary>
			/// Loads the ad.
			/// </summary>
			/// <param name="type">Type.</param>
			/// <param name="zone">Zone.</param>
			/// <param name="onReadyHandler">On ready handler.</param>
			public static void LoadAd(AdTypes type, string zone = null, Action<AdState> onReadyHandler = null)
			{
				foreach (IAds module in GetModules())
				{
					if (type.Has(module.Type))
					{
						module.LoadAd(zone, onReadyHandler);
					}
				}
			}

			/// <summary>
			/// Shows the ad.
			/// </summary>
			/// <param name="type">Type.</param>
			/// <param name="zone">Zone.</param>
			/// <param name="onCompleteHandler">On complete handler.</param>
			public static void ShowAd(AdTypes type, string zone = null, Action<AdState> onCompleteHandler = null)
			{
				foreach (IAds module in GetModules())
				{
					if (type.Has(module.Type))
					{
						module.ShowAd(zone, onCompleteHandler);
					}
				}
			}

			/// <summary>
			/// Gets the <see cref="Norvelia.Ads.Utils"/> modules.
			/// </summary>
			/// <returns>The modules.</returns>
			public static List<IAds> GetModules()
			{
				List<IAds> results = new List<IAds>();

				List<IModule> modules = Norvelia.Core.Client.Modules.Manager.GetModules(Modules.Ads);

				if (modules == null)
				{
					return results;
				}

				foreach (var module in modules)
				{
					results.Add((IAds)module);
				}

				return results;
			}

			/// <summary>
			/// Load modules based on the loaded settings.
			/// </summary>
			public static List<IModule> LoadModules()
			{
				var results = new List<IModule>();

				// Only Unity has a case, so selecting Google finds no module and every call for it
				// does nothing.
				foreach (AdTypes type in Enum.GetValues(typeof(AdTypes)))
				{
					switch (type)
					{
						case AdTypes.Unity:
							results.Add(new UnityAds());
							break;
					}
				}

				return results;
			}
		}
	}
}
