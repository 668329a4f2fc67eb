/*
 * Base asynchronous socket client whose I/O hooks (Start, SendData, OnEndConnect, OnEndWrite,
 * OnEndRecieve) are empty here. Connection state lives in mState. Update compares it with
 * mPreviousState and raises OnConnected or OnDisconnected once per change, then drains
 * incomingMessageQueue into OnMessage. Callbacks therefore fire only on the thread that calls
 * Update. ResetEvents installs no-op delegates so every handler can be invoked without null
 * checks.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Norvelia.Core.Client.TCP
{
	using Norvelia.Core.Shared.Utilities;

	public class AsyncClient
	{
		#region Properties

		public bool debugInformation { get; set; }

		public bool isConnected
		{
			get { return mState == ConnectionState.Connected; }
		}

		public ulong sentBytes{ get; set; }

		public ulong recievedBytes{ get; set; }

		public ulong sentMessages{ get; set; }

		public ulong recievedMessages { get; set; }

		public bool messageCallbackInstantly { get; set; }

		public Guid Session { get; set; }

		public Action OnConnected { get; set; }

		public Action OnDisconnected { get; set; }

		public Action< string > OnDebugMessage { get; set; }

		public Action< Exception > OnError { get; set; }

		protected Action< byte[] > OnMessage { get; set; }

		#endregion

		#region Members

		protected TimeSpan localTimeOffset = new TimeSpan();

		protected string hostName;

		protected int port;

		protected bool shuttingDown;

		protected ThreadSafeQueue< byte[] > incomingMessageQueue = new ThreadSafeQueue< byte[] >();

		protected ConnectionState mState = ConnectionState.Disconnected;

		protected ConnectionState mPreviousState = ConnectionState.Disconnected;

		#endregion

		#region Methods

		public AsyncClient()
		{
			this.Session = Guid.Empty;

			this.ResetEvents();
		}

		public virtual void Connect( string host, int port )
		{
			try
			{
				this.hostName = host;

				this.port = port;

				mState = ConnectionState.Connecting;

				Start();
			}
			catch( Exception e )
			{
				// State goes straight from Connecting back to Disconnected. If Update has not run
				// in between, mPreviousState still reads Disconnected and no change is raised.
				OnError( e );

				mState = ConnectionState.Disconnected;
			}
		}

		/// <summary>
		/// Synchronized instance methods lock the object, so Start, Update, Disconnect and
		/// OnEndConnect never run at the same time on one client.
		/// </summary>
		[MethodImpl( MethodImplOptions.Synchronized )]
		public virtual void Start() { }

		[MethodImpl( MethodImplOptions.Synchronized )]
		public virtual void Update()
		{
			if ( mState != mPreviousState )
			{
				mPreviousState = mState;

				this.RaiseStateChanged( this.mState );
			}

			while( this.incomingMessageQueue.CountSafe > 0 )
			{
				byte[] msg = incomingMessageQueue.DequeueSafe();

				try
				{
					// A throwing handler is reported through OnError, and draining continues with
					// the next message.
					OnMessage( msg );
				}
				catch( Exception e )
				{
					RaiseError( e );
				}
			}
		}

		public void ResetEvents()
		{
			this.OnConnected = () => { };

			this.OnDisconnected = () => { };

			this.OnDebugMessage = ( string m ) => { };

			this.OnMessage = ( byte[] m ) => { };

			this.OnError = ( Exception m ) => { };
		}

		public virtual void Stop()
		{
			// Order matters: Update raises OnDisconnected to the current handlers before
			// ResetEvents swaps them for no-ops.
			this.Disconnect();

			this.Update();

			this.ResetEvents();
		}

		[MethodImpl( MethodImplOptions.Synchronized )]
		public virtual void Disconnect()
		{
			// Repeated calls do nothing; shuttingDown is set only on the first transition to
			// Disconnected.
			if ( mState != ConnectionState.Disconnected )
			{
				mState = ConnectionState.Disconnected;

				shuttingDown = true;
			}
		}

		protected virtual void SendMessage( byte[] msg )
		{
			SendData( msg );
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		protected virtual void OnEndConnect( IAsyncResult result ) { }
		
		protected virtual void SendData( byte[] msg ) { }
		
		protected virtual void OnEndWrite ( IAsyncResult result ) { }
		
		protected virtual void OnEndRecieve ( IAsyncResult result ) { }

		protected virtual void RaiseStateChanged( ConnectionState state )
		{
			this.OnDebugMessage( "StateChanged: " + state );

			switch( state )
			{
				case ConnectionState.Connected:
					OnConnected();
					break;

				case ConnectionState.Disconnected:
					OnDisconnected();
					break;
			}
		}

		protected virtual void RaiseError( Exception e )
		{
			OnError( e );
		}

		#endregion
	}
}
