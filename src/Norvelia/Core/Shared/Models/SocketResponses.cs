namespace Norvelia.Core.Shared.Models
{
	/// <summary>
	/// Action values of the socket ops the server sends to the client.
	/// </summary>
	public enum SocketResponses
	{
		Connected               = 0,
		Disconnected            = 1,
		Group_Queued            = 2,
		Group_Joined            = 3,
		Group_Closed            = 4,
		Group_Message_Received  = 5,
		Member_Entered          = 6,
		Member_Exited           = 7,
	}
}
