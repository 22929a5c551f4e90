/*
 * Exercises the ad agent through the test host: each test boots the hub with named ad slots, calls
 * the agent as game code would, replays native callbacks with Hub.Send, then checks the recorded
 * Java calls and the order in which the callbacks ran. Callback results depend on the order of the
 * sends, because a message only counts for the ad id that was shown and a close ends the pending
 * show. The same slot names are tried on Android, Game4399, ShangYou and empty agents to compare
 * their behaviour.
 */
using System.Collections.Generic;
using CoreKit.Agent;
using CoreKit.Config;
using HostSide;
using Xunit;

namespace CoreKit.Tests
{
    public class AdAgentTests
    {
        [Fact]
        public void ShowAdCallbacksRunOnceForThatAdsId()
        {
            // Slot names map to ad ids, "reward" to ad-1 and "banner" to ad-2, and the Java calls
            // carry the ids, not the names.
            var hub = Hub.Boot(Hub.Ad(UnityAdAgent.AndroidAdAgent, Hub.AdSlot("reward", "ad-1"), Hub.AdSlot("banner", "ad-2")));
            var events = new List<string>();

            hub.Ad.callShowAd("reward", () => events.Add("complete"), () => events.Add("fail"));
            hub.Ad.callEntryAdScenario("banner", "shop");
            // ad-2 was only passed to callEntryAdScenario and never shown, so its completion must
            // not reach the reward callbacks.
            Hub.Send(hub.Ad, "recvAdComplete", "ad-2");
            Hub.Send(hub.Ad, "recvAdComplete", "ad-1");
            // This close follows a completion, so the show ends without running the fail callback.
            Hub.Send(hub.Ad, "recvAdClose", "ad-1");
            // After the close there are no pending callbacks for ad-1, so a late completion adds
            // nothing to the events.
            Hub.Send(hub.Ad, "recvAdComplete", "ad-1");
            hub.Ad.callShowAd("reward", () => events.Add("complete 2"), () => events.Add("fail 2"));
            // This show closes without a completion, so only its fail callback runs, giving "fail
            // 2".
            Hub.Send(hub.Ad, "recvAdClose", "ad-1");

            // The arguments are the slot's ad id followed by its adType name.
            Assert.Equal(new object[] { "ad-1", "RewardVideo" }, Hub.Calls("callShowAd")[0].args);
            Assert.Equal(new object[] { "ad-2", "RewardVideo" }, Hub.Calls("callEntryAdScenario")[0].args);
            Assert.Equal(new[] { "complete", "fail 2" }, events);
        }

        [Fact]
        public void ShowOrLoadShowsWhenReadyElseLoads()
        {
            var hub = Hub.Boot(Hub.Ad(UnityAdAgent.AndroidAdAgent, Hub.AdSlot("reward", "ad-1")));
            var notReady = 0;

            // The slot is not ready yet, so the call loads it, runs the not-ready callback and
            // returns false.
            Assert.False(hub.Ad.callShowAdOrLoad("reward", null, () => notReady++));
            // The earlier load left the slot ready, so this call shows the ad and returns true
            // without calling the callback again.
            Assert.True(hub.Ad.callShowAdOrLoad("reward", null, () => notReady++));
            Hub.Send(hub.Ad, "recvAdClose", "ad-1");

            Assert.Equal(1, notReady);
            Assert.Single(Hub.Calls("callLoadAd"));
            Assert.Equal(new object[] { "ad-1", "RewardVideo" }, Hub.Calls("callShowAd")[0].args);
            Assert.DoesNotContain(Hub.Logs, l => l.type == UnityEngine.LogType.Exception);
        }

        [Fact]
        public void Game4399KeepsOnePairOfCallbacks()
        {
            var hub = Hub.Boot(Hub.Ad(UnityAdAgent.Game4399AdAgent, Hub.AdSlot("reward", "ad-1"), Hub.AdSlot("inter", "ad-2")));
            var events = new List<string>();

            // This agent keeps only one pair of callbacks, so the second show on the next line
            // replaces this pair and "complete 1" never runs.
            hub.Ad.callShowAd("reward", () => events.Add("complete 1"), () => events.Add("close 1"));
            hub.Ad.callShowAd("inter", () => events.Add("complete 2"), () => events.Add("close 2"));
            // ad-1's completion runs the pair stored last, which is "complete 2".
            Hub.Send(hub.Ad, "recvAdComplete", "ad-1");
            Hub.Send(hub.Ad, "recvAdClose", "ad-1");
            hub.Ad.callLoadAllAd();
            Assert.True(hub.Ad.callShowAdOrLoad("inter", null, null));
            Hub.Send(hub.Ad, "recvAdClose", "ad-2");

            Assert.Equal(new[] { "complete 2" }, events);
            Assert.DoesNotContain(Hub.Logs, l => l.type == UnityEngine.LogType.Exception);
            // Ad configs are synced once, at link time; callLoadAllAd and the later shows add no
            // further sync.
            Assert.Single(Hub.Calls("callSyncAdConfigs"));
            Assert.True(hub.Ad.callIsAdReady("inter"));
        }

        [Fact]
        public void ShangYouAddsTheChannelSuffixAndSyncsOnlyItsAds()
        {
            // Set before Boot and again after it, because Boot calls Reset, which sets the channel
            // id back to "0".
            JavaSide.ChannelId = "11";
            var ads = new[] { Hub.AdSlot("reward_Oppo", "o-1"), Hub.AdSlot("reward_Vivo", "v-1") };
            // Linking is held back so the channel id is in place when the created message arrives.
            var hub = Hub.Boot(false, Hub.Ad(UnityAdAgent.ShangYouAdAgent, ads));
            JavaSide.ChannelId = "11";
            UnityEngine.GameObject.Find("AgentHub").SendMessage("recvAndroidAgentCreated");

            // With channel 11 the plain name "reward" resolves to the slot suffixed _Oppo, as the
            // asserts on o-1 show.
            hub.Ad.callShowAd("reward", null, null);
            hub.Ad.callLoadAllAd();

            Assert.DoesNotContain("v-1", (string)Hub.Calls("callSyncAdConfigs")[0].args[0]);
            Assert.Contains("o-1", (string)Hub.Calls("callSyncAdConfigs")[0].args[0]);
            Assert.Equal(new object[] { "o-1", "RewardVideo" }, Hub.Calls("callShowAd")[0].args);
            Assert.DoesNotContain("v-1", (string)Hub.Calls("callLoadAllAd")[0].args[0]);
        }

        [Fact]
        public void EmptyAdAgentIsNeverReady()
        {
            // With no configs the hub uses EmptyAdAgent, which reports every name as not ready.
            var hub = Hub.Boot();

            Assert.False(hub.Ad.callShowAdOrLoad("any", null, null));
            Assert.False(hub.Ad.callIsAdReady("any"));
        }
    }
}
