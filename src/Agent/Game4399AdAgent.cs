/*
 * Forwards ad requests to the native agent, turning each ad name into its configured id and type
 * before the call. Linking first pushes the full ad config list to the native side. callShowAd
 * keeps the complete and fail callbacks until the native side answers through recvAdComplete or
 * recvAdClose, so only one show can be pending at a time.
 */
using System;
using CoreKit.Util;
using CoreKit.Config;
using UnityEngine;
using UnityEngine.Scripting;

namespace CoreKit.Agent
{
    [Preserve]
    public class Game4399AdAgent : BaseAdAgent
    {
        protected Action OnAdClose;
        protected Action OnAdComplete;
        private AdConfig adConfig;

        public override void LinkAgent(AndroidJavaObject androidAgent)
        {
            base.LinkAgent(androidAgent);
            // Runs after base linking so the native object is already set; before that, Call would
            // do nothing.
            Call("callSyncAdConfigs", JsonUtil.ToJson(adAgentConfig.ads,false));
        }

        public override void callEntryAdScenario(string adName, string sceneId)
        {
            adConfig = GetAdByName(adName);
            Call("callEntryAdScenario", adConfig.adId, adConfig.adType.ToString());
        }

        public override void callLoadAllAd()
        {
            Call("callLoadAllAd", JsonUtil.ToJson(adAgentConfig.ads,false));
        }

        public override void callShowAd(string adName, Action onAdComplete, Action onAdFail)
        {
            adConfig = GetAdByName(adName);

            // A later callShowAd overwrites both callbacks, so the callbacks of an earlier
            // unanswered show are lost.
            OnAdComplete = onAdComplete;
            OnAdClose = onAdFail;

            Call("callShowAd", adConfig.adId, adConfig.adType.ToString());
        }


        public override void callLoadAd(string adName)
        {
            adConfig = GetAdByName(adName);
            Call("callLoadAd", adConfig.adId, adConfig.adType.ToString());
        }

        public override bool callIsAdReady(string adName)
        {
            adConfig = GetAdByName(adName);
            return this.Call<bool>("callIsAdReady", adConfig.adId, adConfig.adType.ToString());
        }

        protected override void recvAdComplete(string adId)
        {
            // A completed ad is no failure, so its fail callback is dropped before close.
            OnAdClose = null;
            OnAdComplete?.Invoke();
        }

        protected override void recvAdClose(string adId)
        {
            // Reports a failure only if recvAdComplete has not already cleared this callback.
            OnAdClose?.Invoke();
        }
    }
}
