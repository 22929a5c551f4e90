/*
 * Declares channel tags and channel types. Channel values are multiples of 100 that
 * AndroidAgentType's role values build on, and DefaultTag attributes attach a BaseChannelTag to
 * three channels.
 */
using UnityEngine;

namespace CoreKit.Config
{
    [ChannelTag]
    public enum BaseChannelTag
    {
        ShowDebugLog,

        Polymerize,

        International
    }

    public enum ChannelType
    {
        None = 0,

        
        
        [DefaultTag(BaseChannelTag.International)]
        IOS = 100,

        [DefaultTag(BaseChannelTag.International)]
        GooglePlay = 200,

        TapTap = 300,

        OPPO = 400,

        VIVO = 500,

        HuaWei = 600,

        KuaiShou = 700,

        BiliBili = 800,

        GamePop = 900,

        PingXX = 1000,

        Gourd = 1100,

        [DefaultTag(BaseChannelTag.Polymerize)]
        ShangYou = 1200,

        Game4399 = 1300,
    }
}
