/*
 * Pay agent that fetches past orders from the native side and hands them back through a task.
 * callGetHistoryOrders sends the request and returns a task that has not been started.
 * recvHistoryOrders parses the native JSON reply, stores the list and starts that task, which then
 * yields the stored list. The agent also forwards order polling and shows purchase records through
 * a static Java helper.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CoreKit.Config;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace CoreKit.Agent
{
    public class Game4399PayAgent : AndroidPayAgent
    {
        private Action<List<ParamPay>> onGetHistoryOrders;

        public override Task<List<ParamPay>> callGetHistoryOrders(string extra)
        {
            Debug.Log("get history orders");
            Call("callGetHistoryOrders", extra);
            // Created unstarted, so awaiting it waits until recvHistoryOrders calls Start.
            recvHistoryOrderTask = new Task<List<ParamPay>>(() => resultOrderList);
            return recvHistoryOrderTask;
        }

        public Task<List<ParamPay>> recvHistoryOrderTask;

        private List<ParamPay> resultOrderList;

        public override void recvHistoryOrders(string orderList)
        {
            // Each element must carry orderId and productId, or indexing yields null and ToString
            // throws.
            var jsonArray = JArray.Parse(orderList);
            var result = new List<ParamPay>();
            foreach (JToken json in jsonArray)
            {
                ParamPay paramPay = new ParamPay();
                paramPay.channelOrderId = json["orderId"].ToString();
                paramPay.productId = json["productId"].ToString();
                result.Add(paramPay);
            }

            resultOrderList = result;
            if (recvHistoryOrderTask != null && !recvHistoryOrderTask.IsCompleted)
            {
                recvHistoryOrderTask.Start();
            }
        }

        public void recvLoopOrder(string thirdOrderId)
        {
            Call("callLoopOrder", thirdOrderId);
        }

        public override void callShowHistoryOrder(string[] records)
        {
            // The using blocks release the Java class and activity references once the call
            // returns.
            using (var purchaseManager = new AndroidJavaClass("com.braroniasdk.purchaserecorder.PurchaseManager"))
            {
                using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (var mainActivity = player.GetStatic<AndroidJavaObject>("currentActivity"))
                    purchaseManager.CallStatic("showInfos", mainActivity, records);
            }
        }

        protected override void recvProductInfoFail(string arg)
        {
            Debug.LogError("recvConfirmMissingOrderFailed: " + arg);
        }
    }
}
