/*
 * Email-and-password account module: each operation builds an OpModel tagged with the configured
 * application and organization ids, sends it through Manager.SendWebOp, and turns the asynchronous
 * answer into a status for the optional handler. Create and Login store the returned session in
 * Manager.activeSession. Bind, Unbind and Logout read their user id and token from that shared
 * session, so one of the first two must have succeeded before the others are called. Bind and
 * Unbind keep the session's Bindings in step with the server, and a successful Logout clears the
 * session.
 */
using System;
using static Norvelia.Accounts;
using Norvelia.Core.Shared.Models.Client;
using Norvelia.Core.Shared.Models;
using Norvelia;
using ResponseTypes = Norvelia.Manager.ResponseTypes;

namespace Norvelia.Core.Client.Modules.Accounts {
    public class EmailAccount : IAccounts, IModule {
        /// <summary>
        /// Implemented explicitly, so the method type is visible only through an IAccounts
        /// reference.
        /// </summary>
        AuthenticationMethods IAccounts.Type { get { return AuthenticationMethods.Email; } }

        /// <summary>
        /// The whole CreateUserModel is serialized as the op data, and the handler receives Method
        /// Email in every outcome.
        /// </summary>
        public void Create(CreateUserModel info, Action<AuthenticationResponseModel> responseHandler) {
            var op = new OpModel {
                Action = "User_Create",
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,
                Data = Manager.Serialize(info)
            };

            Manager.SendWebOp(op, (bool success, string response) => {
                var retVal = new AuthenticationResponseModel();
                retVal.Method = AuthenticationMethods.Email;
                if (!success) {
                    UnityEngine.Debug.LogErrorFormat("Failed to create account. Error [{0}]", response);
                    // The error text is searched for status codes in this order, so a message
                    // containing both "500" and "417" maps to FAILED_SERVER_ERROR. Text with none
                    // of the three codes becomes FAILED_BAD_DATA.
                    if (response.Contains("500")) {
                        retVal.Status = ResponseTypes.FAILED_SERVER_ERROR;
                    } else if (response.Contains("417")) {
                        retVal.Status = ResponseTypes.FAILED_INVALID_EMAIL;
                    } else if (response.Contains("401")) {
                        retVal.Status = ResponseTypes.FAILED_INVALID_PASSWORD;
                    } else {
                        retVal.Status = ResponseTypes.FAILED_BAD_DATA;
                    }
                } else {
                    // A reply that deserializes to null counts as bad data and leaves any existing
                    // session untouched.
                    var session = Manager.Deserialize<SessionModel>(response);
                    if (session == null) {
                        UnityEngine.Debug.LogErrorFormat("Unable to create account. Session was null");
                        retVal.Status = ResponseTypes.FAILED_BAD_DATA;
                    } else {
                        // Later Bind, Unbind and Logout calls take their user id and token from
                        // the session stored here.
                        Manager.activeSession = session;
                        retVal.Session = session;
                        retVal.Status = ResponseTypes.SUCCESS;
                    }
                }

                // The handler is optional; with null the call still updates the session but
                // reports nothing.
                if (responseHandler != null) {
                    responseHandler(retVal);
                }
            });
        }

        /// <summary>
        /// Same flow and error mapping as Create, but only the credentials are sent; info.Id is
        /// read only when writing the failure logs.
        /// </summary>
        public void Login(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler) {
            var op = new OpModel {
                Action = "User_Login",
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,
                Data = Manager.Serialize(info)
            };

            Manager.SendWebOp(op, (bool success, string response) => {
                var retVal = new AuthenticationResponseModel();
                retVal.Method = AuthenticationMethods.Email;
                if (!success) {
                    UnityEngine.Debug.LogErrorFormat("Failed to login with email [{0}]. Error [{1}]", info.Id, response);
                    if (response.Contains("500")) {
                        retVal.Status = ResponseTypes.FAILED_SERVER_ERROR;
                    } else if (response.Contains("417")) {
                        retVal.Status = ResponseTypes.FAILED_INVALID_EMAIL;
                    } else if (response.Contains("401")) {
                        retVal.Status = ResponseTypes.FAILED_INVALID_PASSWORD;
                    } else {
                        retVal.Status = ResponseTypes.FAILED_BAD_DATA;
                    }
                } else {
                    var session = Manager.Deserialize<SessionModel>(response);
                    if (session == null) {
                        UnityEngine.Debug.LogErrorFormat("Unable to login with email [{0}]. Session was null", info.Id);
                        retVal.Status = ResponseTypes.FAILED_BAD_DATA;
                    } else {
                        Manager.activeSession = session;
                        retVal.Session = session;
                        retVal.Status = ResponseTypes.SUCCESS;
                    }
                }

                if (responseHandler != null) {
                    responseHandler(retVal);
                }
            });
        }

        public void Bind(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler) {
            // Requires an active session: with none, reading session.Id throws before any request
            // is sent.
            var session = Manager.activeSession;

            var op = new OpModel {
                Action = "User_Bind",
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,
                Data = Manager.Serialize(info),
                UserId = session.Id,
                Token = session.SessionToken,
            };

            Manager.SendWebOp(op, (bool success, string response) => {
                var retVal = new AuthenticationResponseModel();
                retVal.Method = AuthenticationMethods.Email;
                if (!success) {
                    UnityEngine.Debug.LogErrorFormat("Failed to bind account. Error [{0}]", response);
                    // Only "417" is singled out, as FAILED_BINDING_EXISTS; every other failure is
                    // reported as a server error.
                    if (response.Contains("417")) {
                        retVal.Status = ResponseTypes.FAILED_BINDING_EXISTS;
                    } else {
                        retVal.Status = ResponseTypes.FAILED_SERVER_ERROR;
                    }

                    if (responseHandler != null) {
                        responseHandler(retVal);
                    }
                    return;
                }

                retVal.Status = ResponseTypes.SUCCESS;
                // The binding is recorded on Manager.activeSession when the reply arrives, so the
                // session must still be set at that moment.
                Manager.activeSession.Bindings.Add((int)AuthenticationMethods.Email);
                if (responseHandler != null) {
                    responseHandler(retVal);
                }
            });
        }

        /// <summary>
        /// Without info, the request names the email method and the current platform.
        /// </summary>
        public void Unbind(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler) {
            // Like Bind, this needs an active session for the user id and token.
            var session = Manager.activeSession;

            var op = new OpModel {
                Action = "User_Unbind",
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,
                UserId = session.Id,
                Token = session.SessionToken,
                Data = Manager.Serialize(info ?? new AuthenticationModel { Method = (int)AuthenticationMethods.Email, Platform = (int)Manager.GetPlatform() }),
            };

            Manager.SendWebOp(op, (bool success, string response) => {
                // Every failure, whatever its code, is reported as FAILED_BAD_DATA and leaves
                // Bindings unchanged.
                if (!success) {
                    UnityEngine.Debug.LogErrorFormat("Failed to unbind account. Error [{0}]", response);
                    if (responseHandler != null) {
                        responseHandler(new AuthenticationResponseModel { Method = AuthenticationMethods.Email, Status = ResponseTypes.FAILED_BAD_DATA });
                    }
                    return;
                }

                // Removes the email method's number from the session's Bindings, undoing what Bind
                // added.
                Manager.activeSession.Bindings.Remove((int)AuthenticationMethods.Email);
                if (responseHandler != null) {
                    responseHandler(new AuthenticationResponseModel { Method = AuthenticationMethods.Email, Status = ResponseTypes.SUCCESS });
                }
            });
        }

        /// <summary>
        /// Requires an active session; the handler receives only a status, not an
        /// AuthenticationResponseModel.
        /// </summary>
        public void Logout(Action<ResponseTypes> responseHandler) {
            var op = new OpModel {
                Action = "User_Logout",
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,
                UserId = Manager.activeSession.Id,
                Token = Manager.activeSession.SessionToken,
            };

            // Declared outside the callback and captured by it, so the failure branch can
            // overwrite it before the handler runs; SUCCESS stands unless the server reports a
            // failure.
            var status = ResponseTypes.SUCCESS;
            Manager.SendWebOp(op, (bool success, string response) => {
                if (!success) {
                    UnityEngine.Debug.LogErrorFormat("Failed to logout. Error [{0}]", response);
                    status = ResponseTypes.FAILED_BAD_DATA;
                } else {
                    // The session is cleared only on confirmed success; after a failed logout it
                    // stays set.
                    Manager.activeSession = null;
                }

                if (responseHandler != null) {
                    responseHandler(status);
                }
            });
        }

        /// <summary>
        /// Both module hooks are empty; this module needs no setup or teardown.
        /// </summary>
        public void OnLoad() {
        }

        public void OnUnload() {
        }
    }
}
