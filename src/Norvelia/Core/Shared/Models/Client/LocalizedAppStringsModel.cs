using System.Collections.Generic;

namespace Norvelia.Core.Shared.Models.Client
{
	/// <summary>
	/// The application's string table in one language.
	/// </summary>
	public class LocalizedAppStringsModel
	{
		public List< AppStringModel > Strings { get; set; } = new List< AppStringModel >();
	}

	public class AppStringModel
	{
		public int Id { get; set; }

		public string String { get; set; }
	}
}
