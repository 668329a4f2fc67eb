using Norvelia;

namespace Norvelia.Core.Client.Modules.Accounts {
    /// <summary>
    /// Placeholder module with no behaviour.
    /// </summary>
    public class FacebookAccount : IModule {
        public void OnLoad() {
        }

        public void OnUnload() {
        }
    }
}
