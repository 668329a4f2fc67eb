namespace Norvelia.Core.Shared.Models.Client
{
	/// <summary>
	/// One entry of the application's language list.
	/// </summary>
	public class LanguageModel
	{
		/// <summary>
		/// A Languages value.
		/// </summary>
		public int Id { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// The name written in the language itself.
		/// </summary>
		public string LocalizedName { get; set; }
	}
}
