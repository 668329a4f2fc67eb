/*
 * Numbers each service module kind explicitly and defines the load and unload hooks that the
 * Accounts, Ads, Analytics, Data and Events interfaces extend.
 */
namespace Norvelia.Core.Client.Modules
{
    public enum Modules
    {
        /// <summary>
        /// Zero, so an unassigned Modules value reads as Unknown.
        /// </summary>
        Unknown                 = 0,
        Accounts                = 1,
        Ads                     = 2,
        Analytics               = 3,
        Data                    = 4,
        Events                  = 5,
        Leaderboards            = 6,
        Reports                 = 7,
        Social                  = 8,
        Transactions            = 9,
    }

    public interface IModule
    {
        void OnLoad();
        void OnUnload();
    }
}
