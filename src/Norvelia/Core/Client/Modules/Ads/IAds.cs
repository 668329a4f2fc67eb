/*
 * Contract for an ad provider module that reports its ad type and holds a timeout and a running
 * flag. Every load and show call takes an optional zone and reports an AdState to a callback.
 */
using System;

using static Norvelia.Ads;

namespace Norvelia.Core.Client.Modules.Ads
{
    public interface IAds : IModule
    {
        AdTypes Type { get; }

        float timeout { get; set; }
        bool running { get; set; }

        void SetTimeout(float timeout);
        bool IsSupported();

        bool IsReady(string zone = null);
        void LoadAd(string zone = null, Action<AdState> onReadyHandler = null);
        void ShowAd(string zone = null, Action<AdState> onCompleteHandler = null);
    }
}
