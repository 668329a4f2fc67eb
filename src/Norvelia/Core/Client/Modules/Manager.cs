/*
 * Singleton MonoBehaviour that boots the SDK and holds its shared static state. Init finds or
 * creates the "Norvelia" GameObject, and Unity then runs Start as a coroutine. Start loads the
 * Core settings asset, waits for IPv6 detection and a location attempt, and asks the web server
 * for the application version. After that it loops every 30 seconds, sending a Pulse while a
 * session exists. Web ops are sent as HTTP POSTs and polled through ThreadedDelegate; socket ops
 * go through a JsonTCPClient whose incoming messages update CurrentGroups and notify the Groups
 * module. Modules are loaded lazily per kind and cached in LoadedModules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;
using Norvelia.Core.Client.Utilities;
using Norvelia.Core.Client.TCP;

namespace Norvelia.Core.Client.Modules
{
	public class Manager : MonoBehaviour
	{
		public const string ResourcePath           = "Settings/";
		public const string EditorResourcePath     = "Assets/Norvelia/Resources/";
		public const string EditorDataPath         = "Assets/Norvelia/Resources/Data/";
		public const string EditorSettingsPath     = "Assets/Norvelia/Resources/Settings/";
		public const string EditorAssetPath        = "Assets/Norvelia/Internal/Editor/Images/";


		/// <summary>
		/// Null until Start loads the asset; while it is null, the host getters fall back to the
		/// test endpoints.
		/// </summary>
		public static AppSettings Settings;
		public static System.Action OnReadyHandler;
		public static System.Action RequiresUpdateHandler;

		public static Manager instance;

		/// <summary>
		/// Filled by GetModules with one list per module kind. Shutdown calls OnUnload on every
		/// cached module and leaves the entries in place.
		/// </summary>
		private static Dictionary<Modules, List<IModule>> LoadedModules = new Dictionary<Modules, List<IModule>>();

		public static SessionModel activeSession;
		/// <summary>
		/// Keyed by the op's Instance string. Group_Queued and Group_Joined write entries,
		/// Group_Closed removes them, and member ops edit their Members lists.
		/// </summary>
		public static Dictionary<string, GroupModel> CurrentGroups = new Dictionary<string, GroupModel>();
		
		/// <summary>
		/// Start's version request and the pulses set initializing, initialized and online; server
		/// socket ops set connecting and connected.
		/// </summary>
		public static bool initializing = false;
		public static bool initialized = false;
		public static bool online = false;
		public static bool connecting = false;
		public static bool connected = false;

		public static string groupId = string.Empty;

		/// <summary>
		/// A pair of zeros means no location has been read; see UserLocated.
		/// </summary>
		public static double User_Location_Latitude = 0;
		public static double User_Location_Longitude = 0;

		/// <summary>
		/// Equatorial radius in kilometres, used by HaversineInKM; _d2r converts degrees to
		/// radians.
		/// </summary>
		private double _equatorialEarthRadius = 6378.1370D; 
		private double _d2r = (Math.PI / 180D);

		public JsonTCPClient< SocketOpModel > client;

		/// <summary>
		/// Result of the last pulse, kept so StatusUpdated fires only when the online status flips.
		/// </summary>
		public bool wasOnline = false;

		/// <summary>
		/// First call creates or reuses the "Norvelia" object and stores the handlers; Start later
		/// invokes one of them. Later calls ignore the new update handler and fire readyHandler at
		/// once.
		/// </summary>
		public static void Init( Action readyHandler, Action requiresUpdateHandler )
		{
			// A null instance marks the first call; the handlers are stored for Start's version
			// check instead of being called now.
			if ( instance == null )
			{
				OnReadyHandler = readyHandler;
				RequiresUpdateHandler = requiresUpdateHandler;

				var host = GameObject.Find( "Norvelia" );

				if ( host == null )
				{
					host = new GameObject( "Norvelia" );
				}

				// Reuses a Manager already on the found object instead of adding a second
				// component.
				instance = host.GetComponent< Manager >();

				if ( instance == null )
				{
					instance = host.AddComponent< Manager >();
				}
			}
			else
			{
				// Fires even if Start is still waiting for the version response, because instance
				// is set as soon as the component is added.
				if ( readyHandler != null )
				{
					readyHandler();
				}
			}
		}

		void Awake()
		{
			// Keeps the host object and its endless coroutine alive across scene loads.
			DontDestroyOnLoad( this.gameObject );
		}

		IEnumerator Start()
		{
			initializing = true;

			// Loads Resources/Settings/Core. Without it Start stops, initialized stays false, and
			// neither handler is called.
			Settings = ( AppSettings ) Resources.Load( ResourcePath + "Core", typeof( AppSettings ) );

			if ( Settings == null )
			{
				Debug.LogError( "Cannot find Norvelia Settings. Please setup by selecting Norvelia -> Settings in the Unity Editor." );
				yield break;
			}

			Debug.LogFormat( "Initializing Norvelia SDK for GameId [{0}]:", Settings.ApplicationId );

			// The Live hosts depend on IPv6Detection.Result, so no request is sent before
			// detection completes.
			while ( !IPv6Detection.IsComplete )
			{
				yield return null;
			}

			yield return null;

			// The location attempt comes before the first request and can wait up to about 20
			// seconds for location services.
			yield return StartCoroutine( GetLocation_Routine() );

			Debug.LogFormat( "Requesting Version Info..." );

			Core.Shared.Models.Client.OpModel op = new Core.Shared.Models.Client.OpModel();
			op.Action = "Application_Get_Version";
			op.ApplicationId = Settings.ApplicationId;
			op.OrganizationId = Settings.OrganizationId;

			SendWebOp( op, ( success, result ) =>
			{
				online = success;
				initialized = true;
				initializing = false;

				Debug.LogFormat( "Connection Response Received: Type [{0}] Application Version [{1}] Online [{2}]:", 
								 IPv6Detection.Result.ToString(), 
				                 result,
				                 online.ToString() );

				// The response body is parsed as an int only on success. For example, with local
				// version 3, a result of "4" calls RequiresUpdateHandler. A result of "3", or a
				// failed request, calls OnReadyHandler, so startup still proceeds offline.
				if ( success && Settings.ApplicationVersion < Convert.ToInt32( result ) )
				{
					if ( RequiresUpdateHandler != null )
					{
						RequiresUpdateHandler();
					}
				}
				else
				{
					if ( OnReadyHandler != null )
					{
						OnReadyHandler();
					}
				}
			} );

			// Runs for the object's lifetime: ClientUpdated is raised every 30 seconds, starting
			// before the version response arrives. A Pulse is sent only while activeSession is
			// set.
			do
			{
				Norvelia.Manager.Internal.ClientUpdated();

				if ( activeSession != null )
				{
					op = new Core.Shared.Models.Client.OpModel();
					op.Action = "Pulse";
					op.ApplicationId = Settings.ApplicationId;
					op.OrganizationId = Settings.OrganizationId;

					SendWebOp( op, ( success, result ) =>
					{
						online = success;

						// For example, one success followed by three failed pulses raises
						// StatusUpdated twice: once when online first becomes true, once on the
						// first failure.
						if ( success != wasOnline )
						{
							wasOnline = success;
							Norvelia.Manager.Internal.StatusUpdated();
						}
					} );
				}

				yield return new WaitForSeconds( 30.0f );

			} while ( true );
		}

		void OnDestroy()
		{
			//Logout
			if ( online && activeSession != null )
			{
				// The null passes no response callback; logout is attempted only with a live
				// session while online.
				Norvelia.Accounts.Logout( null );
				activeSession = null;
			}
		}

		public void Shutdown( Action onShutdownHandler )
		{
			// Modules are unloaded before the socket is closed. Destroy takes effect at the end of
			// the frame, so the flags below are already reset when OnDestroy runs.
			foreach ( List< IModule > modules in LoadedModules.Values )
			{
				foreach ( IModule module in modules )
				{
					module.OnUnload();
				}
			}

			if ( connected )
			{
				Disconnect();
			}

			Destroy( this.gameObject );

			initialized = false;
			online = false;

			if ( onShutdownHandler != null )
			{
				onShutdownHandler();
			}
		}

		void Update()
		{
			// client stays null until Connect is called, so nothing is pumped before then.
			if( client != null )
			{
				client.Update();
			}
		}

		public void Connect()
		{
			// connecting blocks a second client while a connect is pending. Only a Connected or
			// Disconnected op from the server clears it.
			if ( connected || connecting )
			{
				return;
			}

			connecting = true;

			// The host string must be "name:port"; a value without a colon fails at hostAndPort[1].
			string[] hostAndPort = GetTCPServerHost().Split( ':' );

			Debug.LogFormat( "Connecting to server [{0}]", hostAndPort[ 0 ] );

			// Each Connect builds a new client and wires every handler before connecting, so early
			// events reach them.
			client = new JsonTCPClient< SocketOpModel >();
			client.OnConnected += OnConnected;
			client.OnDebugMessage += Debug.Log;
			client.OnError += Debug.LogException;
			client.OnMessageRecieved += OnMessageReceived;

			client.Connect( hostAndPort[ 0 ], Convert.ToInt32( hostAndPort[ 1 ] ) );
		}

		public void Disconnect()
		{
			if ( !connected )
			{
				return;
			}

			// Cleared locally at once; a later Disconnected op from the server would clear it
			// again.
			connected = false;

			client.Disconnect();
		}

		private void OnConnected()
		{
			Debug.LogFormat( "Connected to server!" );
		}

		private void OnMessageReceived( SocketOpModel op )
		{
			// op.Action is a number cast to SocketResponses. Every op is logged, and values
			// without a case below are otherwise ignored.
			Debug.LogFormat( "Op Received: Action [{0}] Data [{1}]", ( (Core.Shared.Models.SocketResponses) op.Action ).ToString(), op.Data );

			switch ( (Core.Shared.Models.SocketResponses) op.Action )
			{
				case Core.Shared.Models.SocketResponses.Connected:
				{
					// Only this server op marks the socket connected; the client's OnConnected
					// callback just logs.
					connected = true;
					connecting = false;

					Norvelia.Manager.Internal.ClientConnected();
				}
				break;

				case Core.Shared.Models.SocketResponses.Disconnected:
				{
					connected = false;
					connecting = false;

					Norvelia.Manager.Internal.ClientDisconnected();
				}
				break;

				case Core.Shared.Models.SocketResponses.Group_Queued:
				{
					var group = Deserialize< GroupModel >( op.Data );

					if( group != null )
					{
						// A repeated Instance replaces the stored group with the newly received
						// one.
						if ( CurrentGroups.ContainsKey( op.Instance ) )
						{
							CurrentGroups[ op.Instance ] = group;
						}
						else
						{
							CurrentGroups.Add( op.Instance, group );
						}

						Groups.Internal.GroupQueued( op.Instance );
					}
					else
					{
						Debug.LogErrorFormat( "Group_Queued op failed to deserialize correctly." );
					}
				}
				break;

				case Core.Shared.Models.SocketResponses.Group_Joined:
				{
					var group = Deserialize< GroupModel >( op.Data );

					if( group != null )
					{
						if ( CurrentGroups.ContainsKey( op.Instance ) )
						{
							CurrentGroups[ op.Instance ] = group;
						}
						else
						{
							CurrentGroups.Add( op.Instance, group );
						}

						Groups.Internal.GroupJoined( op.Instance );
					}
					else
					{
						Debug.LogErrorFormat( "Group_Joined op failed to deserialize correctly." );
					}
				}
				break;

				case Core.Shared.Models.SocketResponses.Group_Closed:
				{
					// An unknown Instance still raises GroupClosed.
					if ( CurrentGroups.ContainsKey( op.Instance ) )
					{
						CurrentGroups.Remove( op.Instance );
					}

					Groups.Internal.GroupClosed( op.Instance );
				}
				break;

				case Core.Shared.Models.SocketResponses.Group_Message_Received:
				{
					Groups.Internal.GroupMessageReceived( op.Instance, op.UserId, op.Data );
				}
				break;

				case Core.Shared.Models.SocketResponses.Member_Entered:
				{
					var member = Deserialize< MemberModel >( op.Data );

					if ( member != null )
					{
						// The member is appended with no duplicate check, and the event passes
						// op.UserId rather than an id from the deserialized member.
						if ( CurrentGroups.ContainsKey( op.Instance ) && CurrentGroups[ op.Instance ] != null )
						{
							CurrentGroups[ op.Instance ].Members.Add( member );

							Groups.Internal.GroupMemberEntered( op.Instance, op.UserId );
						}
						else
						{
							Debug.LogErrorFormat( "Member_Entered op failed because target group does not exist." );
						}
					}
					else
					{
						Debug.LogErrorFormat( "Member_Entered op failed to deserialize correctly." );
					}
				}
				break;

				case Core.Shared.Models.SocketResponses.Member_Exited:
				{
					if ( CurrentGroups.ContainsKey( op.Instance ) && CurrentGroups[ op.Instance ] != null )
					{
						// Removes every member whose Id equals op.UserId. GroupMemberExited fires
						// only if at least one was removed.
						if ( CurrentGroups[ op.Instance ].Members.RemoveAll( ( MemberModel m ) => { return m.Id == op.UserId; } ) > 0 )
						{
							Groups.Internal.GroupMemberExited( op.Instance, op.UserId );
						}
						else
						{
							Debug.LogErrorFormat( "Member_Exited op failed because target member does not exist." );
						}
					}
					else
					{
						Debug.LogErrorFormat( "Member_Exited op failed because target group does not exist." );
					}
				}
				break;
			}
		}

		/// <summary>
		/// Sends the web op.
		/// </summary>
		/// <param name="op">Op.</param>
		/// <param name="responseHandler">Response handler.</param>
		public static void SendWebOp( OpModel op, Action< bool, string > responseHandler )
		{
			if ( op == null )
			{
				Debug.LogError( "Op failed. Op is null." );

				if ( responseHandler != null )
				{
					responseHandler( false, "Op failed. Op is null." );
				}

				return;
			}

			// The POST body is the op's JSON text, sent to the host chosen from Settings.Server.
			var request = UnityWebRequest.Post( GetWebServerHost(), Serialize( op ) );

			request.Send();

			// The delegate returns true while the request is still running, and false once the
			// handler has run and the request is disposed.
			ThreadedDelegate.ExecuteUpdateLoop( () =>
			{
				if ( request == null || !request.isDone )
				{
					return true;
				}

				if ( request.responseCode != 200 )
				{
					// Clearing activeSession also stops the Pulse ops in Start's loop.
					if ( request.responseCode == 403 ) //Forbidden, client is no longer authenticated; clear session
					{
						Debug.LogErrorFormat( "Op [{0}] was forbidden. Clearing user session.", op.Action );

						activeSession = null;
					}

					Debug.LogErrorFormat( "Op [{0}] failed. Response(Code) [{1}]", op.Action, request.responseCode );

					if ( responseHandler != null )
					{
						responseHandler( false, request.responseCode.ToString() );
					}
				}
				else
				{
					if ( responseHandler != null )
					{
						// On a 200 the body text is passed on, or an empty string if there is
						// none; for the version op this is the number Start compares.
						responseHandler( true, ( request.downloadHandler == null || request.downloadHandler.text == null ) ? string.Empty : request.downloadHandler.text );
					}
				}

				request.Dispose();

				return false;
			} );
		}

		/// <summary>
		/// Sends the socket op.
		/// </summary>
		/// <param name="op">Op.</param>
		public static void SendSocketOp( SocketOpModel op )
		{
			// Returns silently when Init has never run.
			if ( instance == null )
			{
				return;
			}

			if ( !Norvelia.Manager.Connected )
			{
				Debug.LogErrorFormat( "Unable to send Op [{0}] because you are not connected. Please call Init() and Connect() before attempting to send SocketOps.", op.Action.ToString() );

				return;
			}

			instance.client.SendMessage( op );
		}

		/// <summary>
		/// Serialize the specified data.
		/// </summary>
		/// <returns>The serialize.</returns>
		/// <param name="data">Data.</param>
		public static string Serialize( object data )
		{
			return JsonConvert.SerializeObject( data );
		}

		/// <summary>
		/// Deserialize the specified data.
		/// </summary>
		/// <returns>The deserialize.</returns>
		/// <param name="data">Data.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static T Deserialize< T >( string data )
		{
			return JsonConvert.DeserializeObject< T >( data );
		}

		/// <summary>
		/// Deserialize the specified data.
		/// </summary>
		/// <returns>The deserialize.</returns>
		/// <param name="data">Data.</param>
		/// <param name="type">Type.</param>
		public static object Deserialize( string data, Type type )
		{
			return JsonConvert.DeserializeObject( data, type );
		}

		/// <summary>
		/// Gets the modules.
		/// </summary>
		/// <returns>The modules.</returns>
		/// <param name="module">Module.</param>
		public static List< IModule > GetModules( Modules module )
		{
			// Each kind is loaded and given OnLoad once; later calls return the cached list.
			if( !LoadedModules.ContainsKey( module ) )
			{
				switch ( module )
				{
					case Modules.Accounts:
					{
						LoadedModules.Add( module, Norvelia.Accounts.Utils.LoadModules() );
					}
					break;

					case Modules.Ads:
					{
						LoadedModules.Add( module, Norvelia.Ads.Utils.LoadModules() );
					}
					break;

					case Modules.Analytics:
					{
						LoadedModules.Add( module, Norvelia.Analytics.Utils.LoadModules() );
					}
					break;

					case Modules.Data:
					{
						LoadedModules.Add( module, Norvelia.Data.Utils.LoadModules() );
					}
					break;

					case Modules.Events:
					{
						LoadedModules.Add( module, Norvelia.Events.Utils.LoadModules() );
					}
					break;
				}

				// A kind with no case adds nothing, so it falls through to the error log and
				// returns null.
				if ( LoadedModules.ContainsKey( module ) )
				{
					foreach ( IModule loadedModule in LoadedModules[ module ] )
					{
						loadedModule.OnLoad();
					}	
				}
			}

			if ( LoadedModules.ContainsKey( module ) )
			{
				return LoadedModules[ module ];
			}

			Debug.LogErrorFormat( "Failed to load Norvelia modules of type [{0}]", module.ToString() );

			return null;
		}

		/// <summary>
		/// Gets the platform.
		/// </summary>
		/// <returns>The platform.</returns>
		public static UserPlatform GetPlatform()
		{
			return UserPlatform.Unity;
		}

		/// <summary>
		/// Gets the web server host.
		/// </summary>
		/// <returns>The web server host.</returns>
		public static string GetWebServerHost()
		{
			if ( Settings == null )
			{
				Debug.LogError( "Unable to retrieve Web Server Host. Core Settings is null. Default to Test" );

				return "https://api-test.sdk-service.example/api/web/C2S";
			}

			return GetWebServerHost( Settings.Server );
		}

		/// <summary>
		/// Gets the web server host.
		/// </summary>
		/// <returns>The web server host.</returns>
		/// <param name="host">Host.</param>
		public static string GetWebServerHost( Norvelia.Manager.ServerHosts host )
		{
			switch( host )
			{
				case Norvelia.Manager.ServerHosts.Local:
				{
					return "http://127.0.0.1:80/api/web/C2S";
				}
				case Norvelia.Manager.ServerHosts.QA:
				{
					return "https://api-qa.sdk-service.example/api/web/C2S";
				}
				case Norvelia.Manager.ServerHosts.Live:
				{
					// Live picks the IPv6 endpoint when detection reports IPv6 or dual stack,
					// otherwise the IPv4 host.
					if ( IPv6Detection.Result == IPv6SupportType.IPv4and6 || IPv6Detection.Result == IPv6SupportType.IPv6 )
					{
						return "https://ipv6.sdk-service.example:15000/api/web/C2S";
					} 
					else
					{
						return "https://api-live.sdk-service.example/api/web/C2S";
					}
				}
			}

			// Any host value without a case falls back to the test endpoint.
			return "https://api-test.sdk-service.example/api/web/C2S";
		}

		/// <summary>
		/// Gets the TCP server host.
		/// </summary>
		/// <returns>The TCP server host.</returns>
		public static string GetTCPServerHost()
		{
			if ( Settings == null )
			{
				Debug.LogError( "Unable to retrieve TCP Server Host. Core Settings is null. Default to Test" );

				// Every TCP host string has the "name:port" form that Connect splits on the colon.
				return "tcp-test.sdk-service.example:11500";
			}

			return GetTCPServerHost( Settings.Server );
		}

		/// <summary>
		/// Gets the TCP server host.
		/// </summary>
		/// <returns>The TCP server host.</returns>
		/// <param name="host">Host.</param>
		public static string GetTCPServerHost( Norvelia.Manager.ServerHosts host )
		{
			switch( host )
			{
				case Norvelia.Manager.ServerHosts.Local:
				{
					return "localhost:11500";
				}
				case Norvelia.Manager.ServerHosts.QA:
				{
					return "tcp-qa.sdk-service.example:11500";
				}
				case Norvelia.Manager.ServerHosts.Live:
				{
					if ( IPv6Detection.Result == IPv6SupportType.IPv4and6 || IPv6Detection.Result == IPv6SupportType.IPv6 )
					{
						return "ipv6.sdk-service.example:11500";
					} 
					else
					{
						return "tcp-live.sdk-service.example:11500";
					}
				}
			}

			return "tcp-test.sdk-service.example:11500";
		}

		public static bool UserLocated
		{
			get
			{
				// A reading of exactly latitude 0 and longitude 0 also counts as not located.
				return User_Location_Latitude != 0 || User_Location_Longitude != 0;     
			}
		}

		/// <summary>
		/// Gets the location from the device user was on. Use on order retrieve location data from device-specific location services.
		/// </summary>
		public static void GetLocation()
		{
			if ( instance == null )
			{
				return;
			}

			instance.StartCoroutine( instance.GetLocation_Routine() );
		}

		IEnumerator GetLocation_Routine()
		{
			// Leaves both coordinates unchanged when the user has disabled location.
			if (!Input.location.isEnabledByUser)
			{
				Debug.Log( "Unable to determine device location. Service not enabled." );

				yield break;
			}

			switch( Input.location.status )
			{
				// If the service is already initializing, the routine exits without waiting or
				// reading data.
				case LocationServiceStatus.Initializing:
				{
					yield break;
				}
				case LocationServiceStatus.Running:
				{
					break;
				}
				default:
				{
					// Asks for 1 m accuracy and a 1 m update distance, then polls once a second
					// for up to 20 seconds.
					Input.location.Start( 1f, 1f );
					
					int service_timeout = 20;
					
					while (Input.location.status == LocationServiceStatus.Initializing && service_timeout > 0)
					{
						yield return new WaitForSeconds(1);
						service_timeout--;
					}
					
					if (service_timeout < 1)
					{
						Debug.Log( "Unable to determine device location. Timed out" );
						
						yield break;
					}
					
					//Check if user location did not locate
					if (Input.location.status == LocationServiceStatus.Failed)
					{
						Debug.Log( "Unable to determine device location. Status returned Failed." );

						yield break;
					}

					break;
				}
			}

			// The Running case reaches here directly and reads the last data without starting the
			// service.
			LocationInfo location = Input.location.lastData;

			User_Location_Latitude = location.latitude;
			User_Location_Longitude = Input.location.lastData.longitude;

			Debug.LogFormat( "User Location found: [{0} , {1}]", User_Location_Latitude, User_Location_Longitude );

			yield return null;

			// The service is stopped one frame later, including when it was already running before
			// this routine.
			Input.location.Stop();
		}
		
		/// <summary>
		/// Haversine distance in meters between 2 coordinates
		/// </summary>
		/// <returns>The in m.</returns>
		private int HaversineInM( double lat1, double long1, double lat2, double long2 )
		{
			// The cast truncates; for example, 1.2349 km becomes 1234 m.
			return ( int )( 1000D * HaversineInKM( lat1, long1, lat2, long2 ) );
		}

		private double HaversineInKM( double lat1, double long1, double lat2, double long2 )
		{
			// Example: (0,0) to (0,1) gives dlong of about 0.0174533 rad and a of about 7.615e-5.
			// c is then about 0.0174533, so the result is about 111.32 km.
			double dlong = ( long2 - long1 ) * _d2r;
			double dlat = ( lat2 - lat1 ) * _d2r;
			
			double a = Math.Pow( Math.Sin( dlat / 2D ), 2D ) + Math.Cos( lat1 * _d2r ) * Math.Cos( lat2 * _d2r ) * Math.Pow( Math.Sin( dlong / 2D ), 2D );
			double c = 2D * Math.Atan2( Math.Sqrt( a ), Math.Sqrt( 1D - a ) );
			
			return _equatorialEarthRadius * c;
		}
	}
}
