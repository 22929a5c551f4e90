/*
 * Pay ways are numbered 1, 2 and 4. With no zero member, default(PingXXPayWay) matches no name.
 */
namespace CoreKit.Module
{
    public enum PingXXPayWay
    {
        alipay = 1,
        wxpay = 2,
        qpay = 4,
    }
}
