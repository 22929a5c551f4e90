/*
 * Pay agents that can ask their SDK to restore unconsumed or single orders.
 */
namespace CoreKit.Agent
{
    public interface ISdkRestore : ISdkAgent
    {
        void callRestoreAllUnConsumeProducts(string extra);

        void callRestoreOrder(ParamPay paramPay);
    }
}
