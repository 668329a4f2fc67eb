/*
 * Three lifecycle states of a TCP client connection.
 */
namespace Norvelia.Core.Client.TCP
{
    public enum ConnectionState
    {
        Connecting,
        Connected,
        Disconnected
    }
}
