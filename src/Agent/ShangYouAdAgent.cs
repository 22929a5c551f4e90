/*
 * Ad agent that keeps one ad config list for several store channels and picks entries by a name
 * suffix. The native side reports a numeric channel id, which GetChannelName maps to a ChannelInfo
 * member name and caches. Linking and load-all send only the configs whose adName ends with "_"
 * plus that name. Show, load and readiness checks append the same suffix before lookup, so
 * "reward" becomes "reward_" plus the channel name.
 */
using System;
using System.Linq;
using CoreKit.Config;
using CoreKit.Util;
using UnityEngine;
using UnityEngine.Scripting;

namespace CoreKit.Agent
{
    [Preserve]
    public class ShangYouAdAgent : BaseAdAgent
    {
        private string ChannelName = "";
        private AdConfig adConfig;

        public override void LinkAgent(AndroidJavaObject androidAgent)
        {
            base.LinkAgent(androidAgent);
            var adConfigsByChannel = adAgentConfig.ads.Where(ad => ad.adName.EndsWith("_" + GetChannelName())).ToList();
            Call("callSyncAdConfigs", JsonUtil.ToJson(adConfigsByChannel, false));
        }

        public override void callSetAdPersonalized(string type)
        {
            // The type string must parse as an integer, or int.Parse throws.
            Call("callSetAdPersonalized", int.Parse(type));
        }

        public override void callEntryAdScenario(string adName, string sceneId)
        {
            // Looks up adName as given, without the channel suffix that the other lookups add.
            adConfig = GetAdByName(adName);
            Call("callEntryAdScenario", adConfig.adId, adConfig.adType.ToString());
        }


        public override void callLoadAllAd()
        {
            var adConfigsByChannel = adAgentConfig.ads.Where(ad => ad.adName.EndsWith("_" + GetChannelName())).ToList();
            Call("callLoadAllAd", JsonUtil.ToJson(adConfigsByChannel, false));
        }

        public override void callShowAd(string adName, Action onAdComplete, Action onAdFail)
        {
            adName = adName + "_" + GetChannelName();
            adConfig = GetAdByName(adName);
            // Base handling runs with the suffixed name before the native show call.
            base.callShowAd(adName, onAdComplete, onAdFail);
            Call("callShowAd", adConfig.adId, adConfig.adType.ToString());
        }

        public override void callLoadAd(string adName)
        {
            adName = adName + "_" + GetChannelName();
            adConfig = GetAdByName(adName);
            Call("callLoadAd", adConfig.adId, adConfig.adType.ToString());
        }

        public override bool callIsAdReady(string adName)
        {
            adName = adName + "_" + GetChannelName();
            adConfig = GetAdByName(adName);
            return this.Call<bool>("callIsAdReady", adConfig.adId, adConfig.adType.ToString());
        }

        public string callGetChannelId()
        {
            return Call<string>("callGetChannelId");
        }

        private string GetChannelName()
        {
            if (string.IsNullOrEmpty(ChannelName))
            {
                // A boxed enum's GetHashCode equals its underlying int, so this compares member
                // values with the parsed id; the native id is fetched and parsed again on each
                // pass.
                foreach (var value in Enum.GetValues(typeof(ChannelInfo)))
                {
                    if (value.GetHashCode() == int.Parse(callGetChannelId()))
                    {
                        ChannelName = value.ToString();
                        return ChannelName;
                    }
                }
            }

            // When no member matches, the empty name is returned and not cached, so the next call
            // asks the native side again.
            return ChannelName;
        }
    }

    internal enum ChannelInfo
    {
        Oppo = 11,
        Vivo = 12,
        Huawei = 13,
        Uc = 14,
        Xiaomi = 16,
        Meizu = 19,
        Wdj = 33,
    }
}
