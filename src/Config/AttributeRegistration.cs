/*
 * Attributes that tag configuration fields and properties for display and processing: label text,
 * display order, channel name, activation flag, resource type, SDK and app parameter maps, and
 * default channel tags. Most are empty markers whose meaning lies with the code that reads them by
 * reflection. ChannelTagsGUIAttribute also keeps a static, lazily built list of every tag name
 * found on enum types marked with ChannelTagAttribute. It can map a tag string back to its
 * position in that list.
 */
using System;
using System.Linq;
using CoreKit.Config;
using UnityEngine;

namespace CoreKit.Config
{
    /// <summary>
    /// 注册自定义属性，用于增加特性前缀
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultTagAttribute : Attribute
    {
        public System.Collections.Generic.List<BaseChannelTag> channelTags;

        public DefaultTagAttribute(params BaseChannelTag[] tags)
        {
            // Copies the params array into a list; calling with no tags gives an empty list.
            channelTags = tags.ToList();
        }
    }

    /// <summary>
    /// 渠道名称
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public class ChannelNameGUIAttribute : Attribute
    {
    }

    /// <summary>
    /// 是否启用
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public class ActivateAttribute : Attribute
    {
    }

    /// <summary>
    /// 资源
    /// </summary>
    [AttributeUsage((AttributeTargets.Field), Inherited = true, AllowMultiple = false)]
    public class ResourceFieldAttribute : Attribute
    {
        /// <summary>
        /// Type given at declaration; the public setter lets code that inspects the attribute
        /// replace it.
        /// </summary>
        public Type resType { get; set; }

        public ResourceFieldAttribute(Type type)
        {
            resType = type;
        }
    }

    /// <summary>
    /// 文本标签
    /// </summary>
    [AttributeUsage((AttributeTargets.Field | AttributeTargets.Property), Inherited = true, AllowMultiple = false)]
    public class ConfigLabelTextAttribute : Attribute
    {
        public ConfigLabelTextAttribute(string text)
        {
            this.text = text;
        }

        public string text { get; set; }
    }

    /// <summary>
    /// 顺序，越小越靠前
    /// </summary>
    [AttributeUsage((AttributeTargets.Field | AttributeTargets.Property), Inherited = true, AllowMultiple = false)]
    public class ConfigPropertyOrderAttribute : Attribute
    {
        public ConfigPropertyOrderAttribute(int order)
        {
            this.order = order;
        }

        public int order { get; set; }
    }

    /// <summary>
    /// TagsGUI
    /// </summary>
    [AttributeUsage((AttributeTargets.Field | AttributeTargets.Property), Inherited = true, AllowMultiple = false)]
    public class ChannelTagsGUIAttribute : Attribute
    {
        /// <summary>
        /// Both caches are filled together on the first Tags access and never rebuilt, so enum
        /// types that appear later are not picked up.
        /// </summary>
        private static System.Collections.Generic.List<string> _tagsList;
        private static string[] _tags;

        public static string[] Tags
        {
            get
            {
                if (_tags == null)
                {
                    _tagsList = new System.Collections.Generic.List<string>();
                    //找到所有ChannelTagAttribute声明的类，具体为BaseChannelTag子类的枚举
                    var channelTagTypes = Util.ReflectionUtil.GetAllTypesWithAttribute<ChannelTagAttribute>(true);
                    // Names are concatenated type by type, in the order the reflection helper
                    // returns the types. Within one enum, Enum.GetNames orders by underlying
                    // value. Duplicate names across enums are kept.
                    foreach (var type in channelTagTypes)
                    {
                        //获取每个Tag的枚举名
                        _tagsList.AddRange(Enum.GetNames(type));
                    }

                    _tags = _tagsList.ToArray();
                }

                return _tags;
            }
        }

        //用于在GUI下获取Tag的下标
        public static int GetTagIndex(string tagString)
        {
            // Reading Tags for its side effect fills _tagsList when GetTagIndex runs before any
            // Tags access.
            if (_tagsList == null) _ = Tags;
            if (_tagsList == null) return -1;
            // Case-insensitive match that returns the first hit, so "abc" finds a stored "ABC"
            // and, for a duplicate name, the earlier enum wins. An unknown tag gives -1.
            return _tagsList.FindIndex((t) => string.Equals(t, tagString, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// MIsc键值对的参数标识
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public class SdkParamAttribute : Attribute
    {
    }

    /// <summary>
    /// MIsc键值对的参数标识
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public class AppParamAttribute : Attribute
    {
    }


    /// <summary>
    /// AgentInfo的typeInfo枚举
    /// </summary>
    [AttributeUsage((AttributeTargets.Field), Inherited = false, AllowMultiple = false)]
    public class UnitySdkInfosGUIAttribute : Attribute
    {
    }
}
