namespace Norvelia.Core.Client {
	using UnityEngine;
	using Utilities;

	public static class IPv6Detection {

		/// <summary>
		/// Returns the best IP support for the app's current environment. Includes 
		/// support for IPv6 when available on devices that support it.
		/// </summary>
		/// <value>The detected IP support of the current network.</value>
		public static IPv6SupportType Result { get; set; }

		/// <summary>
		/// Returns true when device ip test is complete
		/// </summary>
		/// <value><c>true</c>when IsComplete; otherwise, <c>false</c>.</value>
		public static bool IsComplete { get; set; }

		/// <summary>
		/// Determines the current device IP version to connect over. Includes support for IPv6 over IPv4
		/// when supported by the network.
		/// </summary>
		[RuntimeInitializeOnLoadMethod]
		public static void GetCurrentIpVersion() {
			// Starts at None so a failure to create the pings leaves a defined result.
			Result = IPv6SupportType.None;

			try {
				var ipv6Ping = new Ping("2001:4860:4860::8888");
				var ipv4Ping = new Ping("8.8.8.8");
				// Gives both pings three seconds of game time, measured with Time.time.
				float timeout = Time.time + 3f;

				try {
					ThreadedDelegate.ExecuteUpdateLoop(() => {
						// Returning true keeps the delegate polling on later updates while either
						// ping is pending and time remains.
						if (!ipv4Ping.isDone || !ipv6Ping.isDone) {
							if (Time.time < timeout) {
								return true;
							}
						}

						// The timeout result applies only when both pings are still pending. If
						// one finished, the time comparisons below decide.
						if (!ipv4Ping.isDone && !ipv6Ping.isDone && Time.time > timeout) {
							Debug.Log("IPv6Detection timed out");
							Result = IPv6SupportType.None;
							IsComplete = true;
							return false;
						}

						if (ipv6Ping.time > 3 && ipv4Ping.time > 3) {
							Result = IPv6SupportType.IPv4and6;
						}
						else if (ipv6Ping.time > 3 && ipv4Ping.time <= 3) {
							Result = IPv6SupportType.IPv6;
							Debug.Log("IPv4 test failed");
						}

						else if (ipv4Ping.time > 3 && ipv6Ping.time <= 3) {
							Result = IPv6SupportType.IPv4;
							Debug.Log("IPv6 test failed");
						}
						else {
							Result = IPv6SupportType.None;
						}

						Debug.LogFormat("Connection supports: {0}", Result);
						IsComplete = true;
						return false;
					});
				}
				catch {
					Result = IPv6SupportType.None;
					IsComplete = true;
				}
			}
			catch {
				Result = IPv6SupportType.None;
			}
		}
	}
}
