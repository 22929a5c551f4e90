/*
 * Keeps a saved list of local purchase records so that payments cut off by a restart or by losing
 * focus can be checked again. StartPay adds a pending record and ConfirmOrder marks it paid. Each
 * of them writes the whole list to the historyOrders file at once. The lazily created singleton
 * reads that file the first time it is touched. RestorePendingOrders clears every pending flag,
 * saves, and then asks restore-capable agents about each order that had been pending.
 * RestorePayingOrders checks payingOrder a short while after focus returns, and the history panel
 * reads the orders list directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CoreKit.Util;
using CoreKit.Agent;

namespace CoreKit.Module
{
    [Serializable]
    public class LocalOrderInfo
    {
        /// <summary>
        /// Key of the record: GetOrder returns the first record with this id, and StartPay removes
        /// older records with the same id before adding a new one.
        /// </summary>
        public string orderId;
        public string productName;
        /// <summary>
        /// Milliseconds since the Unix epoch as produced by ConvertDateTimeToJava;
        /// OrderItem.GetTime turns it back into local time.
        /// </summary>
        public long timeTick;
        public bool isPayed;
        /// <summary>
        /// Set by StartPay; cleared by ConfirmOrder or by RestorePendingOrders.
        /// </summary>
        public bool isPending;
    }

    public class LocalOrderModule
    {
        private static LocalOrderModule _Instance;
        /// <summary>
        /// Handle of the delayed focus check, kept so the next focus change can stop it; set back
        /// to null when the check finishes.
        /// </summary>
        private Coroutine _restoringCoroutine;
        //正在发起的订单，用于支持重启时恢复检查结果
        public ParamPay payingOrder;
        /// <summary>
        /// Replaced as a whole by Load; insertion order is kept and is the order the history panel
        /// shows.
        /// </summary>
        public List<LocalOrderInfo> orders = new List<LocalOrderInfo>();

        static bool Enable{ get { return true; } }

        /// <summary>
        /// Load runs only when the instance is first created, so from then on the list in memory is
        /// the source and Save writes it out.
        /// </summary>
        public static LocalOrderModule Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new LocalOrderModule();
                    if (Enable) _Instance.Load();
                }
                return _Instance;
            }
        }

        protected event Action<ParamPay> OnRestoreSuccess;

        #region 持久化存储

        private static string OldDirectoryPath
        {
            get
            {
                return FileUtil.InternalPersistentPath;
            }
        }

        /// <summary>
        /// Resolves to the same file as HistoryOrderPath; Load uses it only to read that file again
        /// in the older wrapper format.
        /// </summary>
        private static string OldHistoryOrderPath
        {
            get
            {
                return Path.Combine(OldDirectoryPath, "historyOrders");
            }
        }

        private static string HistoryOrderPath
        {
            get
            {
                return Path.Combine(FileUtil.InternalPersistentPath, "historyOrders");
            }
        }

        #endregion

        #region 订单流程

        public void StartPay(ParamPay paramPay)
        {
            if(!Enable) return;
            // A repeated order id drops the earlier record or records and logs an error, and the
            // order is then recorded fresh as pending.
            if (orders.RemoveAll(order => order.orderId == paramPay.orderId) > 0)
            {
                Debug.LogError("StartPay错误,存在相同的订单号" + paramPay.orderId + "!");
            }
            var record = new LocalOrderInfo();
            record.orderId = paramPay.orderId;
            record.productName = paramPay.productId;
            // Stores the moment the payment began, in milliseconds since the Unix epoch.
            record.timeTick = ConvertDateTimeToJava(DateTime.Now);
            // 标记这个订单是开始了的，但是还没有返回结果；如果游戏中途重启，那么进来会查询这个订单是否成功
            record.isPending = true;
            orders.Add(record);
            Save();
        }

        public void ConfirmOrder(ParamPay paramPay)
        {
            if(!Enable) return;
            // Only the first record with this id is updated.
            var info = GetOrder(paramPay.orderId);
            info.isPending = false;
            info.isPayed = true;
            Save();
        }

        private LocalOrderInfo GetOrder(string id)
        {
            return orders.Find(order => order.orderId == id);
        }

        /// <summary>
        /// Asks each pay agent that can restore a single order to restore this one; the answer
        /// comes back as recvRestoreOrder.
        /// </summary>
        public void CheckOrder(string orderId){
            // The product id comes from the stored record when there is one, otherwise it is null,
            // so an id missing from the list is still checked.
            var paramPay = new ParamPay { orderId = orderId, productId = GetOrder(orderId)?.productName };
            // Every ISdkRestore registered with AgentHub gets the same ParamPay; the answer
            // arrives later through the agents, not as a return value.
            AgentHub.Instance.GetInterfaces<ISdkRestore>().ForEach(agent => agent.callRestoreOrder(paramPay));
        }

        void Save()
        {
            // Rewrites the entire list on every change.
            JsonUtil.SaveJson(orders, HistoryOrderPath, false);
        }

        void Load()
        {
            try
            {
                // A missing file or null JSON keeps the empty list.
                orders = JsonUtil.LoadJson<List<LocalOrderInfo>>(HistoryOrderPath) ?? orders;
            }
            catch(Exception e)
            {
                //兼容老版本存档格式的数据
                var old = JsonUtil.LoadJson<OldLocalOrderList>(OldHistoryOrderPath);
                // The fallback reads the file as an object with an orders field; if that yields
                // nothing, orders stays as it was. The first exception is logged even when the
                // fallback succeeds.
                if (old != null && old.orders != null)
                {
                    orders = old.orders;
                }
                Debug.LogError(e);
            }
        }

        [Serializable]
        public class OldLocalOrderList
        {
            public List<LocalOrderInfo> orders = new List<LocalOrderInfo>();
        }

        /// <summary>
        /// 返回所有在游戏开,启动时没有正确处理queryInventory返回的相关Pending状态订单
        /// </summary>
        public void RestorePendingOrders()
        {
            if(!Enable) return;
            // ToArray takes the snapshot now; a lazy Where would be read only after the next line
            // has cleared every flag and would find nothing.
            var restoreList = orders.Where(order => order.isPending).ToArray();
            orders.ForEach(order => order.isPending = false);
            // Saving before the checks clears the pending flags on disk first, so these orders are
            // not picked up as pending again on the next start.
            Save();
            foreach (var restore in restoreList)
            {
                CheckOrder(restore.orderId);
            }
        }

        #endregion

        public void ShowHistoryOrders(Transform canvasRoot)
        {
            if(!Enable) return;
            OrderHistoryPanel.Show(canvasRoot);
        }

        /// <summary>
        /// 在游戏失去焦点的时候打开google支付界面，在游戏再次恢复运行时，必须让游戏主动查询订单验证
        /// 结果以避免界面覆盖问题导致的回调无法完成
        /// 对通过order/check验证过的订单总是能被验证。对过期、出问题的订单暂时永远无法验证
        /// </summary>
        /// <param name="isFocus"></param>
        public void RestorePayingOrders(bool isFocus)
        {
            if(!Enable) return;
            if (_restoringCoroutine != null)
            {
                AgentHub.Instance.StopCoroutine(_restoringCoroutine);
            }
            // Losing focus only cancels; regaining focus restarts the 0.75-second wait, so quick
            // focus toggles lead to at most one check.
            if(isFocus) _restoringCoroutine = AgentHub.Instance.StartCoroutine(RestorePayingOrderDelay());
        }

        IEnumerator RestorePayingOrderDelay()
        {
            // Real time is used, so Time.timeScale does not stretch or freeze the wait.
            yield return new WaitForSecondsRealtime(0.75f);
            if (payingOrder != null && !string.IsNullOrEmpty(payingOrder.orderId))
            {
                CheckOrder(payingOrder.orderId);
                // Cleared after the check so a later return of focus does not check the same order
                // again.
                payingOrder = null;
            }
            _restoringCoroutine = null;
        }

        public static long ConvertDateTimeToJava(DateTime time)
        {
            // The unspecified 1970-01-01 is treated as UTC and shifted to local time; in UTC+8 it
            // becomes 08:00 local, so DateTime.Now minus it gives Unix milliseconds, e.g. 1000 one
            // second after the epoch.
            DateTime d1970 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            TimeSpan elapsed = time - d1970;
            return (long)elapsed.TotalMilliseconds;
        }
    }
}
