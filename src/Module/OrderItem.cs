/*
 * One row of the order history panel. Awake finds its text fields and buttons by child name and
 * hides both buttons. Setup then fills the row from a LocalOrderInfo and shows the done button for
 * paid orders or the check button for the others. The check button asks LocalOrderModule to check
 * the row's order again.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CoreKit.Module
{
    public class OrderItem : MonoBehaviour
    {
        /// <summary>
        /// Not serialized by Unity; Setup sets it, and OrderHistoryPanel reads it to match rows to
        /// order ids.
        /// </summary>
        [NonSerialized]public LocalOrderInfo orderInfo;

        private Text orderIdText;
        private Text dateText;

        private Text stateText;
        private Text productNameText;
        private Button checkButton;
        private Button doneButton;

        void Awake()
        {
            orderIdText = transform.Find("OrderIdText").GetComponent<Text>();
            dateText = transform.Find("DateText").GetComponent<Text>();
            productNameText = transform.Find("ProductNameText").GetComponent<Text>();
            stateText = transform.Find("StateText").GetComponent<Text>();
            checkButton = transform.Find("Operation/CheckButton").GetComponent<Button>();
            doneButton = transform.Find("Operation/DoneButton").GetComponent<Button>();
            doneButton.gameObject.SetActive(false);
            checkButton.gameObject.SetActive(false);
            // The check button stays hidden until Setup shows it, so orderInfo is set by the time
            // it can be clicked.
            checkButton.onClick.AddListener(OnClick_CheckOrder);
        }

        public OrderItem Setup(LocalOrderInfo orderInfo)
        {
            this.orderInfo = orderInfo;
            orderIdText.text = orderInfo.orderId;
            var date = GetTime(orderInfo.timeTick);
            // The "u" format gives yyyy-MM-dd HH:mm:ssZ; the trailing Z is trimmed because the
            // value is local time, not UTC.
            dateText.text = date.ToString("u").TrimEnd('Z');
            productNameText.text = orderInfo.productName;
            // Only isPayed is read, so a pending order shows the failure text too.
            stateText.text = orderInfo.isPayed ? "支付成功" : "支付失败";
            doneButton.gameObject.SetActive(orderInfo.isPayed);
            // Exactly one of the two buttons is visible after Setup.
            checkButton.gameObject.SetActive(!orderInfo.isPayed);
            return this;
        }

        private void OnClick_CheckOrder()
        {
            Debug.Log("OnClick_CheckOrder : " + orderInfo.orderId);
            // The row is not refreshed here; the result comes back later through the restore
            // agents.
            LocalOrderModule.Instance.CheckOrder(orderInfo.orderId);
        }
        
        /// <summary>
        /// 把时间戳，转换为时间
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static DateTime GetTime(long timeStamp)
        {
            // Inverse of LocalOrderModule.ConvertDateTimeToJava: the epoch in local time plus the
            // milliseconds, so 1000 gives one second after the epoch in local time.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Converts milliseconds to ticks.
            return dtStart.Add(new TimeSpan(timeStamp * TimeSpan.TicksPerMillisecond));
        }
    }
}
