/*
 * Connects to a WebSocket endpoint built from hostName on port 8080 and drives the connection from
 * a per-frame update loop registered with ThreadedDelegate. Each received text message is
 * forwarded to OnMessage as UTF-8 bytes. Start must run first, because it sets the state the loop
 * reads. Disconnect ends the loop by moving that state to Disconnected, and outgoing data is
 * length-prefixed before sending.
 */
using System;
using Norvelia.Core.Shared.Utilities;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine;
using Norvelia.Core.Client.Utilities;

namespace Norvelia.Core.Client.TCP {
  public class AsyncWebClient : AsyncClient {
    protected WebSocket mClient = null;
    protected byte[] recieveBuffer = null;
    protected byte[] previousRecieveBuffer = null;
    protected int mBufferSize = 512;

    /// <summary>
    /// Synchronized locks on this instance, so Start and Disconnect never overlap on one client.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public override void Start() {
      mState = ConnectionState.Connecting;
      mClient = new WebSocket(new Uri(string.Format("wss://{0}:{1}/w", hostName, 8080)));
      // Connect runs as a coroutine on the ThreadedDelegate object, so the handshake proceeds
      // across frames while the loop below polls Connected.
      ThreadedDelegate.ExecuteRoutine(mClient.Connect());
      OnDebugMessage("WebSocket Client Connect");
      // Per-frame poll. It waits until the socket connects, then reads at most one message per
      // frame. It stops on an error, which is raised and disconnects, or when the state leaves
      // Connected.
      ThreadedDelegate.ExecuteUpdateLoop(() => {
        if (mState == ConnectionState.Connecting) {
          if (!mClient.Connected) {
            if (mClient.error != null) {
              this.RaiseError(new Exception(mClient.error));
              this.Disconnect();
              return false;
            }
            return true;
          }
          else {
            mState = ConnectionState.Connected;
          }
        }
        if (mState == ConnectionState.Connected) {
          string message = mClient.RecvString();
          if (message != null) {
            OnMessage(System.Text.Encoding.UTF8.GetBytes(message));
          }
          // The error check comes after the read, so a message received in the same frame as an
          // error is still delivered before the client disconnects.
          if (mClient.error != null) {
            OnDebugMessage(string.Format("WebSocket Client Error [{0}]", mClient.error));
            this.RaiseError(new Exception(mClient.error));
            this.Disconnect();
            return false;
          }
          return true;
        }
        return false;
      });
    }

    ~AsyncWebClient() {
      if (mClient != null) {
        mClient.Close();
      }
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public override void Disconnect() {
      // Repeated calls do nothing once the state is Disconnected. The loop from Start sees that
      // state on its next frame and returns false, which removes it.
      if (mState != ConnectionState.Disconnected) {
        this.mState = ConnectionState.Disconnected;
        this.shuttingDown = true;
        if (mClient != null) {
          try {
            mClient.Close();
          }
          catch (Exception e) {
            OnDebugMessage(string.Format("WebSocket Client Error [{0}]", e.ToString()));
          }
        }
        this.mClient = null;
      }
    }

    protected override void SendData(byte[] msg) {
      try {
        if (isConnected) {
          using (MemoryStream memoryStream = new MemoryStream()) {
            // Frames each payload with its length as four bytes in the machine's byte order; for
            // example, a 5-byte message is sent as 9 bytes.
            memoryStream.Write(BitConverter.GetBytes(msg.Length), 0, 4);
            memoryStream.Write(msg, 0, msg.Length);
            byte[] buffer = memoryStream.ToArray();
            mClient.Send(buffer);
          }
        }
      }
      catch (Exception e) {
        this.RaiseError(e);
        this.Disconnect();
      }
    }
  }
}
