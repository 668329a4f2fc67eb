/*
 * Settings asset for the accounts module; adds nothing to ModuleSettings.
 */
namespace Norvelia.Core.Client.Modules.Accounts
{
	public class AccountsSettings : ModuleSettings
	{
	}
}
