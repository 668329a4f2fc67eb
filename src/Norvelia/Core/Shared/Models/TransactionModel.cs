namespace Norvelia.Core.Shared.Models
{
	/// <summary>
	/// Data of a Transaction_Validate op.
	/// </summary>
	public class TransactionModel
	{
		public string TransactionId { get; set; }

		public string ProductId { get; set; }

		public decimal PurchasePrice { get; set; }

		public string StoreId { get; set; }
	}
}
