/*
 * Data model for the version 2.0 game configuration, mapped to JSON with Newtonsoft property names
 * and kept from stripping by Preserve. A GameConfig carries one DistroInfo, which holds the grant
 * and pay types, profile options, sub-distros, extra rules and the nested SdkConfigBuild.
 * GameConfig turns the distro's grant and pay type strings into UniversalSdkType keys, and
 * GrantTypesExtension helps pick out the password grant. GrantTypeConverter and PayTypeConverter
 * supply the concrete classes behind the IGrantType and IPayType lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Scripting;
namespace CoreKit.Config
{
    using Newtonsoft.Json;

    #region GameConfig 2.0
    /// <summary>
    /// Per-profile-item rule: whether the user can edit it and whether it must be filled in.
    /// </summary>
    [Serializable]
    public class ProfileField
    {
        [ConfigLabelText("是否可编辑")]
        [JsonProperty("editable")]
        public EditableKind Editable;
        [ConfigLabelText("是否必填")]
        [JsonProperty("required")]
        public bool Required;
    }
    public static class GrantTypesExtension
    {
        // 扩展方法
        public static PasswordAuthGrantType GetPasswordAuth(this List<IGrantType> grantTypes)
        {
            // Returns the first entry whose Type is exactly "Password", or null if none matches.
            // The cast relies on such entries being PasswordAuthGrantType, which is the class
            // GrantTypeConverter builds for that type string.
            return (PasswordAuthGrantType)grantTypes.Find((_grantType) => _grantType.Type == "Password");
        }
        public static Boolean IsPasswordAuth(this IGrantType grantType)
        {
            // Same exact, case-sensitive "Password" test as GrantTypeConverter uses.
            return grantType.Type == "Password";
        }
    }
    /// <summary>
    /// Grant type carrying only its name; GrantTypeConverter uses it for every type other than
    /// "Password".
    /// </summary>
    [Serializable]
    [Preserve]
    public class NativeAuthGrantType : IGrantType
    {
		[Preserve]
		[JsonProperty("type")]
		public String Type { get; set; }
	}

    /// <summary>
    /// Pay type carrying only its name; PayTypeConverter builds this class for every pay entry.
    /// </summary>
    [Serializable]
    [Preserve]
    public class NativePaymentType : IPayType
    {
		[Preserve]
		[JsonProperty("type")]
		public String Type { get; set; }
	}

    /// <summary>
    /// Registration switch for one account type under password login.
    /// </summary>
    [Serializable]
    [Preserve]
    public class AllowRegister
    {
		[Preserve]
		[JsonProperty("accountType")]
		public PasswordAuthAccountType AccountType { get; set; }
		[Preserve]
		[JsonProperty("disabled")]
		public Boolean Disabled { get; set; }
	}
    
    /// <summary>
    /// Grant type for password login, with the allowed account type, forced login and registration
    /// rule.
    /// </summary>
    [Serializable]
    [Preserve]
    public class PasswordAuthGrantType : IGrantType
    {
		[Preserve]
		[JsonProperty("type")]
		public String Type { get; set; }
		[Preserve]
		[JsonProperty("allowLogin")]
		public PasswordAuthAccountType AllowLogin { get; set; }
		[Preserve]
		[JsonProperty("forceLogin")]
		public Boolean ForceLogin { get; set; }
		[Preserve]
		[JsonProperty("allowRegister")]
		public AllowRegister AllowRegister { get; set; }
	}
    /// <summary>
    /// Declares only private fields whose JSON names repeat those of Profiles' public phone, email
    /// and password fields.
    /// </summary>
    [Preserve]
    public abstract class IPasswordAuthSdkConfigProfiles
    {
        [Preserve]
        [JsonProperty("phone")]
        private ProfileField Phone;
        [Preserve]
        [JsonProperty("email")]
        private ProfileField Email;
        [Preserve]
        [JsonProperty("password")]
        private ProfileField Password;
    }
    /// <summary>
    /// Per-item profile page settings, keyed in JSON by item name.
    /// </summary>
    [Serializable]
    [Preserve]
    public class Profiles: IPasswordAuthSdkConfigProfiles
    {
        [ConfigLabelText("绑定/修改手机号")]
        [Preserve]
        [JsonProperty("phone")]
        public ProfileField Phone;
        [ConfigLabelText("绑定/修改邮箱")]
        [Preserve]
        [JsonProperty("email")]
        public ProfileField Email;
        [ConfigLabelText("修改密码")]
        [Preserve]
        [JsonProperty("password")]
        public ProfileField Password;
        [ConfigLabelText("绑定 Google 账号")]
        [Preserve]
        [JsonProperty("google")]
        public ProfileField Google;
        [ConfigLabelText("绑定 AppleID 账号")]
        [Preserve]
        [JsonProperty("apple")]
        public ProfileField Apple;
    }

    /// <summary>
    /// Remote payload form that lists several distros, whereas GameConfig holds a single distro.
    /// </summary>
    [Serializable]
    [Preserve]
    public class GameConfigsFromRemote
    {
        [Preserve]
        [JsonProperty("id")]
        public String Id { get; set; }
        [Preserve]
        [JsonProperty("name")]
        public String Name { get; set; }
        [Preserve]
        [JsonProperty("version")]
        public String Version { get; set; }
        [Preserve]
        [JsonProperty("distros")]
        public List<DistroInfo> Distros { get; set; }
    }
    /// <summary>
    /// Game settings for one distro, loaded and saved through SdkConfigManager.
    /// </summary>
    [Serializable]
    [Preserve]
    public class GameConfig
    {
        [ConfigLabelText("游戏ID")]
        [Preserve]
        [JsonProperty("id")]
        public String Id;
        [ConfigLabelText("游戏名称")]
        [Preserve]
        [JsonProperty("name")]
        public String Name;
        [ConfigLabelText("版本")]
        [Preserve]
        [JsonProperty("version")]
        public String Version;
        [ConfigLabelText("发行通道")]
        [Preserve]
        [JsonProperty("distro")]
        public DistroInfo Distro = new DistroInfo();

        #region distro 的 getter 封装
        /// <summary>
        /// The first grant type counts as the default; a null or empty list gives Unknown.
        /// </summary>
        public UniversalSdkType GetDefaultGrantTypeKey() {
            var grantType = Distro.GrantTypes?.FirstOrDefault();
            return GetSdkTypeFromGrantType(grantType);
        }
        /// <summary>
        /// The first pay type counts as the default; a null or empty list gives Unknown.
        /// </summary>
        public UniversalSdkType GetDefaultPayTypeKey() {
            var payType = Distro.PayTypes?.FirstOrDefault();
            return GetSdkTypeFromPayType(payType);
        }
        /// <summary>
        /// Returns null, not an empty list, when GrantTypes is null; otherwise one key per entry in
        /// the same order, with Unknown for unmapped ones.
        /// </summary>
        public List<UniversalSdkType> GetAllGrantTypeKey() {
            var allGrantType = Distro.GrantTypes;
            if (allGrantType == null) return null;
            return allGrantType.Select(GetSdkTypeFromGrantType).ToList();
        }

        /// <summary>
        /// Only the top-level string fields Id, Name and Version are trimmed; the Distro object is
        /// not touched.
        /// </summary>
        public void Trim()
        {
            var fields = GetType().GetFields();
            foreach (var field in fields)
            {
                if (field.FieldType == typeof(string))
                {
                    object valObj = field.GetValue(this);
                    if (valObj != null)
                    {
                        field.SetValue(this, valObj.ToString().Trim());
                    }
                }
            }
        }

        /// <summary>
        /// "Password" is checked before parsing because it is not matched as a LoginType name, and
        /// it maps to Email. Other strings are parsed case-sensitively, so "Google" gives Google,
        /// while an unknown name or a null Type throws inside the try and ends as Unknown.
        /// </summary>
        UniversalSdkType GetSdkTypeFromGrantType(IGrantType grantType)
        {
            try
            {
                if (grantType == null) return UniversalSdkType.Unknown;
                if (grantType.Type == "Password") return UniversalSdkType.Email;
                var type = Enum.Parse(typeof(LoginType), grantType.Type);
                // Enum.Parse also accepts numeric text, so a number that matches no case below
                // falls through to Unknown.
                if (type is LoginType)
                    switch ((LoginType)type)
                    {
                        case LoginType.FourThreeNineNine: return UniversalSdkType.Game4399;
                        case LoginType.Apple: return UniversalSdkType.Apple;
                        case LoginType.Google: return UniversalSdkType.Google;
                        case LoginType.Bilibili: return UniversalSdkType.BiliBili;
                        case LoginType.Email: return UniversalSdkType.Email;
                        case LoginType.Phone: return UniversalSdkType.Phone;
                        case LoginType.AccountName: return UniversalSdkType.AccountName;
                        case LoginType.Steam: return UniversalSdkType.Steam;
                        case LoginType.ShangYou: return UniversalSdkType.ShangYou;
                        case LoginType.HuLuXia: return UniversalSdkType.HuLuXia;
                        case LoginType.Carrier: return UniversalSdkType.Carrier;

                    }

                return UniversalSdkType.Unknown;
            }
            catch (Exception)
            {
                return UniversalSdkType.Unknown;
            }
        }

        /// <summary>
        /// Example: "_4399" parses to PayType._4399 and returns Game4399, "PingXX" returns Pingxx,
        /// and an unparsable or null type is caught and returns Unknown.
        /// </summary>
        UniversalSdkType GetSdkTypeFromPayType(IPayType payType)
        {
            try
            {
                if (payType == null) return UniversalSdkType.Unknown;
                var type = Enum.Parse(typeof(PayType), payType.Type);
                if (type is PayType)
                    switch ((PayType)type)
                    {
                        case PayType.AppleIAP: return UniversalSdkType.Apple;
                        case PayType._4399: return UniversalSdkType.Game4399;
                        case PayType.Steam: return UniversalSdkType.Steam;
                        case PayType.GooglePlay: return UniversalSdkType.Google;
                        case PayType.ShangYou: return UniversalSdkType.ShangYou;
                        case PayType.PingXX: return UniversalSdkType.Pingxx;
                        case PayType.BiliBili: return UniversalSdkType.BiliBili;

                    }

                return UniversalSdkType.Unknown;
            }
            catch (Exception)
            {
                return UniversalSdkType.Unknown;
            }
        }
        #endregion
    }
    /// <summary>
    /// Id and display name of one sub-distro inside a blended distro.
    /// </summary>
    [Serializable]
    [Preserve]
    public class SubDistroInfo
    {
        [Preserve]
        [JsonProperty("id")]
        [ConfigLabelText("子发行通道Id")]
        public string Id;
        [Preserve]
        [JsonProperty("name")]
        [ConfigLabelText("子发行通道名字")]
        public string Name;
    }
    /// <summary>
    /// Holds everything configured for one distribution channel, including the build settings used
    /// at packaging time.
    /// </summary>
    [Serializable]
    [Preserve]
    public class DistroInfo
    {
        [ConfigLabelText("发行通道 ID")]
        [Preserve]
        [JsonProperty("id")]
        public string Id;
        [ConfigLabelText("发行通道名")]
        [Preserve]
        [JsonProperty("name")]
        [ChannelNameGUI]
        public string Name;
        /// <summary>
        /// Order matters: GameConfig treats the first entry as the default login. Reading this
        /// interface list from JSON needs GrantTypeConverter.
        /// </summary>
        [ConfigLabelText("登录方式")]
        [Preserve]
        [JsonProperty("grantTypes")]
        public List<IGrantType> GrantTypes;
        /// <summary>
        /// The first entry is the default pay type, and PayTypeConverter is needed to read it from
        /// JSON.
        /// </summary>
        [ConfigLabelText("支付方式")]
        [Preserve]
        [JsonProperty("payTypes")]
        public List<IPayType> PayTypes;
        [ConfigLabelText("用户资料页")]
        [Preserve]
        [JsonProperty("profiles")]
        public Profiles Profiles;
        /// <summary>
        /// The JSON key is "subDistroIds", but the value is a map of sub-distro entries.
        /// </summary>
        [ConfigLabelText("子发行通道")]
        [Preserve]
        [JsonProperty("subDistroIds")]
        public Dictionary<string, SubDistroInfo> SubDistroInfos;
        [ConfigLabelText("隐私协议配置")]
        [Preserve]
        [JsonProperty("showPrivacyPolicy")]
        public PrivacyPolicyKind ShowPrivacyPolicy;
        [ConfigLabelText("额外配置")]
        [Preserve]
        [JsonProperty("additionalRules")]
        public AdditionalRules AdditionalRules;

        /// <summary>
        /// Starts as a new object, but JSON null or setSdkConfigBuild can make it null.
        /// </summary>
        [ConfigLabelText("打包配置")]
        [Preserve]
        [JsonProperty("buildConfig")]
        public SdkConfigBuild BuildConfig = new SdkConfigBuild();
        public SdkConfigBuild getSdkConfigBuild()
        {
			return BuildConfig;
		}

        public void setSdkConfigBuild(SdkConfigBuild value)
        {
			BuildConfig = value;
		}

        /// <summary>
        /// True only when at least one sub-distro is present; a null map counts as not blended.
        /// </summary>
        public Boolean IsBlendDistro()
        {
            return SubDistroInfos!=null && SubDistroInfos.Count > 0;
        }

    }




    /// <summary>
    /// Extra switches for the distro. ShowPrivacyPolicy here is a separate bool from DistroInfo's
    /// PrivacyPolicyKind field of the same JSON name.
    /// </summary>
    [Serializable]
    [Preserve]
    public class AdditionalRules
    {
        [Preserve]
        [JsonProperty("showCloudInfoButton")]
        public Boolean ShowCloudInfoButton;
        [Preserve]
        [JsonProperty("shouldRealNameAuth")]
        public Boolean ShouldRealNameAuth;
        [Preserve]
        [JsonProperty("shouldAntiAddictionAuth")]
        public Boolean ShouldAntiAddictionAuth;
        [Preserve]
        [JsonProperty("shouldLinkPhoneNumber")]
        public Boolean ShouldLinkPhoneNumber;
        /// <summary>
        /// The field and JSON names keep their "Registe" spelling, so renaming them changes the
        /// serialized format.
        /// </summary>
        [Preserve]
        [JsonProperty("shouldLimitRegiste")]
        public Boolean ShouldLimitRegiste;
        [Preserve]
        [JsonProperty("limitRegisteMsg")]
        public string LimitRegisteMsg;
        [Preserve]
        [JsonProperty("allowUserProfileModified")]
        public Dictionary<string, Boolean> AllowUserProfileModified;
        [Preserve]
        [JsonProperty("showPrivacyPolicy")]
        public Boolean ShowPrivacyPolicy;
    }
    #endregion
}
