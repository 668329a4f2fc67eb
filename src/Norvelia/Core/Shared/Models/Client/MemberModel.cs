namespace Norvelia.Core.Shared.Models.Client
{
	/// <summary>
	/// A group member; Id is the member's user id.
	/// </summary>
	public class MemberModel
	{
		public string Id { get; set; }
	}
}
