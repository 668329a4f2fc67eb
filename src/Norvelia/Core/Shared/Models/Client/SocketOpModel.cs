namespace Norvelia.Core.Shared.Models.Client
{
	/// <summary>
	/// One socket op. Action is a SocketResponses value from the server; to the server it is 1 join,
	/// 2 message to the others, 3 message to all, 4 leave. Instance is the group id.
	/// </summary>
	public class SocketOpModel
	{
		public int Action { get; set; }

		public string ApplicationId { get; set; }

		public string UserId { get; set; }

		public string Token { get; set; }

		public string Instance { get; set; }

		public string Data { get; set; }
	}
}
