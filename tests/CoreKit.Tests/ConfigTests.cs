/*
 * Covers the config model: saving and reloading the game config with its polymorphic grant and pay
 * types, mapping type strings to UniversalSdkType keys, trimming, channel tags, wrapper bundle
 * names, empty agent configs, Unity SDK package info with its cached build configs, declare-code
 * strings for the Require attributes, and the encrypted project config. Most tests build config
 * objects in memory and call their helpers directly. The round-trip, cache and project-config
 * tests go through files under streamingAssetsPath and persistentDataPath, so they also check what
 * is written there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreKit.Config;
using CoreKit.Util;
using UnityEngine;
using Xunit;

namespace CoreKit.Tests
{
    public class ConfigTests
    {
        static GameConfig WithGrants(params string[] types) => new()
        {
            Distro = { GrantTypes = types?.Select(t => (IGrantType)new NativeAuthGrantType { Type = t }).ToList() }
        };

        [Fact]
        public void GameConfigRoundTripsWithItsGrantAndPayTypes()
        {
            // The default config has id "1", distro name "test" and a password grant in second
            // place, which the asserts below rely on.
            var config = defaultConfig.getGameCofnig();
            config.Distro.PayTypes = new List<IPayType> { new NativePaymentType { Type = "GooglePlay" } };
            config.Distro.GrantTypes[0].Type = "Google";
            SdkConfigManager.SaveConfig(config, Hub.ConfigPath);

            SdkConfigManager.LoadGameConfig();

            var loaded = SdkConfigManager.gameConfig;
            Assert.Equal(("1", "test"), (loaded.Id, loaded.Distro.Name));
            // Each entry reloads as its concrete class, so the saved form carries enough to pick
            // the subclass.
            Assert.IsType<NativeAuthGrantType>(loaded.Distro.GrantTypes[0]);
            var password = Assert.IsType<PasswordAuthGrantType>(loaded.Distro.GrantTypes[1]);
            Assert.Equal((PasswordAuthAccountType.Phone, true), (password.AllowLogin, password.AllowRegister.Disabled));
            Assert.Same(password, loaded.Distro.GrantTypes.GetPasswordAuth());
            Assert.True(password.IsPasswordAuth());
            Assert.False(loaded.Distro.GrantTypes[0].IsPasswordAuth());
            Assert.Equal("GooglePlay", Assert.IsType<NativePaymentType>(loaded.Distro.PayTypes.Single()).Type);
            // Both keys come from the first entry: grant type "Google" and pay type "GooglePlay"
            // both map to UniversalSdkType.Google.
            Assert.Equal(UniversalSdkType.Google, loaded.GetDefaultGrantTypeKey());
            Assert.Equal(UniversalSdkType.Google, loaded.GetDefaultPayTypeKey());
            Assert.NotEqual((byte)'{', File.ReadAllBytes(Hub.ConfigPath)[0]);
            // A JSON null inside either list parses to a null element instead of failing.
            Assert.Equal((null, null), (JsonUtil.ParseJson<List<IGrantType>>("[null]")[0], JsonUtil.ParseJson<List<IPayType>>("[null]")[0]));
        }

        [Fact]
        public void MissingGameConfigThrowsArgumentNullException()
        {
            // With no config file the load throws ArgumentNullException carrying the setup hint
            // checked below.
            File.Delete(Hub.ConfigPath);

            var error = Assert.Throws<ArgumentNullException>(SdkConfigManager.LoadGameConfig);

            Assert.Contains("没有配置游戏配置，请勾选配置完的渠道并点击同步Editor配置按钮", error.Message);
        }

        [Fact]
        public void GrantAndPayTypeKeys()
        {
            Assert.Equal(UniversalSdkType.Email, defaultConfig.getGameCofnig().GetDefaultGrantTypeKey());
            // Keys map one per entry and in order: "Password" to Email, "FourThreeNineNine" to
            // Game4399, and both unmatched strings to Unknown.
            Assert.Equal(new[] { UniversalSdkType.Email, UniversalSdkType.Game4399, UniversalSdkType.Unknown, UniversalSdkType.Unknown },
                WithGrants("Password", "FourThreeNineNine", "Nope", "Sms").GetAllGrantTypeKey());
            // A null grant list gives Unknown as the default key and null for the full key list.
            Assert.Equal(UniversalSdkType.Unknown, WithGrants(null).GetDefaultGrantTypeKey());
            Assert.Null(WithGrants(null).GetAllGrantTypeKey());
            var pay = new GameConfig { Distro = { PayTypes = new List<IPayType> { new NativePaymentType { Type = "PingXX" } } } };
            // The pay string "PingXX" maps to UniversalSdkType.Pingxx; any other unmatched string
            // gives Unknown.
            Assert.Equal(UniversalSdkType.Pingxx, pay.GetDefaultPayTypeKey());
            pay.Distro.PayTypes[0].Type = "Nope";
            Assert.Equal(UniversalSdkType.Unknown, pay.GetDefaultPayTypeKey());
            // A fresh GameConfig has a Distro but no pay types, so its default pay key is Unknown.
            Assert.Equal(UniversalSdkType.Unknown, new GameConfig().GetDefaultPayTypeKey());
            // GetPasswordAuth returns null when no entry is a PasswordAuthGrantType.
            Assert.Null(WithGrants("Google").Distro.GrantTypes.GetPasswordAuth());
        }

        [Fact]
        public void GameConfigTrimAndBlendDistro()
        {
            var config = new GameConfig { Id = " 1 ", Name = "\tgame\n", Distro = { Name = " d " } };

            // Trim strips spaces, tabs and newlines from Id and Name but leaves Distro.Name as it
            // was.
            config.Trim();

            Assert.Equal(("1", "game", " d "), (config.Id, config.Name, config.Distro.Name));
            // IsBlendDistro is true only when SubDistroInfos is present and holds at least one
            // entry.
            Assert.False(config.Distro.IsBlendDistro());
            config.Distro.SubDistroInfos = new Dictionary<string, SubDistroInfo>();
            Assert.False(config.Distro.IsBlendDistro());
            config.Distro.SubDistroInfos["a"] = new SubDistroInfo();
            Assert.True(config.Distro.IsBlendDistro());
        }

        [Fact]
        public void BuildConfigTagsTrimAndWrappers()
        {
            var build = new SdkConfigBuild
            {
                channelType = ChannelType.GooglePlay,
                packageName = " com.game ",
                legacyIcon = " icon ",
                tags = { "ShowDebugLog" },
                appParams = { [" k "] = " v " },
                specialAgentConfigs = { new SpecialAgentConfig { androidAgentInfo = Hub.Android(AndroidAgentType.KuaiShouSpecial, "3") } },
                adAgentConfigs = { AdAgentConfig.Empty },
                payAgentConfigs = { new PayAgentConfig { androidAgentInfo = Hub.Android(AndroidAgentType.GooglePlayPay, "2") } },
                accountAgentConfigs = { new AccountAgentConfig { androidAgentInfo = Hub.Android(AndroidAgentType.BiliBiliAccount, "1") } },
            };

            // The GooglePlay channel type implies International without it being listed, but not
            // Polymerize.
            Assert.True(build.HasTag(BaseChannelTag.International));
            Assert.True(build.HasTag(BaseChannelTag.ShowDebugLog));
            Assert.False(build.HasTag(BaseChannelTag.Polymerize));
            // ShangYou implies Polymerize, and tag strings match whatever their case, as
            // "showdebuglog" shows.
            Assert.True(new SdkConfig { channelType = ChannelType.ShangYou, tags = { "showdebuglog" } }.HasTag(BaseChannelTag.Polymerize));
            Assert.True(new SdkConfig { tags = { "showdebuglog" } }.HasTag(BaseChannelTag.ShowDebugLog));

            // Trim also trims dictionary keys and values, so " k " becomes the key "k".
            build.Trim();
            Assert.Equal(("com.game", "icon", "v"), (build.packageName, build.legacyIcon, build.appParams["k"]));

            // Bundles are ordered account, pay, special whatever the initializer order, each as
            // the package prefix, the lowercased agent type and the version; the empty ad config
            // adds none.
            Assert.Equal(new[] { "com.braronia.sdk.agent:bilibiliaccount:1", "com.braronia.sdk.agent:googleplaypay:2", "com.braronia.sdk.agent:kuaishouspecial:3" },
                build.GetSdkWrapperBundles());
            Assert.Equal(new[] { "com.braronia.sdk.agent", "com.braronia.sdk.agent", "com.braronia.sdk.agent" }, build.GetSdkWrapperNames());

            // CreateSdkConfig returns a plain SdkConfig with the same values, and its agent lists
            // are the same instances, not copies.
            var plain = build.CreateSdkConfig();
            Assert.Equal(typeof(SdkConfig), plain.GetType());
            Assert.Equal(("com.game", ChannelType.GooglePlay), (plain.packageName, plain.channelType));
            Assert.Same(build.payAgentConfigs, plain.payAgentConfigs);
        }

        [Fact]
        public void EmptyAgentConfigs()
        {
            Assert.Equal("EmptyAccountAgent", AgentConfig.GetEmptyConfig<AccountAgentConfig>().unityAgentName);
            Assert.Equal("EmptyPayAgent", AgentConfig.GetEmptyConfig<PayAgentConfig>().unityAgentName);
            Assert.Equal("EmptyAdAgent", AgentConfig.GetEmptyConfig<AdAgentConfig>().unityAgentName);
            Assert.Equal("EmptySpecialAgent", AgentConfig.GetEmptyConfig<SpecialAgentConfig>().unityAgentName);
            // The base AgentConfig has no empty counterpart, so the result is null.
            Assert.Null(AgentConfig.GetEmptyConfig<AgentConfig>());
            Assert.Equal("", new AgentConfig().unityAgentName);
            Assert.Equal("", AdAgentConfig.Empty.androidAgentInfo.packageNameWithVersion);
            // Empty builds a new config on every read, so changing one cannot alter a later one.
            Assert.NotSame(AdAgentConfig.Empty, AdAgentConfig.Empty);
        }

        [Fact]
        public void UnitySdkInfosAndCachedConfigs()
        {
            var info = new UnitySdkInfo { sdkType = UnitySdkType.KTPlay, version = "2.1" };
            // The package name is the wrapper prefix, the lowercased sdk type and "@" plus the
            // version; a blank version drops the "@" part.
            Assert.Equal("com.braronia.sdk.wrapper.ktplay@2.1", info.UnityPackageNameWithVersion);
            Assert.Equal("com.braronia.sdk.wrapper.bugly", new UnitySdkInfo { sdkType = UnitySdkType.Bugly, version = " " }.UnityPackageNameWithVersion);
            // Equality compares sdk type and version, and Clone returns a separate equal object.
            Assert.Equal(info, info.Clone());
            Assert.NotSame(info, info.Clone());
            Assert.False(info.Equals(new UnitySdkInfo { sdkType = UnitySdkType.KTPlay, version = "2.2" }));

            // GetConfig reads its data from this cache file under persistentDataPath/Build.
            var cacheFile = Path.Combine(Application.persistentDataPath, "Build", "unity_sdk_configs.json");
            JsonUtil.SaveJson(new Dictionary<UnitySdkType, UnitySdkConfig>
            {
                [UnitySdkType.KTPlay] = new UnitySdkConfig { sdkType = UnitySdkType.KTPlay, gradleDependencies = { "com.kt:play:2.1" } }
            }, cacheFile);

            Assert.Equal(new[] { "com.kt:play:2.1" }, UnitySdkConfig.GetConfig(UnitySdkType.KTPlay).gradleDependencies);
            // Types missing from the cache, None and Bugly here, give null, and their dependency
            // list comes back empty.
            Assert.Null(UnitySdkConfig.GetConfig(UnitySdkType.None));
            Assert.Null(UnitySdkConfig.GetConfig(UnitySdkType.Bugly));
            Assert.Equal(new[] { "com.kt:play:2.1" }, info.GetAndroidDependencies());
            Assert.Empty(new UnitySdkInfo { sdkType = UnitySdkType.Bugly }.GetAndroidDependencies());

            // Rewrites the cache as single-line JSON and keeps the KTPlay entry.
            UnitySdkConfig.CacheConfigBeforeBuild();
            Assert.DoesNotContain("\n", File.ReadAllText(cacheFile));
            Assert.Contains("com.kt:play:2.1", File.ReadAllText(cacheFile));
        }

        [Fact]
        public void DeclareCodesTagsProjectConfigAndChannels()
        {
            // Declare code repeats the attribute usage, with string arguments quoted and enum
            // arguments written with their type name.
            Assert.Equal("[RequireSdkParamAttribute(\"a\", \"b\")]", new RequireSdkParamAttribute("a", "b").GetDeclareCode());
            Assert.Equal("[RequireAndroidAttribute(AndroidAgentType.None, AndroidAgentType.GooglePlayPay)]",
                new RequireAndroidAttribute(AndroidAgentType.None, AndroidAgentType.GooglePlayPay).GetDeclareCode());
            Assert.Equal("[RequireUnitySdkAttribute(UnitySdkType.Bugly)]", new RequireUnitySdkAttribute(UnitySdkType.Bugly).GetDeclareCode());

            // Tag lookup ignores case; "international" is at index 2 and an unknown tag gives -1.
            Assert.Equal(2, ChannelTagsGUIAttribute.GetTagIndex("international"));
            Assert.Equal(-1, ChannelTagsGUIAttribute.GetTagIndex("Nope"));
            Assert.Contains("Polymerize", ChannelTagsGUIAttribute.Tags);

            // Saved encrypted to project.bytes in streamingAssetsPath, where ProjectConfig.config
            // reads it back.
            JsonUtil.SaveJsonWithCrypt(new ProjectConfig { gameId = "g1", tags = { "International" } }, Path.Combine(Application.streamingAssetsPath, "project.bytes"), "PROJECT_CONFIG_KEY");
            Assert.Equal(("g1", "International"), (ProjectConfig.config.gameId, ProjectConfig.config.tags.Single()));

            var channel = new SdkChannel("GooglePlay");
            // Channel names compare without regard to case but must match in full, while Name
            // keeps the casing given.
            Assert.True(channel.Equals(new SdkChannel("googleplay")));
            Assert.False(channel.Equals(new SdkChannel("Google")));
            Assert.Equal("GooglePlay", channel.Name);
        }
    }
}
