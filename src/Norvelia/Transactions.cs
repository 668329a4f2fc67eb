namespace Norvelia {

	using System;
	using UnityEngine;

	using Norvelia.Core.Shared.Models;
	using Norvelia.Core.Shared.Models.Client;

	public static class Transactions {

		public static void Validate(string transactionId, string productId, decimal purchasePrice, Action<bool> responseHandler) {
			var validationResult = Norvelia.Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);
			if (validationResult != Manager.ResponseTypes.SUCCESS) {
				Debug.LogErrorFormat("Unable to validate transaction. Result [{0}]", validationResult.ToString());
				if (responseHandler != null) responseHandler.Invoke(false);
				return;
			}

			SessionModel session = Norvelia.Manager.GetSession();
			if (session == null) {
				Debug.LogErrorFormat("Unable to validate transaction. Session is invalid.");
				if (responseHandler != null) responseHandler.Invoke(false);
				return;
			}

			string selectedPlatform = "Unknown";
#if UNITY_STANDALONE || UNITY_EDITOR
			selectedPlatform = "Google";
#elif UNITY_IOS
      selectedPlatform = "Apple";
#elif UNITY_ANDROID
      selectedPlatform = "Google";
#endif
			OpModel op = new OpModel() {
				Action = "Transaction_Validate",
				UserId = session.Id,
				Token = session.SessionToken,
				ApplicationId = Norvelia.Core.Client.Modules.Manager.Settings.ApplicationId,
				OrganizationId = Norvelia.Core.Client.Modules.Manager.Settings.OrganizationId,
				Data = Norvelia.Core.Client.Modules.Manager.Serialize(new TransactionModel() {
					ProductId = productId,
					PurchasePrice = purchasePrice,
					StoreId = selectedPlatform,
					TransactionId = transactionId,
				}),
			};

			Norvelia.Core.Client.Modules.Manager.SendWebOp(op, (bool success, string response) => {
				if (responseHandler != null) {
					if (!success) {
						responseHandler.Invoke(false);
						return;
					}

					responseHandler.Invoke(true);
				}
			});
		}

	}
}
