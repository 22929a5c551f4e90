/*
 * Serializable ad slot entry holding the ad type, which Json.NET writes by enum name, plus the
 * slot name and ID.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CoreKit.Config
{
    [Serializable]
    public class AdConfig
    {
        [ConfigLabelText("广告类型")]
        [JsonConverter(typeof(StringEnumConverter))]
        public AdType adType;

        [ConfigLabelText("广告位名称")]
        public string adName;

        [ConfigLabelText("广告ID")]
        public string adId;
    }
}
