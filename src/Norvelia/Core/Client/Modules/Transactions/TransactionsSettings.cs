/*
 * Settings asset for the transactions module; adds nothing to ModuleSettings.
 */
namespace Norvelia.Core.Client.Modules.Transactions
{
	public class TransactionsSettings : ModuleSettings
	{
	}
}
