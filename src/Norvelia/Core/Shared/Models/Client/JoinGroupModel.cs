namespace Norvelia.Core.Shared.Models.Client
{
	/// <summary>
	/// Data of a group join op: the kind of group the client asks to be placed in.
	/// </summary>
	public class JoinGroupModel
	{
		public string Name { get; set; }

		public int Type { get; set; }

		public string Region { get; set; }

		public int Capacity_Minimum { get; set; }

		public int Capacity_Maximum { get; set; }

		public string SharedData { get; set; }

		public string UserData { get; set; }
	}
}
