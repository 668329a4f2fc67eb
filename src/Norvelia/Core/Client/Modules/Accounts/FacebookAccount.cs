/*
 * Facebook-backed counterpart of the email account module. Create, Login and Bind go through
 * SignIn, which hands an AuthenticationModel to a callback that builds and sends the server op.
 * NewOp fills in the shared application and organization ids and, for operations on an existing
 * account, the user id and token from Manager.activeSession. Successful Create and Login pass
 * through OpenSession, which stores the new session in Manager.activeSession; Respond builds every
 * other answer with Method Facebook and no session.
 */
using System;
using Facebook.Unity;
using Norvelia;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;
using static Norvelia.Accounts;
using ResponseTypes = Norvelia.Manager.ResponseTypes;

namespace Norvelia.Core.Client.Modules.Accounts {
    /// <summary>
    /// Facebook sign-in module: without info, each call first logs in to Facebook and sends that user
    /// id and access token as the credentials; the outcome reaches the optional handler.
    /// </summary>
    public class FacebookAccount : IAccounts, IModule {
        AuthenticationMethods IAccounts.Type { get { return AuthenticationMethods.Facebook; } }

        public void Create(CreateUserModel info, Action<AuthenticationResponseModel> responseHandler) {
            // Only the authentication part of info is used: a null info, or a null
            // AuthenticationInfo, triggers the Facebook login. The request then carries a fresh
            // CreateUserModel that holds nothing but those credentials.
            SignIn(info == null ? null : info.AuthenticationInfo, responseHandler, (AuthenticationModel auth) => {
                var op = NewOp("User_Create", false);
                op.Data = Manager.Serialize(new CreateUserModel { AuthenticationInfo = auth });

                Manager.SendWebOp(op, (bool success, string response) => {
                    if (success) {
                        OpenSession(response, responseHandler);
                        return;
                    }

                    UnityEngine.Debug.LogErrorFormat("Failed to create account. Error [{0}]", response);
                    // Here "417" maps to FAILED_USER_EXISTS, whereas the email module maps it to
                    // FAILED_INVALID_EMAIL. "500" is checked first, so text containing both codes
                    // counts as a server error.
                    if (response.Contains("500")) {
                        Respond(responseHandler, ResponseTypes.FAILED_SERVER_ERROR);
                    } else if (response.Contains("417")) {
                        Respond(responseHandler, ResponseTypes.FAILED_USER_EXISTS);
                    } else {
                        Respond(responseHandler, ResponseTypes.FAILED_BAD_DATA);
                    }
                });
            });
        }

        public void Login(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler) {
            // auth is either the given info or the credentials from the Facebook login; its Id
            // appears in the failure log.
            SignIn(info, responseHandler, (AuthenticationModel auth) => {
                var op = NewOp("User_Login", false);
                op.Data = Manager.Serialize(auth);

                Manager.SendWebOp(op, (bool success, string response) => {
                    if (success) {
                        OpenSession(response, responseHandler);
                        return;
                    }

                    UnityEngine.Debug.LogErrorFormat("LoginResponse [Facebook]: Failed to login with Facebook user [{0}]. Error [{1}]", auth.Id, response);
                    // Only "500" is told apart; every other failure becomes FAILED_BAD_DATA.
                    Respond(responseHandler, response.Contains("500") ? ResponseTypes.FAILED_SERVER_ERROR : ResponseTypes.FAILED_BAD_DATA);
                });
            });
        }

        /// <summary>
        /// Requires an active session. A "417" means this Facebook user is already bound to an account.
        /// </summary>
        public void Bind(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler) {
            SignIn(info, responseHandler, (AuthenticationModel auth) => {
                // The session is read when this op is built, after any Facebook login completes,
                // not at the moment Bind is called.
                var op = NewOp("User_Bind", true);
                op.Data = Manager.Serialize(auth);

                Manager.SendWebOp(op, (bool success, string response) => {
                    if (!success) {
                        UnityEngine.Debug.LogErrorFormat("Failed to bind account. Error [{0}]", response);
                        Respond(responseHandler, response.Contains("417") ? ResponseTypes.FAILED_BINDING_EXISTS : ResponseTypes.FAILED_SERVER_ERROR);
                        return;
                    }

                    // Bindings changes only after the server confirms the bind.
                    Manager.activeSession.Bindings.Add((int)AuthenticationMethods.Facebook);
                    Respond(responseHandler, ResponseTypes.SUCCESS);
                });
            });
        }

        /// <summary>
        /// Without info, the request names the Facebook method on this platform.
        /// </summary>
        public void Unbind(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler) {
            // Unlike Bind, no Facebook login happens here: the active session is read immediately,
            // and any failure is reported as FAILED_BAD_DATA.
            var op = NewOp("User_Unbind", true);
            op.Data = Manager.Serialize(info ?? new AuthenticationModel { Method = (int)AuthenticationMethods.Facebook, Platform = (int)Manager.GetPlatform() });

            Manager.SendWebOp(op, (bool success, string response) => {
                if (!success) {
                    UnityEngine.Debug.LogErrorFormat("Failed to unbind account. Error [{0}]", response);
                    Respond(responseHandler, ResponseTypes.FAILED_BAD_DATA);
                    return;
                }

                Manager.activeSession.Bindings.Remove((int)AuthenticationMethods.Facebook);
                Respond(responseHandler, ResponseTypes.SUCCESS);
            });
        }

        /// <summary>
        /// Requires an active session, which is cleared only when the server confirms.
        /// </summary>
        public void Logout(Action<ResponseTypes> responseHandler) {
            Manager.SendWebOp(NewOp("User_Logout", true), (bool success, string response) => {
                var status = ResponseTypes.SUCCESS;
                if (!success) {
                    UnityEngine.Debug.LogErrorFormat("Failed to logout. Error [{0}]", response);
                    status = ResponseTypes.FAILED_BAD_DATA;
                } else {
                    // Clearing the shared session removes the user id and token that NewOp
                    // supplies to later Bind, Unbind and Logout calls.
                    Manager.activeSession = null;
                }

                if (responseHandler != null) {
                    responseHandler(status);
                }
            });
        }

        public void OnLoad() {
        }

        public void OnUnload() {
        }

        /// <summary>
        /// Given credentials are sent as they are; without them the Facebook login supplies them, and a
        /// failed login answers FAILED_FACEBOOK_LOGIN without sending anything.
        /// </summary>
        private void SignIn(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler, Action<AuthenticationModel> send) {
            if (info != null) {
                send(info);
                return;
            }

            // Asks only for the public_profile read permission. A cancelled login comes back
            // without an access token and so takes the failure path below.
            FB.LogInWithReadPermissions(new[] { "public_profile" }, (ILoginResult result) => {
                // Either an SDK error or a missing token counts as a failed login; when only the
                // token is missing, Error is null and the log shows it as empty.
                if (result.Error != null || result.AccessToken == null) {
                    UnityEngine.Debug.LogErrorFormat("Facebook login failed. Error [{0}]", result.Error);
                    Respond(responseHandler, ResponseTypes.FAILED_FACEBOOK_LOGIN);
                    return;
                }

                // The Facebook user id and token string become the credentials, together with this
                // platform and the location values held by Manager.
                send(new AuthenticationModel {
                    Id = result.AccessToken.UserId,
                    Token = result.AccessToken.TokenString,
                    Method = (int)AuthenticationMethods.Facebook,
                    Platform = (int)Manager.GetPlatform(),
                    Latitude = Manager.User_Location_Latitude,
                    Longitude = Manager.User_Location_Longitude
                });
            });
        }

        /// <summary>
        /// Bind, Unbind and Logout pass true; the shared session must be set at that point, or
        /// reading its Id throws.
        /// </summary>
        private OpModel NewOp(string action, bool withSession) {
            var op = new OpModel {
                Action = action,
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId
            };

            if (withSession) {
                op.UserId = Manager.activeSession.Id;
                op.Token = Manager.activeSession.SessionToken;
            }

            return op;
        }

        private void OpenSession(string response, Action<AuthenticationResponseModel> responseHandler) {
            // A null deserialization result keeps any previous session and reports
            // FAILED_BAD_DATA.
            var session = Manager.Deserialize<SessionModel>(response);
            if (session == null) {
                UnityEngine.Debug.LogErrorFormat("Unable to sign in with Facebook. Session was null");
                Respond(responseHandler, ResponseTypes.FAILED_BAD_DATA);
                return;
            }

            Manager.activeSession = session;
            if (responseHandler != null) {
                // Only this success path carries the session back to the caller; Respond never
                // does.
                responseHandler(new AuthenticationResponseModel { Method = AuthenticationMethods.Facebook, Status = ResponseTypes.SUCCESS, Session = session });
            }
        }

        /// <summary>
        /// Every non-session answer goes through here so it carries Method Facebook; with a null
        /// handler it does nothing.
        /// </summary>
        private void Respond(Action<AuthenticationResponseModel> responseHandler, ResponseTypes status) {
            if (responseHandler != null) {
                responseHandler(new AuthenticationResponseModel { Method = AuthenticationMethods.Facebook, Status = status });
            }
        }
    }
}
