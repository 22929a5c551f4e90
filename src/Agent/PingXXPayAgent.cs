/*
 * Pay agent whose pre-pay step opens the pay-way panel and returns that panel's task.
 */
using System.Threading.Tasks;
using CoreKit.Module;
using UnityEngine.Scripting;

namespace CoreKit.Agent
{
    [Preserve]
    public class PingXXPayAgent : AndroidPayAgent
    {
        public override Task<PrePayResult> callPrePayInfo()
        {
            return PingXXPayWayPanel.LaunchPanel(null);
        }
    }
}
