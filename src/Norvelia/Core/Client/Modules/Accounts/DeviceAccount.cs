using System;
using static Norvelia.Accounts;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;
using static Norvelia.Manager;
using UnityEngine;


namespace Norvelia.Core.Client.Modules.Accounts
{
    /// <summary>
    /// Provides an account implementation based on a unique game class identifier. Each
    /// native platform provides an implementation of this identifier for the game to access.
    /// </summary>
    public class DeviceAccount : IAccounts, IModule
    {
        /// <summary>
        /// Return the identifier of this account type.
        /// </summary>
        AuthenticationMethods IAccounts.Type
        {
            get {return AuthenticationMethods.Device;}
        }

        #region Methods

        /// <summary>
        /// Register a new device account identifier to this game.
        /// </summary>
        public void Create(CreateUserModel info, Action<AuthenticationResponseModel> responseHandler)
        {
            // A null info signs up this device with its unique identifier, platform and stored
            // location.
            if (info == null)
            {
                info = new CreateUserModel
                {
                    AuthenticationInfo = new AuthenticationModel
                    {
                        Id          = SystemInfo.deviceUniqueIdentifier,
                        Method      = (int)AuthenticationMethods.Device,
                        Platform    = (int)Manager.GetPlatform(),
                        Latitude    = Manager.User_Location_Latitude,
                        Longitude   = Manager.User_Location_Longitude
                    }
                };
            }

            var op = new OpModel
            {
                Action          = "User_Create",
                ApplicationId   = Manager.Settings.ApplicationId,
                OrganizationId  = Manager.Settings.OrganizationId,
                Data            = Manager.Serialize(info)
            };

            Manager.SendWebOp(op, (success, response) =>
            {
                var resp = new AuthenticationResponseModel
                {
                    Method = AuthenticationMethods.Device,
                };

                if (!success)
                {
                    Debug.LogErrorFormat("Failed to create account. Error [{0}]", response);
                    // "500" is checked before "417", so a message containing both is reported as a
                    // server error.
                    if (response.Contains("500"))
                        resp.Status = ResponseTypes.FAILED_SERVER_ERROR;
                    else if (response.Contains("417"))
                        resp.Status = ResponseTypes.FAILED_USER_EXISTS;
                    else
                        resp.Status = ResponseTypes.FAILED_BAD_DATA;
                }
                else
                {
                    var session = Manager.Deserialize<SessionModel>(response);
                    if (session == null)
                    {
                        Debug.LogErrorFormat("Unable to create account. Session was null");
                        resp.Status = ResponseTypes.FAILED_BAD_DATA;
                    }
                    else
                    {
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
        /// Login the device to the current game by first checking to see if its already bound or a new device auth
        /// should be used. If using device auth then the game server will find or create an account based on: game, org and device identifier.
        /// </summary>
        public void Login(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler)
        {
            // A null info logs in with this device's own identifier, so the same device maps to
            // the same account.
            if (info == null)
            {
                info = new AuthenticationModel
                {
                    Id          = SystemInfo.deviceUniqueIdentifier,
                    Method      = (int)AuthenticationMethods.Device,
                    Platform    = (int)Manager.GetPlatform(),
                    Latitude    = Manager.User_Location_Latitude,
                    Longitude   = Manager.User_Location_Longitude
                };
            }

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
                    Method = AuthenticationMethods.Device,
                };

                if (!success)
                {
                    // Logs the identifier that was actually sent, including the default filled in
                    // above.
                    Debug.LogErrorFormat("LoginResponse [Device]: Failed to login with device [{0}]. Error [{1}]", info.Id, response);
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
                        Debug.LogErrorFormat("LoginResponse [Device]: Unable to login with device [{0}]. Session was null", info.Id);
                        resp.Status = ResponseTypes.FAILED_BAD_DATA;
                    }
                    else
                    {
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
            // Without info, the current device's identifier is bound to the signed-in account.
            if (info == null)
            {
                info = new AuthenticationModel
                {
                    Id          = SystemInfo.deviceUniqueIdentifier,
                    Method      = (int)AuthenticationMethods.Device,
                    Platform    = (int)Manager.GetPlatform(),
                    Latitude    = Manager.User_Location_Latitude,
                    Longitude   = Manager.User_Location_Longitude
                };
            }

            // Read after the defaults are built; Bind still needs an active session or it throws
            // here.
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
                    Method = AuthenticationMethods.Device,
                };

                if (!success)
                {
                    Debug.LogErrorFormat("Failed to bind account. Error [{0}]", response);
                    
                    // A "417" means this device identifier is already bound to an account; other
                    // failures are reported as server errors.
                    if (response.Contains("417"))
                        resp.Status = ResponseTypes.FAILED_BINDING_EXISTS;
                    else
                        resp.Status = ResponseTypes.FAILED_SERVER_ERROR;

                    if (responseHandler != null)
                        responseHandler(resp);
                    return;
                }

                resp.Status = ResponseTypes.SUCCESS;

                // Records the binding locally only after the server accepts it.
                Manager.activeSession.Bindings.Add((int)AuthenticationMethods.Device);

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

            // Without info, this unbinds the device method on this platform.
            var op = new OpModel
            {
                Action          = "User_Unbind",
                ApplicationId   = Manager.Settings.ApplicationId,
                OrganizationId  = Manager.Settings.OrganizationId,
                UserId          = session.Id,
                Token           = session.SessionToken,
                Data = Manager.Serialize(info ?? new AuthenticationModel
                {
                    Method      = (int)AuthenticationMethods.Device,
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
                            Method = AuthenticationMethods.Device,
                            Status = ResponseTypes.FAILED_BAD_DATA
                        });
                    return;
                }

                // Leaves the session itself in place; only the local record of the device binding
                // is removed.
                Manager.activeSession.Bindings.Remove((int)AuthenticationMethods.Device);

                if (responseHandler != null)
                    responseHandler(new AuthenticationResponseModel
                    {
                        Method = AuthenticationMethods.Device,
                        Status = ResponseTypes.SUCCESS
                    });
            });
        }

        /// <summary>
        /// Logout the session if currently authenticated
        /// </summary>
        public void Logout(Action<ResponseTypes> responseHandler)
        {
            // Both Id and SessionToken come from the active session, which must be set.
            var op = new OpModel
            {
                Action          = "User_Logout",
                ApplicationId   = Manager.Settings.ApplicationId,
                OrganizationId  = Manager.Settings.OrganizationId,
                UserId          = Manager.activeSession.Id,
                Token           = Manager.activeSession.SessionToken
            };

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
                    // Cleared only on confirmed logout, so a failed call leaves the session usable
                    // for a retry.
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
