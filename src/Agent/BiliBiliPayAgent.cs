/*
 * Declares a preserved Android pay agent that adds nothing to its base.
 */
using UnityEngine.Scripting;

namespace CoreKit.Agent
{
    [Preserve]
    public class BiliBiliPayAgent : AndroidPayAgent
    {
    }
}
