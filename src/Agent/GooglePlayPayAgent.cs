/*
 * Pay agent that also supports restoring purchases. Product info arrives as a JSON array of SKU
 * records, which become store products and are then passed to onRecvProductInfo. Restore and
 * purchase replies arrive as semicolon-separated strings that ConvertArgToPurchaseInfo parses, and
 * restored orders are reported through the hub's OnRestoreSuccess event.
 */
using System.Linq;
using CoreKit.Config;
using UnityEngine.Scripting;

namespace CoreKit.Agent
{
    [Preserve]
    public class GooglePlayPayAgent : AndroidPayAgent, ISdkRestore
    {
        [System.Serializable]
        public class GoogleSkuInfo
        {
            public string id;
            public string skuType;
            public GoogleSkuMeta metadata;
            public bool availableToPurchase;
            public string transactionID;
            public string receipt;

            /// <summary>
            /// Requires metadata to be present; a record without it throws here.
            /// </summary>
            public ProductInfoIAP ToProductInfoIAP()
            {
                return new ProductInfoIAP(id, metadata.localizedTitle);
            }
        }

        [System.Serializable]
        public class GoogleSkuMeta
        {
            public string localizedPriceString;
            public string localizedTitle;
            public string isoCurrencyCode;
            public string localizedDescription;
            public decimal localizedPrice;
        }

        private System.Collections.Generic.List<GoogleSkuInfo> _googleSkuInfos;
        public System.Action<GoogleSkuInfo[]> onRecvProductInfo;

        public void callSetChillyUserId(string userId)
        {
            Call("callSetChillyUserId", userId);
        }

        public void callSetChillyPlayerId(string playerId)
        {
            Call("callSetChillyPlayerId", playerId);
        }

        protected override void recvProductInfoSuccess(string arg)
        {
            // Null or empty replies are ignored, leaving the current products unchanged.
            if (!string.IsNullOrEmpty(arg))
            {
                UnityEngine.Debug.Log("Unity get" + arg);
                // Any parse or replacement error is logged and swallowed, so onRecvProductInfo is
                // not raised for that reply.
                try
                {
                    var array = Util.JsonUtil.ParseJson<GoogleSkuInfo[]>(arg);
                    if (UnityEngine.Debug.isDebugBuild)
                    {
                        UnityEngine.Debug.Log("recvProductInfoSuccess:" + string.Join(",", array.Select((a) => a.ToString()).ToArray()));
                    }
                    StoreManagerIAP.Instance.ReplaceProducts(array.Select((p) => p.ToProductInfoIAP()).ToArray(), false);
                    onRecvProductInfo?.Invoke(array);
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogError("recvProductInfoSuccess Catch Exception!  " + e);
                }
            }
        }

        /// <summary>
        /// Private, but InvokeSdkMethod can still reach it because its lookup includes non-public
        /// instance methods.
        /// </summary>
        private void recvRestoreOrder(string arg)
        {
            ParamPay purchaseInfo = ConvertArgToPurchaseInfo(arg);
            Hub.Callback.OnRestoreSuccess(purchaseInfo, this);
        }

        protected override ParamPay ConvertArgToPurchaseInfo(string arg)
        {
            // Fields are orderId;productId, then optional purchaseToken, channelOrderId and extra.
            // For example, "o1;p1;tok" sets purchaseToken to "tok" and leaves the rest null, while
            // a string with no semicolon throws at split[1].
            var split = arg.Split(';');
            ParamPay paramPay = new ParamPay()
            {
                orderId = split[0],
                productId = split[1]
            };

            if (split.Length > 2) paramPay.purchaseToken = split[2];

            if (split.Length > 3) paramPay.channelOrderId = split[3];

            if (split.Length > 4) paramPay.extra = split[4];

            return paramPay;
        }

        public void callRestoreAllUnConsumeProducts(string extra)
        {
            Call("callRestoreAllUnConsumeProducts", extra);
        }

        public void callRestoreOrder(ParamPay paramPay)
        {
            // Only the order and product ids are sent; token and extra stay on this side.
            Call("callRestoreOrder", paramPay.orderId, paramPay.productId);
        }
    }
}
