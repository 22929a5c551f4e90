/*
 * Account agent that also asks the native side for its channel id.
 */
using UnityEngine.Scripting;

namespace CoreKit.Agent
{
    [Preserve]
    public class ShangYouAccountAgent : AndroidAccountAgent
    {
        public string callGetChannelId()
        {
            return Call<string>("callGetChannelId");
        }
    }
}
