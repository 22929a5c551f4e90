/*
 * Ad formats an ad config can carry, sent to the native side by name.
 */
using CoreKit.Agent;
using UnityEngine;

namespace CoreKit.Config
{
    public enum AdType
    {
        RewardVideo,
        Interstitial,
        Banner,
        Splash
    }
}
