/*
 * Checks how AgentHub builds its agents from the saved distro config and links them to the Java
 * side. Hub.Boot writes the config, loads it, boots the engine host and usually sends
 * recvAndroidAgentCreated; the tests then read the agents' types, the recorded Java calls and the
 * logs. Linking waits for that created message, and Inited turns true only after every linked
 * agent reports init success. The special and native agents are checked for what they answer from
 * Java and which callback events they raise.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CoreKit.Agent;
using CoreKit.Config;
using HostSide;
using UnityEngine;
using Xunit;

namespace CoreKit.Tests
{
    public class AgentHubTests
    {
        [Fact]
        public void BootCreatesAgentsFromConfig()
        {
            // Four configs produce five SdkAgents, because the hub also adds the BaseNativeAgent
            // found under AgentHub/BaseNativeAgent_0.
            var hub = Hub.Boot(Hub.Account(UnityAccountAgent.AndroidAccountAgent), Hub.Pay(UnityPayAgent.GooglePlayPayAgent),
                Hub.Ad(UnityAdAgent.AndroidAdAgent), Hub.Special(UnitySpecialAgent.AndroidSpecialAgent));

            Assert.IsType<AndroidAccountAgent>(hub.Account);
            Assert.IsType<GooglePlayPayAgent>(hub.Pay);
            Assert.IsType<AndroidAdAgent>(hub.Ad);
            Assert.IsType<AndroidSpecialAgent>(hub.Special);
            Assert.Same(hub.GetAgent<BaseNativeAgent>(), GameObject.Find("AgentHub/BaseNativeAgent_0").GetComponent<BaseNativeAgent>());
            Assert.Equal(5, hub.GetAgents<SdkAgent>().Count);
        }

        [Fact]
        public void EmptyListsGiveEmptyAgents()
        {
            // With no configs each slot falls back to its Empty agent, nothing is queried for
            // unlinking and the hub counts as inited at once.
            var hub = Hub.Boot();

            Assert.IsType<EmptyAccountAgent>(hub.Account);
            Assert.IsType<EmptyPayAgent>(hub.Pay);
            Assert.IsType<EmptyAdAgent>(hub.Ad);
            Assert.IsType<EmptySpecialAgent>(hub.Special);
            Assert.Empty(Hub.Calls("getUnlinkAgent"));
            Assert.True(hub.Inited);
        }

        [Fact]
        public void UnknownAgentNameIsLoggedAndSkipped()
        {
            // CoreKit.Agent has no IOSAccountAgent class, so the name is logged and no account
            // agent is made, while the pay agent still builds.
            var hub = Hub.Boot(Hub.Account(UnityAccountAgent.IOSAccountAgent), Hub.Pay(UnityPayAgent.AndroidPayAgent));

            Assert.True(Hub.Logged("Class Not Fount: CoreKit.Agent.IOSAccountAgent"));
            Assert.Empty(hub.GetAgents<BaseAccountAgent>());
            Assert.IsType<AndroidPayAgent>(hub.Pay);
        }

        [Fact]
        public void MissingConfigIsLoggedAndMakesNoAgent()
        {
            // The config file is deleted and the static cached _gameConfig is cleared by
            // reflection, so the boot cannot reuse a config from an earlier test.
            Hub.Reset();
            File.Delete(Hub.ConfigPath);
            typeof(SdkConfigManager).GetField("_gameConfig", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            // Booting without Hub.Boot leaves no config; the ArgumentNullException is logged
            // rather than thrown, and not even the native agent is made.
            EngineHost.Boot();

            Assert.Contains(Hub.Logs, l => l.type == LogType.Exception && l.message.StartsWith("ArgumentNullException"));
            Assert.Empty(AgentHub.Instance.GetAgents<SdkAgent>());
        }

        [Fact]
        public void LinksOnlyOnceBothSidesAreCreatedAndInitsPerAgent()
        {
            var ads = new[] { Hub.AdSlot("reward", "ad-1") };
            var hub = Hub.Boot(false, Hub.Account(UnityAccountAgent.AndroidAccountAgent), Hub.Pay(UnityPayAgent.AndroidPayAgent),
                Hub.Ad(UnityAdAgent.AndroidAdAgent, ads), new SpecialAgentConfig { unityAgent = UnitySpecialAgent.AndroidSpecialAgent });
            Assert.Empty(Hub.Calls("callLinkAgent"));

            // The created message is what starts linking, so callLinkAgent only appears after it.
            GameObject.Find("AgentHub").SendMessage("recvAndroidAgentCreated");

            var link = Hub.Calls("callLinkAgent").First();
            Assert.Equal("com.braronia.sdk.agent.KuaiShouAccountAgent", link.target.className);
            // Linking passes the agent's GameObject path and its sdkParams as JSON; the pay agent
            // has no params, so it sends "{}".
            Assert.Equal(new object[] { "AgentHub/AndroidAccountAgent_0", "{\"appId\":\"a1\"}" }, link.args);
            Assert.Equal(new object[] { "AgentHub/AndroidPayAgent_0", "{}" }, Hub.Calls("callLinkAgent")[1].args);
            // Ad slots are synced as a JSON array carrying adType by name, adName and adId.
            Assert.Equal("[{\"adType\":\"RewardVideo\",\"adName\":\"reward\",\"adId\":\"ad-1\"}]", Hub.Calls("callSyncAdConfigs").Single().args[0]);
            Assert.All(new SdkAgent[] { hub.Account, hub.Pay, hub.Ad }, a => Assert.True(a.Linked));
            Assert.False(hub.Special.Linked);
            Assert.DoesNotContain(Hub.Logs, l => l.type == LogType.Exception);

            Assert.False(hub.Inited);
            // The account's init alone is not enough, because the linked pay agent has not
            // reported yet; the unlinked special agent is not waited for.
            Hub.Send(hub.Account, "recvSdkInitSuccess");
            Assert.False(hub.Inited);
            Hub.Send(hub.Pay, "recvSdkInitSuccess");
            Assert.True(hub.Inited);

            Type returnType = null;
            // The handler records the result type of each Java call; it stays null because
            // CallStatic asks for no typed result, and the string array reaches Java as a single
            // argument.
            AndroidJavaObject.handler = (_, type) => returnType = type;
            hub.Pay.CallStatic("setDebug", new[] { "on" });
            Assert.Equal(new object[] { new[] { "on" } }, Hub.Calls("setDebug").Single().args);
            Assert.Null(returnType);
        }

        [Fact]
        public void SpecialAnswersComeFromJavaAndTheHubFollows()
        {
            var hub = Hub.Boot(Hub.Special(UnitySpecialAgent.AndroidSpecialAgent));
            // Set after Boot because Boot's Reset restores the defaults; the answers are read from
            // Java at call time, so these values are what come back.
            JavaSide.ChannelId = "33";
            JavaSide.CanShowExitDialog = true;

            hub.Special.callPrivacyAgree();

            Assert.Single(Hub.Calls("callPrivacyAgree"));
            Assert.True(hub.Special.callCanShowExitDialog());
            // The hub's own calls forward to the special agent and return the same answers.
            Assert.True(hub.callCanShowExitDialog());
            Assert.Equal("33", hub.Special.callGetChannelId());
            Assert.Equal("33", hub.callGetChannelId());
        }

        [Fact]
        public void EmptySpecialAgentAnswersNoExitAndNoChannel()
        {
            var hub = Hub.Boot();

            Assert.False(hub.callCanShowExitDialog());
            Assert.Equal("", hub.callGetChannelId());
        }

        [Fact]
        public void NativeAgentStartsExitsAndRaisesScreenshotEvents()
        {
            var hub = Hub.Boot();
            // The native agent exists even when no agent configs are given.
            var native = hub.GetAgent<BaseNativeAgent>();
            string noPermission = null, screenshot = null, media = null;
            hub.Callback.onScreenShotNoPermission += e => noPermission = e;
            hub.Callback.onDetectScreenShot += e => screenshot = e;
            hub.Callback.onMediaChange += e => media = e;

            native.onStartGame();
            native.showExitDialog("x");
            native.toast("hi");
            // Calls Init on the ScreenShotUtil Java class.
            native.InitScreenShotUtil(true);
            // Each recv message raises the matching hub Callback event with its string argument.
            Hub.Send(native, "recvScreenShotNoPermission", "denied");
            Hub.Send(native, "recvDetectScreenShot", "/shot.png");
            Hub.Send(native, "recvMediaChange", "content://1");
            // Confirming the exit asks the application to quit.
            GameObject.Find("AgentHub/BaseNativeAgent_0").SendMessage("recvConfirmExit");

            Assert.Equal("0", File.ReadAllText(Application.persistentDataPath + "/order_restore_times"));
            Assert.Equal(new object[] { "x" }, Hub.Calls("showExitDialog").Single().args);
            Assert.Equal(new object[] { "hi" }, Hub.Calls("toast").Single().args);
            Assert.Equal("com.braroniasdk.sdkbridge.util.ScreenShotUtil", Hub.Calls("Init").Single().target.className);
            Assert.Equal(JavaSide.AndroidId, native.getAndroidID());
            Assert.Equal(JavaSide.DeviceId, native.getDeviceId());
            Assert.Equal(("denied", "/shot.png", "content://1"), (noPermission, screenshot, media));
            Assert.True(Application.quitRequested);
        }
    }
}
