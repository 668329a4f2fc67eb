using System;
using static Norvelia.Accounts;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;
using static Norvelia.Manager;
using UnityEngine;

namespace Norvelia.Core.Client.Modules.Accounts
{
    /// <summary>
    /// Provides an account implementation based on the custom identifier with in the game.
    /// This allows players to connect to their account via a user selectable identifier.
    /// </summary>
    public class CustomAccount : IAccounts, IModule
    {
        /// <summary>
        /// Return the identifier of this account type.
        /// </summary>
        AuthenticationMethods IAccounts.Type
        {
            get { return AuthenticationMethods.Custom; }
        }

        #region Methods

        /// <summary>
        /// Register a new custom account identifier to this game.
        /// </summary>
        public void Create(CreateUserModel info, Action<AuthenticationResponseModel> responseHandler)
        {
            // Create and Login need no session, so they send no UserId or Token, unlike Bind,
            // Unbind and Logout.
            var op = new OpModel
            {
                Action          = "User_Create",
                ApplicationId   = Manager.Settings.ApplicationId,
                OrganizationId  = Manager.Settings.OrganizationId,
                Data            = Manager.Serialize(info)
            };

            // The callback runs when the reply arrives; the handler is always invoked once,
            // whether the call succeeds or fails.
            Manager.SendWebOp(op, (success, response) =>
            {
                var resp = new AuthenticationResponseModel
                {
                    Method = AuthenticationMethods.Custom,
                };

                if (!success)
                {
                    Debug.LogErrorFormat("Failed to create account. Error [{0}]", response);
                    // The status is classed by searching the error text, so any message containing
                    // "500" counts as a server error and everything else counts as bad data.
                    if (response.Contains("500"))
                        resp.Status = ResponseTypes.FAILED_SERVER_ERROR;
                    else
                        resp.Status = ResponseTypes.FAILED_BAD_DATA;
                }
                else
                {
                    // A success reply that does not deserialize to a session is reported as bad
                    // data, and the active session is kept as it was.
                    var session = Manager.Deserialize<SessionModel>(response);
                    if (session == null)
                    {
                        Debug.LogErrorFormat("Unable to create account. Session was null");
                        resp.Status = ResponseTypes.FAILED_BAD_DATA;
                    }
                    else
                    {
                        // The new session replaces any earlier active session without logging that
                        // one out.
                        Manager.activeSession = session;
                        resp.Session = session;
                        resp.Status = ResponseTypes.SUCCESS;
                    }
                }

                if (responseHandler != null)
                    responseHandler(resp);
            });
        }

        /// <summary>
        /// Attempt to login via the current platform connection in which the game was loaded. The responseHanlder is invoked once the
        /// response has been received.
        /// </summary>
        public void Login(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler)
        {
            var op = new OpModel
            {
                Action          = "User_Login",
                ApplicationId   = Manager.Settings.ApplicationId,
                OrganizationId  = Manager.Settings.OrganizationId,
                Data            = Manager.Serialize(info)
            };

            Manager.SendWebOp(op, (success, response) =>
            {
                var resp = new AuthenticationResponseModel
                {
                    Method = AuthenticationMethods.Custom,
                };

                if (!success)
                {
                    // The custom identifier is written to the log on failure.
                    Debug.LogErrorFormat("LoginResponse [Custom]: Failed to login with custom identifier [{0}]. Error [{1}]", info.Id, response);
                    if (response.Contains("500"))
                        resp.Status = ResponseTypes.FAILED_SERVER_ERROR;
                    else
                        resp.Status = ResponseTypes.FAILED_BAD_DATA;
                }
                else
                {
                    var session = Manager.Deserialize<SessionModel>(response);
                    if (session == null)
                    {
                        Debug.LogErrorFormat("LoginResponse [Custom]: Unable to login with custom identifier [{0}]. Session was null", info.Id);
                        resp.Status = ResponseTypes.FAILED_BAD_DATA;
                    }
                    else
                    {
                        // The session is known to be non-null in this branch, so this logs True.
                        Debug.LogFormat("LoginResponse [Custom]: Session.User [{0}]", session != null);
                        if (session != null)
                        {
                            Debug.LogFormat("LoginResponse [Custom]: Session.User.Id [{0}]", session.Id);
                        }

                        Manager.activeSession = session;
                        resp.Session = session;
                        resp.Status = ResponseTypes.SUCCESS;
                    }
                }

                if (responseHandler != null)
                    responseHandler(resp);
            });
        }

        /// <summary>
        /// Add the current game platform identifier to your custom identifier account. Other platforms can be bound here as well. Once bound, any
        /// destination platform with that identifier can then login to your account ONLY if you authenticate from a platform that has an identifier
        /// bound to your account. By default the custom identifier is bound to your account.
        /// </summary>
        public void Bind(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler)
        {
            // Bind requires an active session; with none, reading its Id throws before any request
            // is sent.
            var session = Manager.activeSession;

            var op = new OpModel
            {
                Action          = "User_Bind",
                ApplicationId   = Manager.Settings.ApplicationId,
                OrganizationId  = Manager.Settings.OrganizationId,
                UserId          = session.Id,
                Token           = session.SessionToken,
                Data            = Manager.Serialize(info)
            };

            Manager.SendWebOp(op, (success, response) =>
            {
                var resp = new AuthenticationResponseModel
                {
                    Method = AuthenticationMethods.Custom,
                };

                if (!success)
                {
                    Debug.LogErrorFormat("Failed to bind account. Error [{0}]", response);
                    
                    // A "417" in the error text means the identifier is already bound; any other
                    // failure is reported as a server error.
                    if (response.Contains("417"))
                        resp.Status = ResponseTypes.FAILED_BINDING_EXISTS;
                    else
                        resp.Status = ResponseTypes.FAILED_SERVER_ERROR;

                    if (responseHandler != null)
                        responseHandler(resp);
                    return;
                }

                resp.Status = ResponseTypes.SUCCESS;

                // The local binding list is updated only after the server confirms; adding the
                // same method twice leaves a duplicate entry.
                Manager.activeSession.Bindings.Add((int)AuthenticationMethods.Custom);

                if (responseHandler != null)
                    responseHandler(resp);
            });
        }

        /// <summary>
        /// Remove the current platform identifier from your account. The platform identifier will no longer be usable to access your account. This
        /// Method can be called from any platform with the correct info field to remove any bound platform. The current identifier can also be removed
        /// under the account information page.
        /// </summary>
        public void Unbind(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler)
        {
            var session = Manager.activeSession;

            // Without info, the request names the custom method on the platform this game runs on.
            var op = new OpModel
            {
                Action = "User_Unbind",
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,
                UserId = session.Id,
                Token = session.SessionToken,
                Data = Manager.Serialize(info ?? new AuthenticationModel
                {
                    Method      = (int)AuthenticationMethods.Custom,
                    Platform    = (int)Manager.GetPlatform()
                })
            };

            Manager.SendWebOp(op, (success, response) =>
            {
                if (!success)
                {
                    Debug.LogErrorFormat("Failed to unbind account. Error [{0}]", response);

                    if (responseHandler != null)
                        responseHandler(new AuthenticationResponseModel
                        {
                            Method = AuthenticationMethods.Custom,
                            Status = ResponseTypes.FAILED_BAD_DATA
                        });
                    return;
                }

                // The local binding list is changed only on success; Remove drops one matching
                // entry and does nothing if none exists.
                Manager.activeSession.Bindings.Remove((int)AuthenticationMethods.Custom);

                if (responseHandler != null)
                    responseHandler(new AuthenticationResponseModel
                    {
                        Method = AuthenticationMethods.Custom,
                        Status = ResponseTypes.SUCCESS
                    });
            });
        }

        /// <summary>
        /// Logout the session if currently authenticated
        /// </summary>
        public void Logout(Action<ResponseTypes> responseHandler)
        {
            // Requires an active session; with none, this throws before the request is sent.
            var op = new OpModel
            {
                Action          = "User_Logout",
                ApplicationId   = Manager.Settings.ApplicationId,
                OrganizationId  = Manager.Settings.OrganizationId,
                UserId          = Manager.activeSession.Id,
                Token           = Manager.activeSession.SessionToken
            };

            // The lambda captures status, so the value set inside the callback is the one passed
            // to the handler.
            var status = ResponseTypes.SUCCESS;

            Manager.SendWebOp(op, (success, response) =>
            {
                if (!success)
                {
                    Debug.LogErrorFormat("Failed to logout. Error [{0}]", response);
                    status = ResponseTypes.FAILED_BAD_DATA;
                }
                else
                {
                    // The session is cleared only when the server confirms; on failure the client
                    // stays signed in locally.
                    Manager.activeSession = null;
                }

                if (responseHandler != null)
                    responseHandler(status);
            });
        }

        /// <summary>
        /// Called the the module is loaded. Setup or initialize any state your module might need once loaded.
        /// </summary>
        public void OnLoad()
        {

        }

        /// <summary>
        /// Called when the module is unloaded. Destroy any resources or game objects when unloaded.
        /// </summary>
        public void OnUnload()
        {
            
        }
        #endregion Methods
    }
}
