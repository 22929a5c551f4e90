/*
 * Login kinds, preserved from stripping; Google is pinned to 8, so 7 is unused and the later
 * members run from 9 to 15.
 */
using UnityEngine.Scripting;

namespace CoreKit.Config
{
    [System.Serializable]
    [Preserve]
    public enum LoginType
    {
        Unknown,
        AccountName,
        Phone,
        Email,
        Carrier,
        Sms,
        HuLuXia,
        Google = 8,
        AppleGameCenter,
        Steam,
        Guest,
        Apple,
        Bilibili,
        ShangYou,
        FourThreeNineNine
    }
}
