/*
 * Gives each test the same starting point and the same probes. Reset clears the engine host, the
 * recorded Java calls and the logs and returns JavaSide to its defaults. Boot then writes a distro
 * config built from the given agent configs, loads it, boots the engine and by default sends
 * recvAndroidAgentCreated so the agents link at once. The factory methods fix the Android types
 * and params that tests later assert on, and Calls and Logged read back what was recorded. Because
 * Boot calls Reset, any JavaSide value a test relies on must be set after Boot.
 */
using System.Collections.Concurrent;
using System.Linq;
using CoreKit.Agent;
using CoreKit.Config;
using HostSide;
using UnityEngine;

namespace CoreKit.Tests
{
    /// <summary>Plays the host's part for the tests: saves a distro config, boots the hub, links it.</summary>
    static class Hub
    {
        /// <summary>
        /// A concurrent queue, because the log handler below can run on any thread.
        /// </summary>
        public static readonly ConcurrentQueue<(string message, LogType type)> Logs = new();

        static Hub()
        {
            // Subscribed once, in the static constructor, so every later log is kept until Reset
            // clears the queue.
            Application.logMessageReceivedThreaded += (message, _, type) => Logs.Enqueue((message, type));
        }

        /// <summary>
        /// The path LoadGameConfig reads; ConfigTests writes and deletes this same file.
        /// </summary>
        public static string ConfigPath => Application.streamingAssetsPath + "/distroConfig.bytes";

        /// <summary>An empty scene, no Java calls and no logs yet, the Java side answering with its defaults.</summary>
        public static void Reset()
        {
            EngineHost.Reset();
            AndroidJavaObject.ClearCalls();
            Logs.Clear();
            JavaSide.ChannelId = "0";
            JavaSide.CanShowExitDialog = false;
            JavaSide.Install();
        }

        public static AgentHub Boot(params AgentConfig[] configs) => Boot(true, configs);

        /// <summary>
        /// Passing false leaves the agents unlinked so a test can act before sending the created
        /// message itself.
        /// </summary>
        public static AgentHub Boot(bool androidCreated, params AgentConfig[] configs)
        {
            Reset();
            var build = new SdkConfigBuild();
            // Each config goes to the list for its runtime kind, keeping its order within that
            // kind.
            build.accountAgentConfigs.AddRange(configs.OfType<AccountAgentConfig>());
            build.payAgentConfigs.AddRange(configs.OfType<PayAgentConfig>());
            build.adAgentConfigs.AddRange(configs.OfType<AdAgentConfig>());
            build.specialAgentConfigs.AddRange(configs.OfType<SpecialAgentConfig>());
            SdkConfigManager.SaveConfig(new GameConfig { Distro = { BuildConfig = build } }, ConfigPath);
            SdkConfigManager.LoadGameConfig();
            EngineHost.Boot();
            if (androidCreated) GameObject.Find("AgentHub").SendMessage("recvAndroidAgentCreated");
            return AgentHub.Instance;
        }

        internal static AndroidAgentInfo Android(AndroidAgentType type, string version = "1.0") => new() { androidAgent = type, version = version };

        /// <summary>
        /// The appId param is what appears as the link JSON in AgentHubTests.
        /// </summary>
        public static AccountAgentConfig Account(UnityAccountAgent agent, AndroidAgentType android = AndroidAgentType.KuaiShouAccount) =>
            new() { unityAgent = agent, androidAgentInfo = Android(android), sdkParams = { ["appId"] = "a1" } };

        public static PayAgentConfig Pay(UnityPayAgent agent, AndroidAgentType android = AndroidAgentType.KuaiShouPay) =>
            new() { unityAgent = agent, androidAgentInfo = Android(android) };

        /// <summary>
        /// Every ad config uses the Game4399Ad Android type, whichever Unity agent is chosen.
        /// </summary>
        public static AdAgentConfig Ad(UnityAdAgent agent, params AdConfig[] ads) =>
            new() { unityAgent = agent, androidAgentInfo = Android(AndroidAgentType.Game4399Ad), ads = ads.ToList() };

        public static AdConfig AdSlot(string name, string id) => new() { adName = name, adId = id, adType = AdType.RewardVideo };

        public static SpecialAgentConfig Special(UnitySpecialAgent agent) =>
            new() { unityAgent = agent, androidAgentInfo = Android(AndroidAgentType.KuaiShouSpecial) };

        /// <summary>The hub's agent of exactly this type.</summary>
        public static T Agent<T>() where T : SdkAgent => AgentHub.Instance.GetAgents<T>().First(a => a.GetType() == typeof(T));

        /// <summary>What a native SDK does: a message to the agent's GameObject, found by its path.</summary>
        public static void Send(SdkAgent agent, string method, string arg = "") =>
            GameObject.Find("AgentHub/" + agent.name).SendMessage(method, arg);

        /// <summary>
        /// Filters by member name only, across all Java classes, in the order the calls were made.
        /// </summary>
        public static JavaCall[] Calls(string member) => AndroidJavaObject.Calls.Where(c => c.member == member).ToArray();

        public static bool Logged(string text) => Logs.Any(l => l.message.Contains(text));
    }
}
