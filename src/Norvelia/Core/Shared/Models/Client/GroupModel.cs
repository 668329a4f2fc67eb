using System.Collections.Generic;

namespace Norvelia.Core.Shared.Models.Client
{
	/// <summary>
	/// A group as the server sends it; Members follows the Member_Entered and Member_Exited ops.
	/// </summary>
	public class GroupModel
	{
		public List< MemberModel > Members { get; set; } = new List< MemberModel >();
	}
}
