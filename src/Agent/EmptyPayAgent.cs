/*
 * Pay agent that always reports its SDK as initialized but starts no payment, confirms nothing and
 * ignores product info.
 */
namespace CoreKit.Agent
{
    public class EmptyPayAgent : BasePayAgent
    {

        public override bool SdkInited => true;

        public override void callPay(string orderId, string productId, string productName, int price, string extra)
        {
            //no impl
        }

        public override void callConfirmPaySuccess(string orderId)
        {
            //no impl
        }

        protected override ParamPay ConvertArgToPurchaseInfo(string arg)
        {
            // Yields null for every argument, so anything converting through this agent gets no
            // purchase info.
            return null;
        }

        protected override void recvInitProductInfos(string arg)
        {
            //no impl
        }
    }
}
