/*
 * Ad module whose loading step polls IsReady on each update through ThreadedDelegate until it
 * reports ready or the timeout passes. OnLoad reads that timeout from the AdsSettings asset; until
 * OnLoad runs, the timeout is 0.
 */
using UnityEngine;
using System;
using Norvelia;
using static Norvelia.Ads;
using Norvelia.Core.Client.Utilities;

namespace Norvelia.Core.Client.Modules.Ads {
    public class UnityAds : IAds, IModule {
        AdTypes IAds.Type { get { return AdTypes.Unity; } }

        public bool running { get; set; }
        public float timeout { get; set; }
        public AdsSettings cachedSettings;

        public void SetTimeout(float timeout) {
            this.timeout = timeout;
        }

        public bool IsSupported() {
            return false;
        }

        public bool IsReady(string zone = null) {
            return true;
        }

        /// <summary>
        /// startTime is taken once, so the timeout counts from this call. With a timeout of 5, the
        /// handler gets Failed on the first poll more than 5 seconds later. The callback returns
        /// false once it has reported either outcome, and true while it is still waiting.
        /// </summary>
        public void LoadAd(string zone = null, Action<AdState> onReadyHandler = null) {
            var startTime = DateTime.Now;
            ThreadedDelegate.ExecuteUpdateLoop(() => {
                if (IsReady(zone)) {
                    if (onReadyHandler != null) {
                        onReadyHandler(AdState.Ready);
                    }
                    return false;
                } else if ((DateTime.Now - startTime).TotalSeconds > timeout) {
                    if (onReadyHandler != null) {
                        onReadyHandler(AdState.Failed);
                    }
                    return false;
                }
                return true;
            });
        }

        public void ShowAd(string zone = null, Action<AdState> onCompleteHandler = null) {
        }

        public void OnLoad() {
            // Loads the asset named by Manager.ResourcePath plus "Ads"; if no such asset exists,
            // Resources.Load gives null and the next line throws.
            cachedSettings = (AdsSettings)Resources.Load(string.Format("{0}Ads", Manager.ResourcePath), typeof(AdsSettings));
            SetTimeout(cachedSettings.LoadTimeOut);
        }

        public void OnUnload() {
        }
    }
}
