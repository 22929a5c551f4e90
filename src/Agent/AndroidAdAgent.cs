/*
 * Android-backed ad agent that turns Unity-side ad names into the configured ad id and type string
 * before calling the linked Java agent. Linking pushes the whole ad list as JSON, so the Java side
 * receives every configured ad.
 */
using CoreKit.Config;
using CoreKit.Util;
using UnityEngine;

namespace CoreKit.Agent {
    public class AndroidAdAgent : BaseAdAgent {
        /// <summary>
        /// Holds the config from the most recent name lookup; each call overwrites it.
        /// </summary>
        AdConfig adConfig;
        public override void LinkAgent(AndroidJavaObject androidAgent) {
            base.LinkAgent(androidAgent);
            Call("callSyncAdConfigs", JsonUtil.ToJson(adAgentConfig.ads, false));
        }

        public override void callEntryAdScenario(string adName, string sceneId) {
            adConfig = GetAdByName(adName);
            // adType is sent as its string form. The name must match a configured ad, because
            // GetAdByName logs and returns null otherwise.
            Call("callEntryAdScenario", adConfig.adId, $"{adConfig.adType}");
        }
        public override void callShowAd(string adName, System.Action onAdComplete, System.Action onAdFail) {
            adConfig = GetAdByName(adName);
            // The callbacks are stored before the Java call, so they are in place when results
            // come back.
            base.callShowAd(adName, onAdComplete, onAdFail);
            Call("callShowAd", adConfig.adId, $"{adConfig.adType}");
        }
        public override void callLoadAllAd() {
            // Replaces the base per-ad loop with one batched call that carries the ad list.
            Call("callLoadAllAd", JsonUtil.ToJson(adAgentConfig.ads, false));
        }
        public override void callLoadAd(string adName) {
            adConfig = GetAdByName(adName);
            Call("callLoadAd", adConfig.adId, $"{adConfig.adType}");
        }
        public override bool callIsAdReady(string adName) {
            adConfig = GetAdByName(adName);
            return Call<bool>("callIsAdReady", adConfig.adId, $"{adConfig.adType}");
        }
    }
}
