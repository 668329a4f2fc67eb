/*
 * Submits a user report to the server as a "Report_Submit" web operation. The SDK must be
 * initialized, online and logged in; the active session then supplies the user id and token, and
 * the report content, contact email and platform are serialized into the request. The caller
 * learns only success or failure through an optional callback.
 */
namespace Norvelia {

	using System;
	using UnityEngine;

	using Norvelia.Core.Shared.Models;
	using Norvelia.Core.Shared.Models.Client;

	public static class Reports {

		/// <summary>
		/// Submits a report to the system on behalf of the current user.
		/// </summary>
		public static void Submit(ReportType type, string content, string contactEmail = "", Action<bool> responseHandler = null) {
			// Online and authentication are required, while a socket connection is optional, so a
			// report can go out without the socket connected.
			var validationResult = Norvelia.Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);
			if (validationResult != Manager.ResponseTypes.SUCCESS) {
				Debug.LogErrorFormat("Unable to submit report. Result [{0}]", validationResult.ToString());
				if (responseHandler != null) responseHandler.Invoke(false);
				return;
			}

			SessionModel session = Norvelia.Manager.GetSession();
			if (session == null) {
				Debug.LogErrorFormat("Unable to submit report. Session is invalid.");
				if (responseHandler != null) responseHandler.Invoke(false);
				return;
			}

			OpModel op = new OpModel() {
				Action = "Report_Submit",
				UserId = session.Id,
				Token = session.SessionToken,
				ApplicationId = Norvelia.Core.Client.Modules.Manager.Settings.ApplicationId,
				OrganizationId = Norvelia.Core.Client.Modules.Manager.Settings.OrganizationId,
				Data = Norvelia.Core.Client.Modules.Manager.Serialize(new ReportModel() {
					Type = (int)type,
					UserContent = content,
					UserEmail = contactEmail,
					UserPlatform = (int)Norvelia.Core.Client.Modules.Manager.GetPlatform(),
				}),
			};

			// Only the success flag is passed to the caller, and the response text is ignored;
			// with no handler the result is dropped.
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
