namespace CoreKit.Agent
{
    /// <summary>
    /// Marks the agent interfaces that AgentHub.GetInterfaces looks up.
    /// </summary>
    public interface ISdkAgent
    {
    }
}
