namespace Norvelia.Core.Shared.Models.Client
{
	/// <summary>
	/// Data of a Localization_Get_App_Strings op.
	/// </summary>
	public class AppStringsRequestModel
	{
		public string ApplicationId { get; set; }

		/// <summary>
		/// A Languages value.
		/// </summary>
		public int LanguageId { get; set; }
	}
}
