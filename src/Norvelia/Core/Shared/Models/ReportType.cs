namespace Norvelia.Core.Shared.Models
{
	/// <summary>
	/// Sent as int in ReportModel.Type.
	/// </summary>
	public enum ReportType
	{
		Bug_NeedsRestart,
		GameIssue_WrongOrMissingLanguage,
		GameIssue_Other,
		HardQuestion_WinLossNotGivenPoints,
		HardQuestion_WinLossGivenWrongPoints,
		EasyQuestion_GeneralUsage,
	}
}
