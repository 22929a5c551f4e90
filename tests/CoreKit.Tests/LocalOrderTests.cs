/*
 * Tests LocalOrderModule's order history as it persists across restarts, simulated by deleting or
 * writing the historyOrders file and clearing the singleton so the next Instance reloads it.
 * Restore tests boot a pay agent and check which callRestoreOrder calls reach Java. RunFrames
 * drives the engine loop in real time, so the module's delayed check for a paying order can fire.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CoreKit.Agent;
using CoreKit.Config;
using CoreKit.Module;
using UnityEngine;
using Xunit;

namespace CoreKit.Tests
{
    public class LocalOrderTests
    {
        static string HistoryPath => Path.Combine(Application.persistentDataPath, "historyOrders");

        /// <summary>The module as the game finds it after a restart: loaded again from its file.</summary>
        internal static LocalOrderModule Restart(string fileContent = null)
        {
            // A null content stands for a fresh install with no history file.
            if (fileContent == null) File.Delete(HistoryPath);
            else File.WriteAllText(HistoryPath, fileContent);
            return Reload();
        }

        static LocalOrderModule Reload()
        {
            // Clearing the static _Instance makes the next Instance build a new module that reads
            // the file again.
            typeof(LocalOrderModule).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return LocalOrderModule.Instance;
        }

        /// <summary>
        /// Always runs at least one frame, sleeping 10 ms between frames, until the wall-clock time
        /// has passed, so timing asserts have some slack.
        /// </summary>
        internal static void RunFrames(double seconds)
        {
            var clock = Stopwatch.StartNew();
            do
            {
                EngineHost.Frame();
                Thread.Sleep(10);
            } while (clock.Elapsed.TotalSeconds < seconds);
        }

        [Fact]
        public void StartedOrderSurvivesARestartAndConfirmIsSaved()
        {
            Hub.Reset();
            // The lower bound is taken a second early so the recorded tick falls inside the range.
            var before = DateTime.Now.AddSeconds(-1);
            // StartPay saves at once: the reload sees the order pending, not paid, with productId
            // stored as productName.
            Restart().StartPay(new ParamPay { orderId = "o1", productId = "gem" });

            var record = Reload().orders.Single();
            Assert.Equal(("o1", "gem", true, false), (record.orderId, record.productName, record.isPending, record.isPayed));
            Assert.InRange(OrderItem.GetTime(record.timeTick), before, DateTime.Now);

            // A repeated order id logs an error and replaces the record rather than adding a
            // second one.
            LocalOrderModule.Instance.StartPay(new ParamPay { orderId = "o1", productId = "gem2" });
            Assert.Equal("gem2", Reload().orders.Single().productName);
            Assert.True(Hub.Logged("StartPay错误,存在相同的订单号o1!"));

            // Confirming turns pending into paid and saves it, as the reload shows.
            LocalOrderModule.Instance.ConfirmOrder(new ParamPay { orderId = "o1" });
            record = Reload().orders.Single();
            Assert.Equal((false, true), (record.isPending, record.isPayed));
        }

        [Fact]
        public void FreshInstallStartsEmptyAndOldFormatLoads()
        {
            Hub.Reset();
            Assert.Empty(Restart().orders);
            Restart().StartPay(new ParamPay { orderId = "o1" });

            // Older files hold only orderId and productName per order, and they still load.
            var old = Restart("{\"orders\":[{\"orderId\":\"old1\",\"productName\":\"p\"}]}");

            Assert.Equal("old1", old.orders.Single().orderId);
        }

        [Fact]
        public void PendingOrdersAreClearedAndCheckedThroughGooglePlay()
        {
            var hub = Hub.Boot(Hub.Pay(UnityPayAgent.GooglePlayPayAgent, AndroidAgentType.GooglePlayPay));
            var module = Restart();
            module.StartPay(new ParamPay { orderId = "o1", productId = "p1" });
            module.StartPay(new ParamPay { orderId = "o2", productId = "p2" });
            // o2 is confirmed, so o1 is the only order left pending.
            module.ConfirmOrder(new ParamPay { orderId = "o2" });
            ParamPay restored = null;
            hub.Callback.onRestoreSuccess += (pay, _) => restored = pay;

            // Each pending order is sent to Java as its orderId and productId; this gives the
            // single call checked below.
            module.RestorePendingOrders();
            // The answer is orderId, productId and purchase token separated by semicolons; it
            // raises onRestoreSuccess and clears the pending flag.
            Hub.Send(hub.Pay, "recvRestoreOrder", "o1;p1;tk");

            var call = Hub.Calls("callRestoreOrder").Single();
            Assert.Equal("com.braronia.sdk.agent.GooglePlayPayAgent", call.target.className);
            Assert.Equal(new object[] { "o1", "p1" }, call.args);
            Assert.DoesNotContain(Reload().orders, o => o.isPending);
            Assert.Equal(("o1", "tk"), (restored.orderId, restored.purchaseToken));
        }

        [Fact]
        public void PayingOrderIsCheckedAfterTheLatestFocus()
        {
            Hub.Boot(Hub.Pay(UnityPayAgent.GooglePlayPayAgent, AndroidAgentType.GooglePlayPay));
            var module = Restart();
            module.payingOrder = new ParamPay { orderId = "o9" };

            // Each call with true restarts the wait: 0.5 s after the second call nothing has been
            // sent, and by 0.9 s the check has sent o9 and cleared payingOrder.
            module.RestorePayingOrders(true);
            RunFrames(0.5);
            module.RestorePayingOrders(true);
            RunFrames(0.5);
            Assert.Empty(Hub.Calls("callRestoreOrder"));
            RunFrames(0.4);
            Assert.Equal("o9", Hub.Calls("callRestoreOrder").Single().args[0]);
            Assert.Null(module.payingOrder);

            module.payingOrder = new ParamPay { orderId = "o10" };
            module.RestorePayingOrders(true);
            // Calling with false after true cancels the pending check, so the call count stays at
            // one.
            module.RestorePayingOrders(false);
            RunFrames(0.9);
            Assert.Single(Hub.Calls("callRestoreOrder"));
        }

        [Fact]
        public void JavaTimeGivesBackTheLocalTime()
        {
            var now = new DateTime(2026, 12, 14, 18, 30, 15, 250);

            // Converting to the Java time value and back gives the same local time to the
            // millisecond.
            Assert.Equal(now, OrderItem.GetTime(LocalOrderModule.ConvertDateTimeToJava(now)));
        }
    }
}
