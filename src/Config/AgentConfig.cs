/*
 * Serializable SDK agent settings for the account, pay, ad and special agent kinds. The base class
 * carries the universal SDK type, the Android agent info and a string-to-string SDK parameter map.
 * Each subclass adds a typed Unity agent enum and exposes it through the unityAgentEnum override,
 * which the base unityAgentName turns into text. Every subclass builds its Empty value fresh on
 * each access, and GetEmptyConfig picks among them by exact type. FormerlySerializedAs lets Unity
 * load data saved under earlier field names, and JsonIgnore keeps the computed properties out of
 * JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.Serialization;

namespace CoreKit.Config
{
    [Serializable]
    public class AgentConfig
    {
        /// <summary>
        /// 通用SDK类型,统一字段
        /// </summary>
        [ConfigLabelText("通用SDK类型")]
        [ConfigPropertyOrder(10)]
        public UniversalSdkType universalType;

        [ConfigLabelText("Android Agent")]
        [ConfigPropertyOrder(8)]
        [FormerlySerializedAs("agentInAndroid")] [FormerlySerializedAs("androidAgent")]
        public AndroidAgentInfo androidAgentInfo;

        [JsonIgnore]
        public string unityAgentName
        {
            // The base getter is never assigned, so on AgentConfig itself this yields an empty
            // string. Subclasses return their boxed enum, which gives its member name, for example
            // EmptyAdAgent.
            get { return unityAgentEnum?.ToString() ?? string.Empty; }
        }

        [JsonIgnore]
        public virtual Enum unityAgentEnum { get; }


        /// <summary>
        /// 获取一个空的Agent
        ///返回一个空的agent，可以去除misc通配符
        /// </summary>
        /// <typeparam name="TConfig"></typeparam>
        /// <returns></returns>
        public static TConfig GetEmptyConfig<TConfig>() where TConfig : AgentConfig
        {
            // Matching is on the exact type, so a class deriving from one of the four kinds falls
            // through to default, which is null for these reference types.
            var type = typeof(TConfig);

            if (type == typeof(AccountAgentConfig))
            {
                return AccountAgentConfig.Empty as TConfig;
            }

            if (type == typeof(PayAgentConfig))
            {
                return PayAgentConfig.Empty as TConfig;
            }

            if (type == typeof(AdAgentConfig))
            {
                return AdAgentConfig.Empty as TConfig;
            }

            if (type == typeof(SpecialAgentConfig))
            {
                return SpecialAgentConfig.Empty as TConfig;
            }

            return default;
        }

        /// <summary>
        /// SDK熊啊关的参数，用于初始化
        /// </summary>
        [ConfigLabelText("Sdk参数")]
        [SdkParam]
        public Dictionary<string, string> sdkParams = new Dictionary<string, string>();
    }

    /// <summary>
    /// Ad agent configuration. Besides the Unity ad agent it lists the ad slots, starting as an
    /// empty list so callers can add to it without a null check.
    /// </summary>
    [Serializable]
    public class AdAgentConfig : AgentConfig
    {
        [ConfigLabelText("Unity Agent")]
        [FormerlySerializedAs("_unityAgent")]
        [SerializeField]
        [JsonProperty]
        [ConfigPropertyOrder(9)]
        public UnityAdAgent unityAgent;

        [ConfigLabelText("广告位配置")]
        [ConfigPropertyOrder(-1)]
        public List<AdConfig> ads = new List<AdConfig>();

        /// <summary>
        /// Boxes the enum so base-class code can read the agent without knowing the subclass type.
        /// </summary>
        public override Enum unityAgentEnum => unityAgent;

        /// <summary>
        /// Returns a new instance on every access, so callers may change the result without
        /// affecting later Empty values. androidAgentInfo is created too, so it is non-null and
        /// holds default field values.
        /// </summary>
        public static AdAgentConfig Empty
        {
            get
            {
                return new AdAgentConfig()
                {
                    unityAgent = UnityAdAgent.EmptyAdAgent, androidAgentInfo = new AndroidAgentInfo()
                };
            }
        }
    }


    /// <summary>
    /// Account agent configuration; it adds only the choice of Unity account agent.
    /// </summary>
    [Serializable]
    public class AccountAgentConfig : AgentConfig
    {
        [ConfigLabelText("Unity Agent")]
        [FormerlySerializedAs("_unityAgent")]
        [SerializeField]
        [JsonProperty]
        [ConfigPropertyOrder(9)]
        public UnityAccountAgent unityAgent;

        public override Enum unityAgentEnum => unityAgent;

        public static AccountAgentConfig Empty
        {
            get
            {
                return new AccountAgentConfig()
                {
                    unityAgent = UnityAccountAgent.EmptyAccountAgent, androidAgentInfo = new AndroidAgentInfo()
                };
            }
        }
    }

    /// <summary>
    /// Pay agent configuration. The payment panel reads sdkParams from the entries whose agent is
    /// PingXXPayAgent.
    /// </summary>
    [Serializable]
    public class PayAgentConfig : AgentConfig
    {
        [ConfigLabelText("Unity Agent")]
        [FormerlySerializedAs("_unityAgent")]
        [SerializeField]
        [JsonProperty]
        [ConfigPropertyOrder(9)]
        public UnityPayAgent unityAgent;

        public override Enum unityAgentEnum => unityAgent;

        public static PayAgentConfig Empty
        {
            get
            {
                return new PayAgentConfig()
                {
                    unityAgent = UnityPayAgent.EmptyPayAgent, androidAgentInfo = new AndroidAgentInfo()
                };
            }
        }
    }

    /// <summary>
    /// Special agent configuration, built like the other kinds with its own Unity agent enum and
    /// Empty value.
    /// </summary>
    [Serializable]
    public class SpecialAgentConfig : AgentConfig
    {
        [ConfigLabelText("Unity Agent")]
        [FormerlySerializedAs("_unityAgent")]
        [SerializeField]
        [JsonProperty]
        [ConfigPropertyOrder(9)]
        public UnitySpecialAgent unityAgent;

        public override Enum unityAgentEnum => unityAgent;


        public static SpecialAgentConfig Empty
        {
            get
            {
                return new SpecialAgentConfig()
                {
                    unityAgent = UnitySpecialAgent.EmptySpecialAgent, androidAgentInfo = new AndroidAgentInfo()
                };
            }
        }
    }

    /// <summary>
    /// Android Agent 信息
    /// </summary>
    [Serializable]
    public class AndroidAgentInfo
    {
        /// <summary>
        /// Json.NET writes this enum by name, and the two former names keep older Unity-serialized
        /// data loading into this field.
        /// </summary>
        [FormerlySerializedAs("androidSdk")]
        [FormerlySerializedAs("sdkType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public AndroidAgentType androidAgent;

        /// <summary>
        /// Version suffix appended after a colon in packageNameWithVersion. A null version still
        /// leaves the trailing colon.
        /// </summary>
        public string version;

        [JsonIgnore]
        public string packageNameWithVersion
        {
            get
            {
                // Example: androidAgent Foo with version 1.2 gives
                // "com.braronia.sdk.agent:foo:1.2". None gives an empty string.
                if (!string.IsNullOrEmpty(GetAndroidPackageName()))
                {
                    return GetAndroidPackageName() + ":" + version;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        private string GetAndroidPackageName()
        {
            if (androidAgent == AndroidAgentType.None)
            {
                return string.Empty;
            }
            else
            {
                // Builds the coordinate from a fixed prefix and the lower-cased enum member name,
                // so renaming a member changes the resulting coordinate.
                return "com.braronia.sdk.agent:" + androidAgent.ToString().ToLower();
            }
        }
    }
}
