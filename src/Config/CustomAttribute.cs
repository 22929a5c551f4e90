/*
 * Field attributes that declare what a configured field requires: app and SDK parameter keys,
 * manifest values, Android agents, Unity account, pay, ad and special agents, and Unity SDK types.
 * Each allows one instance per field and stores its arguments as an array or list. The key-based
 * attributes and the Android and Unity SDK ones also implement IGetDeclareCode. Through it they
 * return the C# source text that redeclares the same attribute with the same arguments. The four
 * Unity agent attributes store their lists but produce no such text.
 */
using System;
using System.Linq;

namespace CoreKit.Config
{
    /// <summary>
    /// 声明需要的AppParam参数
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class RequireAppParamAttribute : Attribute, IGetDeclareCode
    {
        public string[] keys;

        public RequireAppParamAttribute(params string[] keys)
        {
            // An explicit null argument becomes an empty array, so keys is never null and
            // GetDeclareCode then emits empty parentheses.
            this.keys = keys ?? Array.Empty<string>();
        }

        //返回定义这个特性的代码
        public string GetDeclareCode()
        {
            // Wraps each key in double quotes, then joins them with a comma and a space. For
            // example, keys appId and appKey give [RequireAppParamAttribute("appId", "appKey")],
            // using the full class name including its Attribute suffix.
            string[] keyArgs = keys.Select((a) => $"\"{a}\"").ToArray();
            string args = String.Join(", ", keyArgs);
            return "[" + GetType().Name + "(" + args + ")]";
        }
    }

    /// <summary>
    /// 声明需要的SdkParam参数
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class RequireSdkParamAttribute : Attribute, IGetDeclareCode
    {
        public string[] keys;

        public RequireSdkParamAttribute(params string[] keys)
        {
            this.keys = keys ?? Array.Empty<string>();
        }

        /// <summary>
        /// Same text format as RequireAppParamAttribute, with this class's name in front of the
        /// parentheses.
        /// </summary>
        public string GetDeclareCode()
        {
            string[] keyArgs = keys.Select((a) => $"\"{a}\"").ToArray();
            string args = String.Join(", ", keyArgs);
            return "[" + GetType().Name + "(" + args + ")]";
        }
    }

    /// <summary>
    /// 声明需要的ManifestValue参数
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ManifestValueAttribute : Attribute, IGetDeclareCode
    {
        public string[] keys;

        public ManifestValueAttribute(params string[] keys)
        {
            this.keys = keys ?? Array.Empty<string>();
        }

        /// <summary>
        /// Manifest keys are written back the same quoted, comma-joined way.
        /// </summary>
        public string GetDeclareCode()
        {
            string[] keyArgs = keys.Select((a) => $"\"{a}\"").ToArray();
            string args = String.Join(", ", keyArgs);
            return "[" + GetType().Name + "(" + args + ")]";
        }
    }

    /// <summary>
    /// 声明需要的Android Agent
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class RequireAndroidAttribute : Attribute, IGetDeclareCode
    {
        public System.Collections.Generic.List<AndroidAgentType> agents;

        public RequireAndroidAttribute(params AndroidAgentType[] agents)
        {
            // Stores the given agents as a new list, keeping duplicates and argument order, which
            // GetDeclareCode reproduces.
            this.agents = agents.ToList() ?? new System.Collections.Generic.List<AndroidAgentType>();
        }

        public string GetDeclareCode()
        {
            // Each value is written as AndroidAgentType.Member, so the generated text compiles
            // only where that enum is in scope. For example, agents A and B give
            // [RequireAndroidAttribute(AndroidAgentType.A, AndroidAgentType.B)].
            string[] agentArgs =
                agents.Select((a) => $"AndroidAgentType.{a.ToString()}").ToArray();
            string args = string.Join(", ", agentArgs);
            return "[" + this.GetType().Name + "(" + args + ")]";
        }
    }

    /// <summary>
    /// 声明需要的Unity Account Agent
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class RequireAccountAttribute : Attribute
    {
        /// <summary>
        /// Agent list read straight from the field. Unlike the Android and SDK variants, this
        /// attribute has no GetDeclareCode.
        /// </summary>
        public System.Collections.Generic.List<UnityAccountAgent> agents;

        public RequireAccountAttribute(params UnityAccountAgent[] agents)
        {
            this.agents = agents.ToList() ?? new System.Collections.Generic.List<UnityAccountAgent>();
        }
    }

    /// <summary>
    ///  声明需要的Unity Pay Agent
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class RequirePayAttribute : Attribute
    {
        public System.Collections.Generic.List<UnityPayAgent> agents;

        public RequirePayAttribute(params UnityPayAgent[] agents)
        {
            this.agents = agents.ToList() ?? new System.Collections.Generic.List<UnityPayAgent>();
        }
    }

    /// <summary>
    /// 声明需要的Unity Ad AgentInfo
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class RequireAdAttribute : Attribute
    {
        public System.Collections.Generic.List<UnityAdAgent> agents;

        public RequireAdAttribute(params UnityAdAgent[] agents)
        {
            this.agents = agents.ToList() ?? new System.Collections.Generic.List<UnityAdAgent>();
        }
    }

    /// <summary>
    /// 声明需要的Unity Special Agent
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class RequireSpecialAttribute : Attribute
    {
        public System.Collections.Generic.List<UnitySpecialAgent> agents;

        public RequireSpecialAttribute(params UnitySpecialAgent[] agents)
        {
            this.agents = agents.ToList() ?? new System.Collections.Generic.List<UnitySpecialAgent>();
        }
    }

    /// <summary>
    /// 声明需要的SdkType
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class RequireUnitySdkAttribute : Attribute, IGetDeclareCode
    {
        public System.Collections.Generic.List<UnitySdkType> agents;

        public RequireUnitySdkAttribute(params UnitySdkType[] agents)
        {
            this.agents = agents.ToList() ?? new System.Collections.Generic.List<UnitySdkType>();
        }

        public string GetDeclareCode()
        {
            // Writes each value as UnitySdkType.Member, joined by a comma and a space, inside
            // brackets after the class name.
            string[] agentArgs =
                agents.Select(a => $"UnitySdkType.{a.ToString()}").ToArray();
            string args = string.Join(", ", agentArgs);
            return "[" + this.GetType().Name + "(" + args + ")]";
        }
    }
}
