using System;
using System.Collections.Generic;
using UnityEngine;
using Norvelia.Core.Client.Modules;
using Norvelia.Core.Client.Modules.Accounts;
using Norvelia.Core.Shared;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;

namespace Norvelia
{
	/// <summary>
	/// Account class for interacting with player accounts.
	/// </summary>
	public static class Accounts
	{
		/// <summary>
		/// Creates an account.
		/// </summary>
		/// <param name="responseHandler">Response handler.</param>
		public static void Create(AuthenticationMethods type, Action<Accounts.AuthenticationResponseModel> responseHandler)
		{
			// The method is logged before validation, so a refused call still shows in the log.
			Debug.LogFormat("Creating [{0}] Account", type.ToString());

			// Validate
			Manager.ResponseTypes validationResponse = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Unwanted, Manager.ValidationOptions.Optional);

			// Handle Failure	
			if (validationResponse != Manager.ResponseTypes.SUCCESS)
			{
				// Every failure path calls the handler only if one was given. A null handler means
				// the caller never learns the result.
				if (responseHandler != null)
				{
					responseHandler(new Accounts.AuthenticationResponseModel() { Status = validationResponse });
				}

				return;
			}

			foreach (var instance in Utils.GetModules())
			{
				// Every module whose Type matches is called, so more than one module of the same
				// type would each create an account. If no module matches, the handler is never
				// called.
				if (instance.Type == type)
					instance.Create(null, responseHandler);
			}
		}

		/// <summary>
		/// Creates an account.
		/// </summary>
		/// <param name="email">Email.</param>
		/// <param name="password">Password.</param>
		/// <param name="responseHandler">Response handler.</param>
		public static void Create(string email, string password, Action<Accounts.AuthenticationResponseModel> responseHandler)
		{
			// Validate
			Manager.ResponseTypes validationResponse = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Unwanted, Manager.ValidationOptions.Optional);

			// Handle Failure	
			if (validationResponse != Manager.ResponseTypes.SUCCESS)
			{
				if (responseHandler != null)
				{
					responseHandler(new Accounts.AuthenticationResponseModel() { Status = validationResponse });
				}

				return;
			}

			foreach (var instance in Utils.GetModules())
			{
				if (instance.Type == AuthenticationMethods.Email)
				{
					// Email sign-up sends the email as Id and the password as Token, along with
					// platform and location.
					instance.Create(new CreateUserModel { AuthenticationInfo = new AuthenticationModel { Id = email, Token = password, Method = (int)AuthenticationMethods.Email, Platform = (int)Norvelia.Core.Client.Modules.Manager.GetPlatform(), Latitude = Norvelia.Core.Client.Modules.Manager.User_Location_Latitude, Longitude = Norvelia.Core.Client.Modules.Manager.User_Location_Longitude } }, responseHandler);
				}
			}
		}

		/// <summary>
		/// Creates an account.
		/// </summary>
		/// <param name="customIdentifier">Custom identifier.</param>
		/// <param name="responseHandler">Response handler.</param>
		public static void Create(string customIdentifier, Action<Accounts.AuthenticationResponseModel> responseHandler)
		{
			Debug.LogFormat("Creating Custom Account");

			// Validate
			Manager.ResponseTypes validationResponse = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Unwanted, Manager.ValidationOptions.Optional);

			// Handle Failure	
			if (validationResponse != Manager.ResponseTypes.SUCCESS)
			{
				if (responseHandler != null)
				{
					responseHandler(new Accounts.AuthenticationResponseModel() { Status = validationResponse });
				}

				return;
			}
			foreach (var instance in Utils.GetModules())
			{
				if (instance.Type == AuthenticationMethods.Custom)
				{
					// Custom sign-up sends the identifier as Id with no Token.
					instance.Create(new CreateUserModel { AuthenticationInfo = new AuthenticationModel { Id = customIdentifier, Method = (int)AuthenticationMethods.Custom, Platform = (int)Norvelia.Core.Client.Modules.Manager.GetPlatform(), Latitude = Norvelia.Core.Client.Modules.Manager.User_Location_Latitude, Longitude = Norvelia.Core.Client.Modules.Manager.User_Location_Longitude } }, responseHandler);
				}
			}
		}

		/// <summary>
		/// Logs in use existing account.
		/// </summary>
		/// <param name="responseHandler">Response handler.</param>
		public static void Login(AuthenticationMethods type, Action<Accounts.AuthenticationResponseModel> responseHandler)
		{
			// Validate
			Manager.ResponseTypes validationResponse = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Unwanted, Manager.ValidationOptions.Optional);

			// Handle Failure	
			if (validationResponse != Manager.ResponseTypes.SUCCESS)
			{
				if (responseHandler != null)
				{
					responseHandler(new Accounts.AuthenticationResponseModel() { Status = validationResponse });
				}

				return;
			}

			foreach (var instance in Utils.GetModules())
			{
				if (instance.Type == type)
					instance.Login(null, responseHandler);
			}
		}

		/// <summary>
		/// Logs in use existing account, using email.
		/// </summary>
		/// <param name="email">Email.</param>
		/// <param name="password">Password.</param>
		/// <param name="responseHandler">Response handler.</param>
		public static void Login(string email, string password, Action<Accounts.AuthenticationResponseModel> responseHandler)
		{
			// Validate
			Manager.ResponseTypes validationResponse = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Unwanted, Manager.ValidationOptions.Optional);

			// Handle Failure	
			if (validationResponse != Manager.ResponseTypes.SUCCESS)
			{
				if (responseHandler != null)
				{
					responseHandler(new Accounts.AuthenticationResponseModel() { Status = validationResponse });
				}

				return;
			}

			foreach (var instance in Utils.GetModules())
			{
				if (instance.Type == AuthenticationMethods.Email)
				{
					// Built like the email sign-up model, but passed to Login directly rather than
					// wrapped in a CreateUserModel.
					instance.Login(new AuthenticationModel { Id = email, Token = password, Method = (int)AuthenticationMethods.Email, Platform = (int)Norvelia.Core.Client.Modules.Manager.GetPlatform(), Latitude = Norvelia.Core.Client.Modules.Manager.User_Location_Latitude, Longitude = Norvelia.Core.Client.Modules.Manager.User_Location_Longitude }, responseHandler);
				}
			}
		}

		/// <summary>
		/// Logs in use existing account, using custom identifier.
		/// </summary>
		/// <param name="customIdentifier">Custom identifier.</param>
		/// <param name="responseHandler">Response handler.</param>
		public static void Login(string customIdentifier, Action<Accounts.AuthenticationResponseModel> responseHandler)
		{
			// Validate
			Manager.ResponseTypes validationResponse = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Unwanted, Manager.ValidationOptions.Optional);

			// Handle Failure	
			if (validationResponse != Manager.ResponseTypes.SUCCESS)
			{
				if (responseHandler != null)
				{
					responseHandler(new Accounts.AuthenticationResponseModel() { Status = validationResponse });
				}

				return;
			}

			foreach (var instance in Utils.GetModules())
			{
				if (instance.Type == AuthenticationMethods.Custom)
				{
					instance.Login(new AuthenticationModel { Id = customIdentifier, Method = (int)AuthenticationMethods.Custom, Platform = (int)Norvelia.Core.Client.Modules.Manager.GetPlatform(), Latitude = Norvelia.Core.Client.Modules.Manager.User_Location_Latitude, Longitude = Norvelia.Core.Client.Modules.Manager.User_Location_Longitude }, responseHandler);
				}
			}
		}

		/// <summary>
		/// Bind the type of authentication to existing account.
		/// <param name="responseHandler">Response handler.</param>
		/// </summary>
		public static void Bind(AuthenticationMethods type, Action<Accounts.AuthenticationResponseModel> responseHandler)
		{
			// Validate
			Manager.ResponseTypes validationResponse = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);

			// Handle Failure	
			if (validationResponse != Manager.ResponseTypes.SUCCESS)
			{
				if (responseHandler != null)
				{
					responseHandler(new Accounts.AuthenticationResponseModel() { Status = validationResponse });
				}

				return;
			}

			foreach (var instance in Utils.GetModules())
			{
				if (instance.Type == type)
					instance.Bind(null, responseHandler);
			}
		}

		/// <summary>
		/// Bind the authentication with email credentials.
		/// </summary>
		/// <param name="email">Email.</param>
		/// <param name="password">Password.</param>
		/// <param name="responseHandler">Response handler.</param>
		public static void Bind(string email, string password, Action<Accounts.AuthenticationResponseModel> responseHandler)
		{
			// Validate
			Manager.ResponseTypes validationResponse = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);

			// Handle Failure	
			if (validationResponse != Manager.ResponseTypes.SUCCESS)
			{
				if (responseHandler != null)
				{
					responseHandler(new Accounts.AuthenticationResponseModel() { Status = validationResponse });
				}

				return;
			}

			foreach (var instance in Utils.GetModules())
			{
				if (instance.Type == AuthenticationMethods.Email)
				{
					// Unlike Create and Login, the bind model carries no latitude or longitude.
					instance.Bind(new AuthenticationModel { Id = email, Token = password, Method = (int)AuthenticationMethods.Email, Platform = (int)Norvelia.Core.Client.Modules.Manager.GetPlatform() }, responseHandler);
				}
			}
		}

		/// <summary>
		/// Bind the authentication with custom credentials.
		/// </summary>
		/// <param name="customIdentifier">Custom identifier.</param>
		/// <param name="responseHandler">Response handler.</param>
		public static void Bind(string customIdentifier, Action<Accounts.AuthenticationResponseModel> responseHandler)
		{
			// Validate
			Manager.ResponseTypes validationResponse = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);

			// Handle Failure	
			if (validationResponse != Manager.ResponseTypes.SUCCESS)
			{
				if (responseHandler != null)
				{
					responseHandler(new Accounts.AuthenticationResponseModel() { Status = validationResponse });
				}

				return;
			}

			foreach (var instance in Utils.GetModules())
			{
				if (instance.Type == AuthenticationMethods.Custom)
				{
					instance.Bind(new AuthenticationModel { Id = customIdentifier, Method = (int)AuthenticationMethods.Custom, Platform = (int)Norvelia.Core.Client.Modules.Manager.GetPlatform() }, responseHandler);
				}
			}
		}

		/// <summary>
		/// Unbind the Account.
		/// </summary>
		/// <param name="responseHandler">Response handler.</param>
		public static void Unbind(AuthenticationMethods type, Action<Accounts.AuthenticationResponseModel> responseHandler)
		{
			// Validate
			Manager.ResponseTypes validationResponse = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);

			// Handle Failure	
			if (validationResponse != Manager.ResponseTypes.SUCCESS)
			{
				if (responseHandler != null)
				{
					responseHandler(new Accounts.AuthenticationResponseModel() { Status = validationResponse });
				}

				return;
			}

			// Prevent removing the last non-device binding, to protect users from accidentally locking themselves out of the account.
			SessionModel session = Manager.GetSession();

			// Refuses when the account has at most one binding and none of them is Device. An
			// account holding only a Device binding, or two or more bindings, may still be
			// unbound.
			if (session.Bindings.Count <= 1 && session.Bindings.Contains((int)AuthenticationMethods.Device) == false)
			{
				if (responseHandler != null)
				{
					// The status reports this refusal apart from validation failures, and no
					// module is called.
					responseHandler(new Accounts.AuthenticationResponseModel() { Status = Manager.ResponseTypes.FAILED_CANNOT_REMOVE_LAST_BINDING });
				}

				Debug.LogErrorFormat("Cannot remove the last non-Device binding from an account.");
				return;
			}

			foreach (var instance in Utils.GetModules())
			{
				if (instance.Type == type)
					instance.Unbind(null, responseHandler);
			}
		}

		/// <summary>
		/// Logout of from the current session.
		/// </summary>
		/// <param name="responseHandler">Response handler.</param>
		public static void Logout(Action<Manager.ResponseTypes> responseHandler)
		{
			// Validate
			Manager.ResponseTypes validationResponse = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional);

			// Handle Failure	
			if (validationResponse != Manager.ResponseTypes.SUCCESS)
			{
				if (responseHandler != null)
				{
					responseHandler(validationResponse);
				}

				return;
			}

			// Get Current Session.
			SessionModel session = Manager.GetSession();

			// A missing session is reported by status instead of throwing.
			if (session == null)
			{
				if (responseHandler != null)
				{
					responseHandler(Manager.ResponseTypes.FAILED_NO_SESSION_EXISTS);
				}

				return;
			}

			foreach (var client in Utils.GetModules())
			{
				// The session stores the method as an int, so the module type is cast to compare.
				// Only the module that created the session is asked to log out.
				if ((int)client.Type == session.AuthenticationMethod)
				{
					// The response handler goes straight to the module, so the caller's callback
					// fires only if that module calls it.
					client.Logout(responseHandler);
				}
			}
		}

		/// <summary>
		/// An Account Response Model containing the results of an AuthenticationReponse.
		/// </summary>
		public class AuthenticationResponseModel
		{
			/// <summary>
			/// The Status of the Response.
			/// </summary>
			/// <value>The status.</value>
			public Manager.ResponseTypes Status
			{
				get;
				set;
			}

			/// <summary>
			/// The Authentication Method used to generate this reponse.
			/// </summary>
			/// <value>The mwthod.</value>
			public AuthenticationMethods Method
			{
				get;
				set;
			}

			/// <summary>
			/// The payload Session for a successful response.
			/// </summary>
			/// <value>The session.</value>
			public SessionModel Session
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Useful Utility methods for managing Authentication.
		/// </summary>
		public static class Utils
		{
			/// <summary>
			/// Gets the account modules.
			/// </summary>
			/// <returns>The modules.</returns>
			public static List<IAccounts> GetModules()
			{
				List<IAccounts> results = new List<IAccounts>();

				// A null from the manager becomes an empty list, so callers can loop without a
				// null check.
				List<IModule> modules = Norvelia.Core.Client.Modules.Manager.GetModules(Modules.Accounts);

				if (modules == null)
				{
					return results;
				}

				foreach (var module in modules)
				{
					// The direct cast throws if a module registered under Accounts does not
					// implement IAccounts.
					results.Add((IAccounts)module);
				}

				return results;
			}

			/// <summary>
			/// Load modules based on the loaded settings.
			/// </summary>
			public static List<IModule> LoadModules()
			{
				// This list is fixed and does not read any settings. Its order sets the order in
				// which the loops above call modules.
				return new List<IModule>() {
					new DeviceAccount(),
					new CustomAccount(),
					new EmailAccount(),
					new FacebookAccount()
				};
			}
		}
	}
}
