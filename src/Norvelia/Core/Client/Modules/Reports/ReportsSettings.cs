/*
 * Settings asset for the reports module; adds nothing to ModuleSettings.
 */
namespace Norvelia.Core.Client.Modules.Reports
{
	public class ReportsSettings : ModuleSettings
	{
	}
}
