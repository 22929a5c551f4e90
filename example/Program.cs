// The start: plays the host's part (Unity's and Android's) around CoreKit and no more. It writes a
// distro config as the editor's sync button does, boots the hub, reports the Android agents, answers
// each link with recvSdkInitSuccess as a native SDK does, runs a few frames and prints the result.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreKit.Agent;
using CoreKit.Config;
using HostSide;
using UnityEngine;

// Both paths must be set before the config is saved and the host is booted. Each folder is created
// beside the program's binaries, and its full path is stored.
Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "persistent")).FullName;
Application.streamingAssetsPath = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "StreamingAssets")).FullName;

// Every Android-backed agent in the config gets the same version string, "1.0.0".
AndroidAgentInfo Android(AndroidAgentType type) => new AndroidAgentInfo { androidAgent = type, version = "1.0.0" };
// One agent of each kind is configured: account, pay, ad with two slots, and special. Each agent
// pairs a Unity-side agent with an Android agent type and the SDK parameters it needs.
var build = new SdkConfigBuild
{
    channelType = ChannelType.GooglePlay,
    packageName = "com.example.game",
    accountAgentConfigs = { new AccountAgentConfig { unityAgent = UnityAccountAgent.AndroidAccountAgent, androidAgentInfo = Android(AndroidAgentType.KuaiShouAccount), sdkParams = { ["appId"] = "ks-app" } } },
    payAgentConfigs = { new PayAgentConfig { unityAgent = UnityPayAgent.GooglePlayPayAgent, androidAgentInfo = Android(AndroidAgentType.GooglePlayPay), sdkParams = { ["publicKey"] = "gp-key" } } },
    adAgentConfigs =
    {
        new AdAgentConfig
        {
            unityAgent = UnityAdAgent.AndroidAdAgent, androidAgentInfo = Android(AndroidAgentType.Game4399Ad), sdkParams = { ["adAppId"] = "ad-app" },
            ads = { new AdConfig { adType = AdType.RewardVideo, adName = "reward", adId = "ad-1" }, new AdConfig { adType = AdType.Banner, adName = "banner", adId = "ad-2" } }
        }
    },
    specialAgentConfigs = { new SpecialAgentConfig { unityAgent = UnitySpecialAgent.AndroidSpecialAgent, androidAgentInfo = Android(AndroidAgentType.KuaiShouSpecial), sdkParams = { ["channel"] = "ks" } } },
};
var gameConfig = new GameConfig { Id = "1", Name = "example", Version = "1.0.0", Distro = { Id = "1", Name = "example", BuildConfig = build } };
// The config is written into the streaming-assets folder set above, and this happens before the
// host is booted.
SdkConfigManager.SaveConfig(gameConfig, Application.streamingAssetsPath + "/distroConfig.bytes");

JavaSide.Install();
EngineHost.Boot();
// The link calls are gathered from the recorded Java calls only after this message. So it must
// come first, or the list on the next line would be empty.
GameObject.Find("AgentHub").SendMessage("recvAndroidAgentCreated");
var links = AndroidJavaObject.Calls.Where(c => c.member == "callLinkAgent").ToList();
foreach (var link in links)
{
    // The first argument of each recorded callLinkAgent is the name of the GameObject to answer.
    // The empty string stands for the reply a native SDK gives on a successful init.
    GameObject.Find((string)link.args[0]).SendMessage("recvSdkInitSuccess", "");
}
// Frames run only after every link has been answered, so each frame sees agents that have had
// their init reply.
for (var i = 0; i < 3; i++)
{
    EngineHost.Frame();
}

Console.WriteLine();
Console.WriteLine("Agents:");
// This lists every agent the hub holds, with its runtime type and whether its link completed.
foreach (var agent in AgentHub.Instance.GetAgents<SdkAgent>())
{
    Console.WriteLine($"  {agent.name} ({agent.GetType().Name}) linked: {agent.Linked}");
}
Console.WriteLine("Links:");
foreach (var link in links)
{
    // Each line shows the Java class that received callLinkAgent and the two arguments recorded
    // with the call.
    Console.WriteLine($"  {link.target.className} <- {link.args[0]} {link.args[1]}");
}
Console.WriteLine($"AgentHub.Instance.Inited: {AgentHub.Instance.Inited}");
