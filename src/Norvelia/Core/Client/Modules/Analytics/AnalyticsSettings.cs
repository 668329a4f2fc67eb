namespace Norvelia.Core.Client.Modules.Analytics
{
	/// <summary>
	/// Flags for each analytics backend plus a tracking id for one of them.
	/// </summary>
	public class AnalyticsSettings : ModuleSettings
	{
		/// <summary>
		/// The debug mode.
		/// </summary>
		public bool DebugMode;

		/// <summary>
		/// The unity analytics enabled.
		/// </summary>
		public bool UnityAnalyticsEnabled;

		/// <summary>The google analytics enabled.</summary>
		public bool GoogleAnalyticsEnabled;

		/// <summary>
		/// The google analytics tracking id.
		/// </summary>
		public string GoogleTrackingId;
	}
}
