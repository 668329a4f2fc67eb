namespace Norvelia {

	using System;
	using UnityEngine;
	using System.Collections.Generic;

	using Norvelia.Core.Shared.Models;
	using Norvelia.Core.Shared.Models.Client;
	using Client = Norvelia.Core.Client.Modules;

	public static class Manager {

		public enum ServerHosts { Local, Test, QA, Live };

		public enum ValidationOptions { Required, Optional, Unwanted };

		public enum ResponseTypes {
			SUCCESS,
			FAILED_SERVER_ERROR,
			FAILED_BAD_DATA,
			FAILED_INVALID_EMAIL,
			FAILED_INVALID_PASSWORD,
			FAILED_INVALID_USERNAME,
			FAILED_INVALID_USERID,
			FAILED_INVALID_TOKEN,
			FAILED_EXPIRED_TOKEN,
			FAILED_SESSION_EXISTS,
			FAILED_NO_SESSION_EXISTS,
			FAILED_USER_CANCELLED,
			FAILED_CANNOT_REMOVE_LAST_BINDING,
			FAILED_FACEBOOK_LOGIN,
			FAILED_BINDING_EXISTS,
			FAILED_USER_EXISTS,

			FAILED_REQUIRES_ONLINE,
			FAILED_REQUIRES_OFFLINE,
			FAILED_REQUIRES_INITIALIZATION,
			FAILED_NO_SOCKET_ACTIVE,
			FAILED_SOCKET_ACTIVE,
		};

		/// <summary>
		/// Called to initialized the sdk. Repeated calls will trigger the readyHandler immediately.
		/// Modules can support API calls before initialization completes or while offline.
		/// </summary>
		public static void Init(Action readyHandler = null, Action requiresUpdateHandler = null) {
			// A second call during initialization returns without invoking readyHandler, so that
			// caller is never notified and the init sequence does not start twice.
			if (Client.Manager.initializing) {
				Debug.Log("Init failed. Attempting to initialize Norvelia SDK while already initializing.");
				return;
			}
			// Once initialized, the handler runs synchronously, before Init returns.
			if (Initialized) {
				readyHandler?.Invoke();
				return;
			}

			//Attempt to initialize the SDK. Runs asynchronous sequence of tasks.
			Client.Manager.Init(readyHandler, requiresUpdateHandler);
		}

		/// <summary>
		/// Manually connect the socket server to receive sync changes. The server will attempt to automatically 
		/// connect after a login or registration to the account system. Use Disconnect to manually close the socket connection.
		/// </summary>
		public static void Connect() {
			// Before initialization there is no instance, so Connect does nothing and gives no
			// error.
			if (Client.Manager.instance == null) {
				return;
			}

			Client.Manager.instance.Connect();
		}

		/// <summary>
		/// Manually disconnect the socket server. Use Connect to reopen the socket connection.
		/// </summary>
		public static void Disconnect() {
			// Does nothing and gives no error when no instance exists.
			if (Client.Manager.instance == null) {
				return;
			}

			Client.Manager.instance.Disconnect();
		}

		/// <summary>
		/// Non-persistent shutdown of the Norvelia system. Does not disconnect the active session.
		/// Calling this method does not clear user preferences. All services are stopped and class data is erased.
		/// </summary>
		public static void Shutdown(Action completionHandler = null) {
			// The completion handler still runs when there is nothing to shut down, so callers can
			// always rely on it.
			if (Client.Manager.instance == null) {
				completionHandler?.Invoke();
				return;
			}

			Client.Manager.instance.Shutdown(completionHandler);
		}

		/// <summary>
		/// Validates the current state of the account manager without submitting a request.
		/// </summary>
		public static ResponseTypes Validate(ValidationOptions onlineStatus = ValidationOptions.Optional,
			ValidationOptions authenticationStatus = ValidationOptions.Optional, ValidationOptions connectionStatus = ValidationOptions.Optional) {
			// Initialization is checked first, so every other check is skipped and
			// FAILED_REQUIRES_INITIALIZATION wins over all other results.
			if (!Initialized) {
				Debug.LogErrorFormat("You must first call Norvelia.Manager.Init() before making any other calls");
				return ResponseTypes.FAILED_REQUIRES_INITIALIZATION;
			}

			// Checks run in the order online, authentication, connection, and only the first
			// failure is returned. Optional matches no case and never fails.
			switch (onlineStatus) {
				case ValidationOptions.Required:
					if (!Online) {
						Debug.LogErrorFormat("All online requests will fail while offline.");
						return ResponseTypes.FAILED_REQUIRES_ONLINE;
					}
					break;
				case ValidationOptions.Unwanted:
					if (Online) {
						Debug.LogErrorFormat("All offline-only requests will fail while online.");
						return ResponseTypes.FAILED_REQUIRES_OFFLINE;
					}
					break;
			}

			// Authenticated is false whenever the system is offline, so requiring authentication
			// also requires being online.
			switch (authenticationStatus) {
				case ValidationOptions.Required:
					if (!Authenticated) {
						Debug.LogErrorFormat("This action requires account authentication. Please login first.");
						return ResponseTypes.FAILED_NO_SESSION_EXISTS;
					}
					break;
				case ValidationOptions.Unwanted:
					if (Authenticated) {
						Debug.LogErrorFormat("This action requires no session to be active. Please logout first.");
						return ResponseTypes.FAILED_SESSION_EXISTS;
					}
					break;
			}

			// Connected needs both the client socket flag and the module flag to be true.
			switch (connectionStatus) {
				case ValidationOptions.Required:
					if (!Connected) {
						Debug.LogErrorFormat("This action requires a direct connection to the socket server. Please connect first.");
						return ResponseTypes.FAILED_NO_SOCKET_ACTIVE;
					}
					break;
				case ValidationOptions.Unwanted:
					if (Connected) {
						Debug.LogErrorFormat("This action requires that no socket connection be active. Please disconnect first.");
						return ResponseTypes.FAILED_SOCKET_ACTIVE;
					}
					break;
			}

			return ResponseTypes.SUCCESS;
		}

		/// <summary>
		/// Returns true when the system is fully initialized. Includes connection to Account, Analytic and Asset services.
		/// </summary>
		public static bool Initialized {
			get { return Client.Manager.initialized; }
		}

		/// <summary>
		/// Returns true when the system is online and available for use.
		/// </summary>
		public static bool Online {
			get { return Client.Manager.online; }
		}

		/// <summary>
		/// Returns true when the system is online and a valid account is logged in.
		/// </summary>
		public static bool Authenticated {
			get {
				// A leftover active session is not reported while the system is uninitialized or
				// offline.
				if (!Initialized) {
					return false;
				}
				if (!Online) {
					return false;
				}
				return Client.Manager.activeSession != null;
			}
		}

		/// <summary>
		/// Returns true when this instance has an active socket connection to the socket server.
		/// </summary>
		public static bool Connected {
			get {
				// Returns false instead of throwing when no instance or client exists yet.
				if (Client.Manager.instance == null) {
					return false;
				}

				if (Client.Manager.instance.client == null) {
					return false;
				}

				// The client socket and the module's own connected flag can disagree, and both
				// must be true.
				return Client.Manager.instance.client.isConnected && Client.Manager.connected;
			}
		}

		/// <summary>
		/// Returns the current user session when the system is online and a user is logged in. Returns null when the conditions are not met.
		/// </summary>
		public static SessionModel GetSession() {
			// Returns null under the same conditions that make Authenticated false, so callers
			// must null-check the result.
			if (!Initialized) {
				Debug.LogFormat("GetSession failed because Manager is not yet initialized.");
				return null;
			}
			if (!Online) {
				Debug.LogFormat("GetSession failed because Manager is not online.");
				return null;
			}
			return Client.Manager.activeSession;
		}

		#region Events

		public static event System.Action OnClientConnected;
		public static event System.Action OnClientDisconnected;
		public static event System.Action OnClientUpdated;
		public static event System.Action OnStatusUpdated;

		#endregion

		#region Internal

		/// <summary>
		/// Entry points for the core modules to raise the public events.
		/// </summary>
		public static class Internal {

			public static void ClientConnected() {
				// The null check avoids a NullReferenceException when nothing has subscribed.
				if (OnClientConnected != null) {
					OnClientConnected.Invoke();
				}
			}

			public static void ClientDisconnected() {
				if (OnClientDisconnected != null) {
					OnClientDisconnected.Invoke();
				}
			}

			public static void ClientUpdated() {
				if (OnClientUpdated != null) {
					OnClientUpdated.Invoke();
				}
			}

			public static void StatusUpdated() {
				if (OnStatusUpdated != null) {
					OnStatusUpdated.Invoke();
				}
			}
		}

		#endregion

		/// <summary>
		///  Retrieves a list of the required modules based on the type that are available to use, only one module of each type is available at one time
		/// <param name="type">See <see cref="Client.Modules"/> for supported list of modules</param>
		/// <returns>List of modules that <see cref="IModule"/></returns>
		/// </summary>
		public static List<Client.IModule> GetModules(Client.Modules type) {

			// Returns null when the modules fail to load, and never an empty list, so callers must
			// null-check.
			List<Norvelia.Core.Client.Modules.IModule> modules = Client.Manager.GetModules(type);
			if (modules == null) {
				Debug.LogErrorFormat("Failed to load Norvelia.[{0}] Module", type);
				return null;
			}
			return modules;
		}

	}
}
