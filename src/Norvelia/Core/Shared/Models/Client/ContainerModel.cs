namespace Norvelia.Core.Shared.Models.Client
{
	/// <summary>
	/// A named data container of a user; UserId "0" holds the shared metadata.
	/// </summary>
	public class ContainerModel
	{
		public string Name { get; set; }

		public string UserId { get; set; }

		public int Version { get; set; }

		public string Data { get; set; }
	}
}
