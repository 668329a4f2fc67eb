/*
 * Adds a typed layer over the WebSocket client. Each received message is decoded as UTF-8 text and
 * deserialized to T for subscribers, and each outgoing T is serialized and UTF-8 encoded before
 * sending. Failures in either direction go to OnError.
 */
using System;
using System.Net.Sockets;
using System.Text;
using Norvelia.Core.Client.Modules;

namespace Norvelia.Core.Client.TCP {
  public class JsonWebClient<T> : AsyncWebClient {
    /// <summary>
    /// Starts as an empty delegate, so invoking it needs no null check when nobody has subscribed.
    /// </summary>
    Action<T> _onMessageRecieved = (T m) => { };
    public event Action<T> OnMessageRecieved {
      add {
        var handler = _onMessageRecieved;
        Action<T> prevHandler;

        // Lock-free add: if another thread swapped the delegate between the read and
        // CompareExchange, the loop retries against the newer value.
        do {
          prevHandler = handler;
          var newHandler = (Action<T>) Delegate.Combine(prevHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref _onMessageRecieved, newHandler, prevHandler);
        } while (handler != prevHandler);
      }

      remove {
        var handler = _onMessageRecieved;
        Action<T> prevHandler;

        do {
          prevHandler = handler;
          var newHandler = (Action<T>) Delegate.Remove(prevHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref _onMessageRecieved, newHandler, prevHandler);
        } while (handler != prevHandler);
      }
    }

    public JsonWebClient() {
      OnMessage += ParseMessage;
    }
    protected virtual void ParseMessage(byte[] msg) {
      try {
        T message = Modules.Manager.Deserialize<T>(System.Text.Encoding.UTF8.GetString(msg));
        _onMessageRecieved(message);
      }
      catch (Exception e) {
        OnError(e);
      }
    }

    public void SendMessage(T message) {
      try {
        string data = Modules.Manager.Serialize(message);
        SendMessage(System.Text.Encoding.UTF8.GetBytes(data));
      }
      catch (Exception e) {
        OnError(e);
      }
    }
  }
}
