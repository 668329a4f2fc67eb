// Stand-in for the WebSocket wrapper of Unity's WebSocket sample, used only by AsyncWebClient (nothing starts one at runtime): a small client over System.Net.WebSockets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;

public class WebSocket
{
	private readonly Uri url;
	private readonly ClientWebSocket socket = new ClientWebSocket();
	private readonly Queue< byte[] > received = new Queue< byte[] >();

	public WebSocket( Uri url )
	{
		this.url = url;
	}

	public bool Connected
	{
		get { return socket.State == WebSocketState.Open; }
	}

	/// <summary>
	/// The last failure, or null.
	/// </summary>
	public string error { get; private set; }

	/// <summary>
	/// A coroutine that ends once the connection is open or has failed; messages are then read on
	/// a background task.
	/// </summary>
	public IEnumerator Connect()
	{
		var connect = socket.ConnectAsync( url, CancellationToken.None );

		while ( !connect.IsCompleted )
		{
			yield return null;
		}

		if ( connect.Exception != null )
		{
			error = connect.Exception.GetBaseException().Message;
			yield break;
		}

		ReceiveLoop();
	}

	public void Send( byte[] buffer )
	{
		socket.SendAsync( new ArraySegment< byte >( buffer ), WebSocketMessageType.Binary, true, CancellationToken.None ).Wait();
	}

	/// <summary>
	/// The oldest received message as UTF-8 text, or null when none is waiting.
	/// </summary>
	public string RecvString()
	{
		lock ( received )
		{
			return received.Count > 0 ? Encoding.UTF8.GetString( received.Dequeue() ) : null;
		}
	}

	public void Close()
	{
		if ( socket.State == WebSocketState.Open )
		{
			socket.CloseOutputAsync( WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None );
		}
	}

	private async void ReceiveLoop()
	{
		var buffer = new byte[ 4096 ];

		try
		{
			while ( socket.State == WebSocketState.Open )
			{
				using ( var message = new MemoryStream() )
				{
					WebSocketReceiveResult result;

					do
					{
						result = await socket.ReceiveAsync( new ArraySegment< byte >( buffer ), CancellationToken.None );
						message.Write( buffer, 0, result.Count );
					} while ( !result.EndOfMessage );

					if ( result.MessageType == WebSocketMessageType.Close )
					{
						break;
					}

					lock ( received )
					{
						received.Enqueue( message.ToArray() );
					}
				}
			}
		}
		catch ( Exception e )
		{
			error = e.Message;
		}
	}
}
