/*
 * Pay agent base. Subclasses send pay, confirm and product requests to their SDK and convert its
 * string replies into ParamPay. Each pay-result and restore receive method parses the reply with
 * ConvertArgToPurchaseInfo and hands the result to the matching hub callback, with the agent
 * itself as source. Product info starts with callRequestProductInfo: it caches the requests in
 * _requestInfoCaches and then calls recvInitProductInfos, where a subclass decides when and how to
 * send them. Async queries such as pre-pay info and history orders default to already completed
 * tasks with empty results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CoreKit.Config;
using CoreKit.Sdk.Agent.Param;
using JetBrains.Annotations;
using UnityEngine;

namespace CoreKit.Agent {
    public abstract class BasePayAgent : SdkAgent {
        /// <summary>
        /// Null until the public callRequestProductInfo runs; each later call replaces the whole
        /// array.
        /// </summary>
        protected ProductRequestInfo[] _requestInfoCaches;
        public abstract void callPay(string orderId, string productId, string productName, int price,
            string extra);

        public abstract void callConfirmPaySuccess(string thirdPartyOrderId);

        protected abstract ParamPay ConvertArgToPurchaseInfo(string arg);

        protected abstract void recvInitProductInfos(string arg);

        #region Unity Api

        public virtual Task<PrePayResult> callPrePayInfo()
        {
            // The default result has Extra null and PayWayOptionType Select, the enum's first
            // member.
            return Task.FromResult(new PrePayResult());
        }
        
            
        #endregion

        #region Unity registAPI

        protected virtual void recvPaySuccess(string arg) {
            // Parsing is left to the subclass. Any exception it throws reaches the caller, and the
            // hub callback is then skipped.
            var purchaseInfo = ConvertArgToPurchaseInfo(arg);

            Hub.Callback.OnPaySuccess(purchaseInfo, this);
        }

        protected virtual void recvPayFail(string arg) {
            var purchaseInfo = ConvertArgToPurchaseInfo(arg);
            Hub.Callback.OnPayFail(purchaseInfo, this);
        }

        protected virtual void recvPayCancel(string arg) {
            var purchaseInfo = ConvertArgToPurchaseInfo(arg);
            Hub.Callback.OnPayCancel(purchaseInfo, this);
        }

        protected virtual void recvPayUnknown(string arg) {
            var purchaseInfo = ConvertArgToPurchaseInfo(arg);
            Hub.Callback.OnPayUnknown(purchaseInfo, this);
        }

        #endregion

        #region 消耗品恢复

        public virtual Task<List<ParamPay>> callGetHistoryOrders(string extra) {
            // Returns a completed task with an empty list, so awaiting callers get no orders.
            return Task.FromResult(new List<ParamPay>());
        }

        // 调用SDK，获取未消耗订单
        public virtual void recvHistoryOrders(string extra) {
        }

        public virtual void callShowHistoryOrder(string[] records)
        {
            
        }

        #endregion




        #region 商品信息拉取

        /// <summary>
        /// 调用资源列表请求，统一版本
        /// </summary>
        public virtual void callRequestProductInfo(ProductRequestInfo[] requestInfos) {
            _requestInfoCaches = requestInfos;
            // AndroidPayAgent ignores this empty argument and reads the cache instead.
            recvInitProductInfos("");
        }
        protected virtual void callRequestProductInfo(ConsumeType consumeType, string[] productIds) {
        }
        
        protected virtual void recvProductInfoSuccess(string arg) {
        }

        protected virtual ProductInfoIAP[] ArgToProductInfos(string arg) {
            return Array.Empty<ProductInfoIAP>();
        }
        protected virtual void recvProductInfoFail(string arg) {
        }
        
        #endregion

        #region 订单恢复
        protected virtual void recvRestoreOrder(string arg) {
            var purchaseInfo = ConvertArgToPurchaseInfo(arg);
            Hub.Callback.OnRestoreSuccess(purchaseInfo, this);
        }
        #endregion

        
        
        #region 广告平台回传支付信息

        public virtual string GetExtraData() {
            return "";
        }

        // 广告支付相关的额外可选字段
        public class PingppExtra {
            // 支付渠道 wxPay | alipay
            public string Channel { get; set; }
            
            // 客户端公网IP
            public string ClientIp { get; set; }
        }

        #endregion
        public enum PayWayOptionType
        {
            Select,
            Cancel
        }
        
        /// <summary>
        /// The integer values 0, 1 and 2 matter, because AndroidPayAgent sends the value as a
        /// number.
        /// </summary>
        public enum ConsumeType
        {
            /// <summary>
            /// 消耗品
            /// </summary>
            Consumable,
            /// <summary>
            /// 非消耗品
            /// </summary>
            UnConsumable,
            /// <summary>
            /// 订阅
            /// </summary>
            Subscription
        }

        /// <summary>
        /// One product to query: its store id and how it is consumed.
        /// </summary>
        public struct ProductRequestInfo
        {
            public string id;
            public ConsumeType consumeType;
        }
        
        public struct PrePayResult
        {
            /// <summary>
            /// 可选的extra
            /// </summary>
            [CanBeNull]
            public string Extra;
            
            public PayWayOptionType PayWayOptionType;
        }
    }
}
