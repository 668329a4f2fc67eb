using System;
using System.Text;
using Norvelia.Core.Client.Modules;

namespace Norvelia.Core.Client.TCP
{
    //Generic class allowing custom messages to be sent and recieved
    public class JsonTCPClient<T> : AsyncTcpClient
    {

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event Action<T> OnMessageRecieved = delegate { };
        
        
        //--------------------------------------------------------------------------------------------------------------

        //Constructor
        public JsonTCPClient()
        {
           
            //attach the ParseMessage callback so that messages are automatically parsed
            this.OnMessage += ParseMessage;
        }
        //--------------------------------------------------------------------------------------------------------------
    
        protected virtual void ParseMessage(Byte[] msg)
        {
            // Each raw payload is decoded as UTF-8 JSON into T.
            try
            {
                //convert the recieved message into the specified message type
                var message = Modules.Manager.Deserialize<T>(Encoding.UTF8.GetString(msg));
                
                //post the message to the MessageReceived event
                this.OnMessageRecieved(message);
            }
            catch (Exception ex)
            {
                // A payload that cannot be parsed is reported and skipped, and the connection
                // stays open.
                OnError(ex);
            }
        }
        //--------------------------------------------------------------------------------------------------------------

        public void SendMessage(T message)
        {
            try
            {
                //convert the message to a byte[]
                var serializedMessage = Modules.Manager.Serialize(message);

                // The base class adds the length prefix. A serialization failure is reported
                // through OnError instead of being thrown to the caller.
                base.SendMessage(Encoding.UTF8.GetBytes(serializedMessage));
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }
        //--------------------------------------------------------------------------------------------------------------
    }
}
