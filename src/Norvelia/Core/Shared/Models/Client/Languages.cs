namespace Norvelia.Core.Shared.Models.Client
{
	/// <summary>
	/// Language ids as the server numbers them (LanguageModel.Id); Unknown means none loaded and All
	/// stands for every language.
	/// </summary>
	public enum Languages
	{
		All         = -1,
		Unknown     = 0,
		English     = 1,
	}
}
