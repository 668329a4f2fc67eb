// Stand-in for the Universal Analytics (Google Analytics) client: each hit is logged through Debug.Log and none is sent.
using UnityEngine;

namespace Norvelia.Core.Client.Modules.Analytics.Google
{
	public static class UniversalAnalytics
	{
		public static bool initialized;

		public static bool logToConsole;

		public static string userId;

		private static string trackingId, appName, appVersion;

		/// <summary>
		/// "start" or "end" for the next hit's session control, else null.
		/// </summary>
		private static string nextSessionControl;

		public static void Initialize( string trackingID, string appName, string appVersion, string clientID = null, bool anonymizeIP = false )
		{
			trackingId = trackingID;
			UniversalAnalytics.appName = appName;
			UniversalAnalytics.appVersion = appVersion;
			initialized = true;
		}

		public static void StartSessionOnNextHit()
		{
			nextSessionControl = "start";
		}

		public static void EndSessionOnNextHit()
		{
			nextSessionControl = "end";
		}

		public static void LogScreenView( string screenName )
		{
			Hit( "screenview", "cd={0}", screenName );
		}

		public static void LogEvent( string category, string action, int value )
		{
			LogEvent( category, action, null, value );
		}

		public static void LogEvent( string category, string action, string label, int value )
		{
			Hit( "event", "ec={0} ea={1} el={2} ev={3}", category, action, label, value );
		}

		public static void LogTransaction( string transactionId, string affiliation, string itemName, string itemCode, string itemCategory, double price, string currencyCode )
		{
			Hit( "transaction", "ti={0} ta={1} in={2} ic={3} iv={4} ip={5} cu={6}", transactionId, affiliation, itemName, itemCode, itemCategory, price, currencyCode );
		}

		public static void LogException( string description, bool isFatal )
		{
			Hit( "exception", "exd={0} exf={1}", description, isFatal );
		}

		private static void Hit( string type, string format, params object[] args )
		{
			Debug.LogFormat( "UniversalAnalytics (stand-in, not sent): tid={0} an={1} av={2} uid={3} sc={4} t={5} {6}",
			                 trackingId, appName, appVersion, userId, nextSessionControl, type, string.Format( format, args ) );

			nextSessionControl = null;
		}
	}
}
