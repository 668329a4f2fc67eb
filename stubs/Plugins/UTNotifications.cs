// Stand-in for the UTNotifications plugin (local notifications): nothing reaches the phone; a posted or scheduled notification is logged as shown when its time comes and then raised to OnNotificationsReceived; the host's tap (HostTapNewest) raises OnNotificationClicked.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
	public class ReceivedNotification
	{
		public string title;
		public string text;
		public int id;
		public IDictionary< string, string > userData;
		public string notificationProfile;
		public int badgeNumber;
	}

	/// <summary>
	/// Lives on its own object that survives scene loads; Update delivers the notifications that are due.
	/// </summary>
	public class Manager : MonoBehaviour
	{
		private static Manager instance;

		private bool willHandleReceivedNotifications;
		private readonly List< KeyValuePair< DateTime, ReceivedNotification > > pending = new List< KeyValuePair< DateTime, ReceivedNotification > >();
		private readonly List< ReceivedNotification > shown = new List< ReceivedNotification >();

		public event Action< IList< ReceivedNotification > > OnNotificationsReceived;

		/// <summary>
		/// Raised when the user taps a shown notification (the host's tap).
		/// </summary>
		public event Action< ReceivedNotification > OnNotificationClicked;

		public static Manager Instance
		{
			get
			{
				if ( instance == null )
				{
					var host = new GameObject( "UTNotificationsManager" );
					DontDestroyOnLoad( host );
					instance = host.AddComponent< Manager >();
				}

				return instance;
			}
		}

		/// <summary>
		/// Only with willHandleReceivedNotifications are notifications raised to OnNotificationsReceived.
		/// The ids come with each call here, so startId and incrementalId change nothing.
		/// </summary>
		public bool Initialize( bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false )
		{
			this.willHandleReceivedNotifications = willHandleReceivedNotifications;

			return true;
		}

		public void PostLocalNotification( string title, string text, int id, IDictionary< string, string > userData = null, string notificationProfile = null, int badgeNumber = -1 )
		{
			ScheduleNotification( DateTime.Now, title, text, id, userData, notificationProfile, badgeNumber );
		}

		public void ScheduleNotification( DateTime triggerDateTime, string title, string text, int id, IDictionary< string, string > userData = null, string notificationProfile = null, int badgeNumber = -1 )
		{
			pending.Add( new KeyValuePair< DateTime, ReceivedNotification >( triggerDateTime, new ReceivedNotification
			{
				title               = title,
				text                = text,
				id                  = id,
				userData            = userData ?? new Dictionary< string, string >(),
				notificationProfile = notificationProfile,
				badgeNumber         = badgeNumber
			} ) );
		}

		public void CancelAllNotifications()
		{
			pending.Clear();
			shown.Clear();
		}

		/// <summary>
		/// The host's tap on the newest notification shown; a tapped one is gone. False when none is shown.
		/// </summary>
		public static bool HostTapNewest()
		{
			if ( instance == null || instance.shown.Count == 0 )
			{
				return false;
			}

			var tapped = instance.shown[ instance.shown.Count - 1 ];
			instance.shown.Remove( tapped );

			if ( instance.OnNotificationClicked != null )
			{
				instance.OnNotificationClicked( tapped );
			}

			return true;
		}

		void Update()
		{
			var received = new List< ReceivedNotification >();

			for ( int i = 0; i < pending.Count; i++ )
			{
				if ( pending[ i ].Key <= DateTime.Now )
				{
					received.Add( pending[ i ].Value );
					pending.RemoveAt( i-- );
				}
			}

			foreach ( var notification in received )
			{
				Debug.LogFormat( "UTNotifications (stand-in): notification [{0}] shown: {1} - {2}", notification.id, notification.title, notification.text );
				shown.Add( notification );
			}

			if ( received.Count > 0 && willHandleReceivedNotifications && OnNotificationsReceived != null )
			{
				OnNotificationsReceived( received );
			}
		}
	}
}
