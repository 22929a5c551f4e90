/*
 * Pay channel kinds, preserved from stripping and numbered 0 to 8 in declared order.
 */
using UnityEngine.Scripting;

namespace CoreKit.Config
{
    [System.Serializable]
    [Preserve]
    public enum PayType
    {
        Unknown,
        PingXX,
        HuluXia,
        Steam,
        _4399,
        ShangYou,
        GooglePlay,
        AppleIAP,
        BiliBili
    }
}
