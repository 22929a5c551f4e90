// Stand-in for the Android side: the Unity activity and the native SDK agents (a device and
// sign-in, billing and ad services, not rebuilt here). It answers the Java calls that return a
// value, from its settings and from what it was sent. It sends no callbacks by itself: the host
// sends the recv… messages that a native SDK would, and it never reports a purchase as paid.
using System;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace HostSide
{
    public static class JavaSide
    {
        public static string ChannelId { get; set; } = "0";
        public static bool CanShowExitDialog { get; set; }
        public static string AndroidId { get; set; } = "android-id-0";
        public static string DeviceId { get; set; } = "device-id-0";

        /// <summary>Answers the bridge's calls from now on.</summary>
        public static void Install()
        {
            AndroidJavaObject.handler = Answer;
        }

        static object Answer(JavaCall call, Type returnType)
        {
            switch (call.member)
            {
                case "currentActivity":
                    return new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
                case "getUnlinkAgent":
                    return new AndroidJavaObject((string)call.args[0]);
                case "callIsAdReady":
                    return WasLoaded(call.target, (string)call.args[0]);
                case "callGetChannelId":
                    return ChannelId;
                case "callCanShowExitDialog":
                    return CanShowExitDialog;
                case "getAndroidID":
                    return AndroidId;
                case "getDeviceId":
                    return DeviceId;
                default:
                    return null;
            }
        }

        /// <summary>An ad is ready once its agent was sent callLoadAd for it, or callLoadAllAd listing it.</summary>
        static bool WasLoaded(AndroidJavaObject agent, string adId)
        {
            return AndroidJavaObject.Calls.Where(c => c.target == agent).Any(c =>
                c.member == "callLoadAd" && (string)c.args[0] == adId ||
                c.member == "callLoadAllAd" && JsonDocument.Parse((string)c.args[0]).RootElement.EnumerateArray()
                    .Any(ad => ad.TryGetProperty("adId", out var id) && id.GetString() == adId));
        }
    }
}
