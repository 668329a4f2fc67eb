namespace Norvelia.Core.Shared.Models
{
	/// <summary>
	/// Data of a Report_Submit op.
	/// </summary>
	public class ReportModel
	{
		/// <summary>
		/// A ReportType value.
		/// </summary>
		public int Type { get; set; }

		public string UserContent { get; set; }

		public string UserEmail { get; set; }

		/// <summary>
		/// A UserPlatform value.
		/// </summary>
		public int UserPlatform { get; set; }
	}
}
