/*
 * Holds one channel's settings: channel type, package name, app parameters, tags and per-category
 * agent lists. HasTag answers whether a tag is set, either directly in tags or through the
 * DefaultTagAttribute on the selected ChannelType member. Trim normalises whitespace by
 * reflection. SdkConfigBuild adds packaging data, collects wrapper package ids from all agent
 * lists, and can copy itself down to a plain SdkConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Serialization;

namespace CoreKit.Config
{
    /// <summary>
    /// 渠道信息
    /// </summary>
    [Serializable]
    public class SdkConfig
    {
        [ConfigLabelText("渠道类型")]
        public ChannelType channelType;
        public bool delayInit;
        [ConfigLabelText("应用包名")]
        public string packageName;

        [ConfigLabelText("应用参数")]
        [AppParam]
        public Dictionary<string, string> appParams
                = new Dictionary<string, string>();
        /// <summary>
        /// 行为标签tags
        /// </summary>
        [ConfigLabelText("行为标签Tags")]
        [FormerlySerializedAs("tag")]
        [ChannelTagsGUI]
        public List<string> tags = new List<string>();

        [ConfigLabelText("账号")]
        public List<AccountAgentConfig> accountAgentConfigs = new List<AccountAgentConfig>();

        [ConfigLabelText("支付")]
        [FormerlySerializedAs("purchaseAgentConfigs")]
        public List<PayAgentConfig> payAgentConfigs = new List<PayAgentConfig>();

        [ConfigLabelText("广告")]
        public List<AdAgentConfig> adAgentConfigs = new List<AdAgentConfig>();

        [ConfigLabelText("特殊")]
        [FormerlySerializedAs("reportAgentConfig")]
        public List<SpecialAgentConfig> specialAgentConfigs = new List<SpecialAgentConfig>();

        [ConfigLabelText("UnitySdk配置")]
        [UnitySdkInfosGUI]
        public List<UnitySdkInfo> unitySdks = new List<UnitySdkInfo>();

        /// <summary>
        /// Takes any enum value and compares its member name, so a tag stored as "Foo" matches a
        /// member named Foo or foo.
        /// </summary>
        public bool HasTag<T>(T tagEnum) where T : Enum
        {
            return HasTag(tagEnum.ToString());
        }

        private bool HasTag(string tag)
        {
            if (FinalTags == null)
                return false;

            // FinalTags is a case-sensitive HashSet, so the case-insensitive match is done by
            // scanning every entry rather than by a set lookup.
            return FinalTags.Any(t => string.Equals(t, tag, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Lazily built union of tags and the channel's default tags, used by FinalTags.
        /// </summary>
        private HashSet<string> _finalTags = null;
        /// <summary>
        /// Example: tags ["Foo"] plus a DefaultTagAttribute on the channel member listing Bar gives
        /// {"Foo","Bar"}, so HasTag("bar") is true.
        /// </summary>
        private HashSet<string> FinalTags
        {
            get
            {
                // 在Editor中特殊处理会出现缓存FinalTags没有包含其他的channel.cs中定义的Tag问题
                if (_finalTags == null || Application.isEditor)  
                {
                    // Copies tags so that adding the default tags never changes the serialized
                    // list.
                    List<string> finalTags = new List<string>(tags);
                    // The attribute is read from the enum field named by channelType, so
                    // channelType must hold a declared member value.
                    var attribute = typeof(ChannelType).GetField(channelType.ToString()).GetCustomAttribute<DefaultTagAttribute>();
                    if (attribute?.channelTags != null)
                    {
                        finalTags.AddRange(attribute.channelTags.Select(a => a.ToString()));
                    }
                    // Outside the editor this result is reused for the life of the object, so
                    // later edits to tags or channelType are not seen.
                    _finalTags = new HashSet<string>(finalTags);
                }
                return _finalTags;
            }
        }

        /// <summary>
        /// Trims every public string field of the runtime type, so on SdkConfigBuild the icon paths
        /// are included too, then rebuilds appParams. String lists such as tags are left as they
        /// are.
        /// </summary>
        public void Trim()
        {
            var fields = GetType().GetFields();
            foreach (FieldInfo field in fields)
            {
                // A null string stays null, because only non-null values are written back.
                if (field.FieldType == typeof(string))
                {
                    object valObj = field.GetValue(this);
                    if (valObj != null)
                    {
                        field.SetValue(this, valObj.ToString().Trim());
                    }
                }
            }
            TrimDic(ref appParams);
        }

        /// <summary>
        /// Builds a new dictionary and assigns it through the ref, so the field points to a fresh
        /// instance afterwards.
        /// </summary>
        private void TrimDic(ref Dictionary<string, string> appParams)
        {
            Dictionary<string, string> newAppParams = new Dictionary<string, string>();
            foreach (var kv in appParams)
            {
                // Add throws if two keys become equal after trimming, for example " a" and "a",
                // and a null value throws when Trim is called on it.
                newAppParams.Add(kv.Key.Trim(), kv.Value.Trim());
            }
            appParams = newAppParams;
        }
    }

    /// <summary>
    /// 包含打包信息的SDK的各个必要配置信息
    /// </summary>
    [Serializable]
    public class SdkConfigBuild : SdkConfig
    {
        // -- build info
        [ResourceField(typeof(Texture2D))]
        public string legacyIcon;
        /// <summary>
        /// These fields hold resource paths as strings; ResourceField names Texture2D as the asset
        /// type.
        /// </summary>
        [ResourceField(typeof(Texture2D))]
        public string roundIcon;
        [ResourceField(typeof(Texture2D))]
        public string adptiveForeground;
        [ResourceField(typeof(Texture2D))]
        public string adptiveBackground;
        [ResourceField(typeof(Texture2D))]
        public string cornerSign;
        /// <summary>
        /// Defaults used when nothing else is assigned: target API 29, minimum API 19.
        /// </summary>
        public int targetSdkVersion = 29;
        public int minSdkVersion = 19;
        public bool isArm64;
        public bool initApplication;
        [Activate]
        public bool activated;
        /// <summary>
        /// 获取所有的sdkWrapper
        /// </summary>
        /// <returns></returns>
        public List<string> GetSdkWrapperBundles()
        {
            // Entries are ordered by category: account, then pay, then ad, then special agents.
            // Every config in these lists needs a non-null androidAgentInfo.
            List<string> result = new List<string>();
            result.AddRange(accountAgentConfigs.Select(config =>
                config.androidAgentInfo.packageNameWithVersion));
            result.AddRange(payAgentConfigs.Select(config =>
                config.androidAgentInfo.packageNameWithVersion));
            result.AddRange(adAgentConfigs.Select(config =>
                config.androidAgentInfo.packageNameWithVersion));
            result.AddRange(specialAgentConfigs.Select(config =>
                config.androidAgentInfo.packageNameWithVersion));
            // Null or empty package ids are dropped, so agents without a package add nothing.
            result.RemoveAll(string.IsNullOrEmpty);
            return result;
        }
        /// <summary>
        /// Same list as GetSdkWrapperBundles, with the version suffix removed from each entry.
        /// </summary>
        internal List<string> GetSdkWrapperNames()
        {
            // 去掉 : 后面的内容，即所有的安装包版本号
            List<string> bundle = GetSdkWrapperBundles();
            List<string> result = new List<string>();
            foreach (string e in bundle)
            {
                // Keeps the text before the first ':', so "pkg.name:1.2.3" gives "pkg.name" and an
                // entry without ':' stays whole.
                result.Add(e.Split(':')[0]);
            }
            return result;
        }

        /// <summary>
        /// Produces a plain SdkConfig holding only the base-class data, without the build-only
        /// fields.
        /// </summary>
        public SdkConfig CreateSdkConfig()
        {
            SdkConfig config = new SdkConfig();
            // Enumerates the instance fields declared on SdkConfig, private ones included, so the
            // _finalTags cache is copied as well.
            foreach (FieldInfo field in typeof(SdkConfig).GetFields(BindingFlags.Default |
                                                                    BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
            {
                // Reference-type fields are assigned by reference, so the copy and this object
                // share the same lists and dictionary.
                field.SetValue(config, field.GetValue(this));
            }

            return config;
        }
    }
}
