using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Norvelia.Core.Client.TCP
{
    /// <summary>
    /// Frames every message as a 4-byte length prefix followed by the payload. Each complete
    /// payload received is queued on incomingMessageQueue.
    /// </summary>
    public class  AsyncTcpClient : AsyncClient
    {
        protected   TcpClient     mClient;
        /// <summary>
        /// Shared by every pending read, so only one read may be outstanding at a time.
        /// </summary>
        protected   byte[]        recieveBuffer;
        /// <summary>
        /// Holds the bytes of a partly received frame until the next read completes it.
        /// </summary>
        protected   byte[]        previousRecieveBuffer;
        protected   Int32         mBufferSize = 512;//default buffer
        
        //--------------------------------------------------------------------------------------------------------------

        //Constructor
        public AsyncTcpClient()  {}
        //--------------------------------------------------------------------------------------------------------------
        //Overrides
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void Start()
        {
            // Start, Disconnect, OnEndConnect and OnEndRecieve lock on the instance, so a connect
            // or receive callback cannot interleave with a disconnect. Only an IPv6-only network
            // gets an IPv6 socket. IPv4-only, dual-stack and undetected networks all use IPv4.
            switch (IPv6Detection.Result)
            {
                case IPv6SupportType.None:
                case IPv6SupportType.IPv4:
                case IPv6SupportType.IPv4and6:
                    mClient = new TcpClient(AddressFamily.InterNetwork);
                    break;
                case IPv6SupportType.IPv6:
                    mClient = new TcpClient(AddressFamily.InterNetworkV6);
                    break;
            }
            mClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            //Setting socket option to disable nagel to allow low latency
            mClient.NoDelay     = true;
            
            //Disabling socket linger.  this will allow the socket to close immediatly instead of waiting for the
            //timeout upon a socket.close() call.
            mClient.LingerState = new LingerOption(false, 0);
                
            //Setting the recieve buffer.  Since we are using Async there must always be a read queued on the socket
            mClient.ReceiveBufferSize = mBufferSize;
                
                
            mClient.SendTimeout    = 5000; //5 seconds
            mClient.ReceiveTimeout = 5000; //5 seconds
                
            // Must exist before BeginConnect, because OnEndConnect may run on another thread at
            // once and read into it.
            recieveBuffer = new Byte[mBufferSize];
            // A new connection starts with no leftover frame and reads until its own disconnect.
            previousRecieveBuffer = null;
            shuttingDown = false;
                
            
            // Set before BeginConnect so a fast callback's Connected state is not overwritten
            // afterwards.
            mState = ConnectionState.Connecting;
            mClient.BeginConnect(hostName, port, OnEndConnect, mClient);
        }
        //--------------------------------------------------------------------------------------------------------------

        //Disconnect
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void Disconnect()
        {
            // The state check makes repeated calls harmless. shuttingDown stops OnEndRecieve from
            // queuing another read.
            if(mState != ConnectionState.Disconnected)
            {
                mState = ConnectionState.Disconnected;
                shuttingDown = true;

                if (mClient != null)
                {
                    // Closing a stream that already failed can throw, and it is swallowed so the
                    // state still ends as Disconnected.
                    try
                    {
                        mClient.GetStream().Close();
                        mClient.Close();
                    }
                    catch
                    {
                        // ignored
                    }
                }
                mClient = null;
            }
        }
        //--------------------------------------------------------------------------------------------------------------

        /*All IAsyncResults are processed on their own thread*/
        //Callback when the connction has been established or faled
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected override void OnEndConnect(/*All IAsyncResults are processed on their own thread*/ IAsyncResult result)
        {
            try
            {
                // The client comes from AsyncState, so the callback works on the instance that
                // started the connect even if mClient has since been replaced or nulled.
                TcpClient client = (TcpClient) result.AsyncState;
                client.EndConnect(result);
                mState = ConnectionState.Connected;
                client.GetStream().BeginRead (recieveBuffer, 0, recieveBuffer.Length, OnEndRecieve, client);
            }
            catch(Exception ex)
            {
                RaiseError(ex);
                Disconnect();
            }
        }
        //--------------------------------------------------------------------------------------------------------------

        /*All IAsyncResults are processed on their own thread*/
        //Method to send data to a server.
        protected override void SendData(Byte[] msg)
        {
            try
            {
                // When not connected the message is dropped without an error.
                if (isConnected)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        //write the amount of bytes the message contains into the stream
                        ms.Write(BitConverter.GetBytes(msg.Length), 0, 4);
                        ms.Write(msg, 0, msg.Length); //Write the message to the stream
              
                        // A 10-byte message becomes a 14-byte buffer: four bytes of length in
                        // BitConverter byte order, then the payload.
                        Byte[] sendBuffer = ms.ToArray();
                        mClient.GetStream().BeginWrite(sendBuffer, 0, sendBuffer.Length, OnEndWrite, mClient);
                    }
                }
            }
            catch(Exception ex)
            {
                RaiseError(ex);
                Disconnect();
            }
        }
        //--------------------------------------------------------------------------------------------------------------

        //Callback when the data has been sent to the server
        protected override void OnEndWrite(IAsyncResult result)
        {
            // A failed write tears down the whole connection.
            TcpClient client = (TcpClient) result.AsyncState;
            try
            {   
                client.GetStream().EndWrite(result);
            }
            catch (Exception ex)
            {
                RaiseError(ex);
                Disconnect();
            }
        }
        //--------------------------------------------------------------------------------------------------------------

        /*All IAsyncResults are processed on their own thread*/
        //Recieve data
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected override void OnEndRecieve(IAsyncResult result)
        {
            TcpClient client = (TcpClient) result.AsyncState;
            // A read left from an earlier connection of this instance ends here, so that it
            // cannot disconnect the current one or add to its data.
            if (client != mClient)
            {
                return;
            }
            int bytesRead = 0; 
            
            try
            {
                bytesRead = client.GetStream().EndRead(result);
                // Zero bytes means the remote side closed the connection.
                if(bytesRead <= 0)
                {
                    Disconnect();
                    return;
                }
                
                
                using (MemoryStream recievedData = new MemoryStream())
                {
                            
                    // Leftover bytes from the last read go first so that a frame split across
                    // reads is joined back together.
                    if(previousRecieveBuffer != null && previousRecieveBuffer.Length > 0)
                    {
                        //write the data from the previous respone to the recieveBuffer
                        recievedData.Write(previousRecieveBuffer, 0, previousRecieveBuffer.Length);
                        
                    }
                    //write the data from this response to the recieveBuffer
                    recievedData.Write(recieveBuffer, 0, bytesRead);

                    //Set our position to the begining so we can read from the buffer
                    recievedData.Position = 0;

                    Int32 processedLength = 0;
                    Boolean invalidLength = false;
                    //read from the buffer until we have read it all.
                    while (true)
                    {
                        try
                        {
                            //Read just the length of the message which is is the first 4 bytes
                            Byte[] lengthBytes = new Byte[4];
                            recievedData.Read(lengthBytes, 0, 4);
                            Int32 messageLength = BitConverter.ToInt32(lengthBytes, 0);
                            // A negative length means the stream can no longer be framed. The flag
                            // turns it into an exception after the loop.
                            if(messageLength < 0)
                            {
                                invalidLength = true;
                                break;
                            }
                
                            //if the incomming data length is less than the recieved message, then it must be an incomplete packet
                            //so we will stick it in the recieveBuffer to be added to the next recieve result
                            if(recievedData.Length < (Int64)processedLength + messageLength + 4)
                            {
                                // Example: 4 prefix bytes saying 10 plus 6 payload bytes is 10
                                // bytes, less than the 14 needed. The whole frame waits for the
                                // next read.
                                break;
                            }
                            
                            //Read the message
                            Byte[] msg = new Byte[messageLength];
                            recievedData.Read(msg, 0, messageLength);
                            //This is a complete message.  Transfer it to the recieveQueue so it will 
                            //be processed.
                            incomingMessageQueue.EnqueueSafe(msg);
                                
                            //Add 4 to the position to account for the bit32 we read for the length of the 
                            //message. Increase our processed bytes total also
                            processedLength += (messageLength + 4);
                            
                            // Stops once every byte is consumed, so no length prefix is read past
                            // the end.
                            if(processedLength >= recievedData.Length)
                            {
                                break;
                            }
                        }
                        catch(Exception)
                        {
                            // Any read failure ends parsing, and the unprocessed tail is kept as
                            // leftover.
                            break;
                        }
                    }
                    if(invalidLength)
                    {
                        throw new InvalidDataException("Invalid message length received.");
                    }
                    // Copies the bytes from processedLength to the end, which is the start of the
                    // incomplete frame.
                    if(processedLength < recievedData.Length)
                    {
                        //if there is any data left over in the recieveBuffer then save it for the next respone
                        previousRecieveBuffer = new Byte[recievedData.Length - processedLength];
                                
                        //seek to the first byte that was not processed byte this method
                        recievedData.Seek(processedLength, SeekOrigin.Begin);
                        recievedData.Read(previousRecieveBuffer, 0, previousRecieveBuffer.Length);
                    }
                    else
                    {
                        previousRecieveBuffer = null;
                    }
                }
            }
            catch(Exception ex)
            {
                // bytesRead is still 0 only when EndRead itself threw, so the connection is gone.
                // Otherwise parsing failed: the error is reported, partial data is discarded and
                // the connection stays open.
                if(bytesRead <= 0)
                {
                    Disconnect();
                }
                else
                {
                    RaiseError(ex);
                    previousRecieveBuffer = null;
                }
            }
            finally
            {
                // A read is re-queued only after data arrived and while not shutting down. Without
                // it nothing more would ever be received.
                try
                {
                    //always start another read until we disconnect
                    if (bytesRead > 0 && !shuttingDown)
                    {
                        //clear the readBuffer
                        for(Int32 i = 0; i < recieveBuffer.Length; i++)
                        {   
                            recieveBuffer[i] = 0;   
                        }
                        
                        client.GetStream().BeginRead (recieveBuffer, 0, recieveBuffer.Length, OnEndRecieve, client);
                    }
                }
                catch(Exception ex)
                {
                    // If the next read cannot be queued, nothing is listening anymore, so the
                    // connection is closed.
                    RaiseError(ex);
                    Disconnect();
                }
            }
        }
        //--------------------------------------------------------------------------------------------------------------
    }
}
