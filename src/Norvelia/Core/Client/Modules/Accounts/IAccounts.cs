using System;

using Norvelia.Core.Shared.Models.Client;

namespace Norvelia.Core.Client.Modules.Accounts
{
    /// <summary>
    /// Every method returns void, so results reach the caller only through the response handler.
    /// </summary>
    public interface IAccounts : IModule
    {
        Norvelia.Core.Shared.Models.AuthenticationMethods Type { get; }

        // creates a user
        void Create(CreateUserModel info, Action<Norvelia.Accounts.AuthenticationResponseModel> responseHandler);

        // login a user
        void Login(AuthenticationModel info, Action<Norvelia.Accounts.AuthenticationResponseModel> responseHandler);

        // Bind to account
        void Bind(AuthenticationModel info, Action<Norvelia.Accounts.AuthenticationResponseModel> responseHandler);

        // Unbind Account
        void Unbind(AuthenticationModel info, Action<Norvelia.Accounts.AuthenticationResponseModel> responseHandler);

        // Logout of the current account
        /// <summary>
        /// Logout reports a ResponseTypes value rather than the authentication model that the other
        /// calls pass back.
        /// </summary>
        void Logout(Action<Norvelia.Manager.ResponseTypes> responseHandler);
    }
}
