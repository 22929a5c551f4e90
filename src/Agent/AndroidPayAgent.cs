/*
 * Android-backed pay agent that forwards pay calls to the linked Java agent and decodes its order
 * replies. Product info is requested in two batches, consumable and non-consumable. Both are built
 * from the request list that the base class caches, and only once the agent is linked.
 */
using System.Linq;
using CoreKit.Sdk.Agent.Param;
using CoreKit.Util;
using UnityEngine;

namespace CoreKit.Agent {
    public class AndroidPayAgent : BasePayAgent {
        public override void callPay(string orderId, string productId, string productName, int price,
            string extra) {
            // The price is sent as its decimal string, so 600 becomes "600".
            var priceStr = price.ToString();
            Call("callPay", orderId, productId, productName, priceStr, extra);
        }

        public override void callConfirmPaySuccess(string thirdPartyOrderId) {
            Call("callConfirmPaySuccess", thirdPartyOrderId);
        }


        #region unityAPI

        protected override ParamPay ConvertArgToPurchaseInfo(string arg) {
            // The reply format is orderId;productId. "A1;gem100" gives orderId A1 and productId
            // gem100, while "A1" gives only the orderId; parts past the second are ignored.
            var splits = arg.Split(';');
            var purchaseData = new ParamPay { orderId = splits[0] };
            if (splits.Length > 1) {
                purchaseData.productId = splits[1];
            }

            return purchaseData;
        }

        protected override void recvInitProductInfos(string arg) {
            Debug.Log($"recvInitProductInfos with SdkInited : {SdkInited}");
            // Runs only once linked and after callRequestProductInfo has cached requests.
            // Subscription entries fall into neither batch, and an empty batch is still sent.
            if (Linked && _requestInfoCaches != null) {
                var consumableInfo = _requestInfoCaches.Where(info => info.consumeType == ConsumeType.Consumable);
                var unConsumableInfo =
                    _requestInfoCaches.Where(info => info.consumeType == ConsumeType.UnConsumable);
                callRequestProductInfo(ConsumeType.Consumable, consumableInfo.Select(info => info.id).ToArray());
                callRequestProductInfo(ConsumeType.UnConsumable, unConsumableInfo.Select(info => info.id).ToArray());
            }
        }
        protected override void callRequestProductInfo(ConsumeType consumeType, string[] productIds) {
            Debug.Log($"callRequestProductInfo:{productIds.Length}");
            var join = string.Join(",", productIds);
            // The type is sent as the enum's integer: 0 for Consumable, 1 for UnConsumable. Ids
            // are comma-joined, so {"a","b"} becomes "a,b".
            var type = ((int)consumeType).ToString();
            Call("callRequestProductInfo", type, join);
        }
        
        protected override void recvProductInfoSuccess(string arg) {
        }
        protected override void recvProductInfoFail(string arg) {
            Debug.LogError($"onPayInfoFail: {arg}");
        }
        #endregion
    }
}
