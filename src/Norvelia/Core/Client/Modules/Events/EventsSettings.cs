namespace Norvelia.Core.Client.Modules.Events
{
	/// <summary>
	/// Two notification flags on top of the shared module fields.
	/// </summary>
	public class EventsSettings : ModuleSettings 
	{
		/// <summary>
		/// The cancel pending notifications on startup.
		/// </summary>
		public bool CancelPendingNotificationsOnStartup;

		/// <summary>
		/// The cache all notifications.
		/// </summary>
		public bool CacheAllNotifications;
	}
}
