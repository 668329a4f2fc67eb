/*
 * Settings asset for the data module; adds nothing to ModuleSettings.
 */
namespace Norvelia.Core.Client.Modules.Data
{
	public class DataSettings : ModuleSettings { }
}
