namespace Norvelia.Core.Shared.Models.Client
{
	/// <summary>
	/// One web op, posted as JSON; Data carries the op's own model, itself serialized.
	/// </summary>
	public class OpModel
	{
		public string Action { get; set; }

		public string ApplicationId { get; set; }

		public string OrganizationId { get; set; }

		public string UserId { get; set; }

		public string Token { get; set; }

		public string Data { get; set; }
	}
}
