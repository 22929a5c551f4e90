/*
 * Drives the order history panel and the pay-way panel through a hub booted with a given pay
 * agent. A bare Canvas serves as the parent the panels need, and EngineHost.Frame lets
 * frame-driven work run: building rows, closing, or delivering a choice. Rows and buttons are
 * found by path under each panel's transform and checked by their Text, active state and sprite.
 * The pay-way tests start callPrePayInfo, whose task completes only after a button press and a
 * following frame. The missing-parent tests show that both panels return null and log instead of
 * throwing.
 */
using System.Linq;
using System.Threading.Tasks;
using CoreKit.Agent;
using CoreKit.Config;
using CoreKit.Module;
using CoreKit.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CoreKit.Agent.BasePayAgent;

namespace CoreKit.Tests
{
    public class PanelTests
    {
        /// <summary>
        /// The panels attach under a Canvas, so each test that expects a panel calls this after
        /// booting the hub.
        /// </summary>
        static Transform Canvas() => new GameObject("Canvas").AddComponent<Canvas>().transform;

        static string TextOf(Transform row, string child) => row.Find(child).GetComponent<Text>().text;

        static bool Shown(Transform row, string child) => row.Find(child).gameObject.activeSelf;

        [Fact]
        public void HistoryPanelListsOrdersChecksAndCloses()
        {
            Hub.Boot(Hub.Pay(UnityPayAgent.GooglePlayPayAgent, AndroidAgentType.GooglePlayPay));
            var module = LocalOrderTests.Restart();
            module.StartPay(new ParamPay { orderId = "o1", productId = "gem" });
            module.StartPay(new ParamPay { orderId = "o2", productId = "coin" });
            // o2 is confirmed and o1 is not, so there is one order in each state.
            module.ConfirmOrder(new ParamPay { orderId = "o2" });
            Canvas();

            module.ShowHistoryOrders(null);
            EngineHost.Frame();

            var panel = Object.FindObjectOfType<OrderHistoryPanel>();
            var content = panel.transform.Find("Table/Viewport/Content");
            // Three children for two orders. The orders sit at indexes 1 and 2, with o1 first.
            Assert.Equal(3, content.childCount);
            var failed = content.GetChild(1);
            var paid = content.GetChild(2);
            // A failed order shows the check button and hides the done button; a paid order shows
            // the reverse.
            Assert.Equal(("o1", "gem", "支付失败", true, false), (TextOf(failed, "OrderIdText"), TextOf(failed, "ProductNameText"),
                TextOf(failed, "StateText"), Shown(failed, "Operation/CheckButton"), Shown(failed, "Operation/DoneButton")));
            Assert.Equal(("o2", "支付成功", false, true), (TextOf(paid, "OrderIdText"), TextOf(paid, "StateText"),
                Shown(paid, "Operation/CheckButton"), Shown(paid, "Operation/DoneButton")));
            Assert.StartsWith(System.DateTime.Now.ToString("yyyy-MM-dd"), TextOf(failed, "DateText"));

            // Refreshing rebuilds the rows in place without adding to them.
            panel.gameObject.SendMessage("Refresh");
            Assert.Equal(3, content.childCount);
            // Check on the failed row asks the native side to restore that order, passing its
            // order id and product id.
            failed.Find("Operation/CheckButton").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new object[] { "o1", "gem" }, Hub.Calls("callRestoreOrder").Single().args);

            panel.transform.Find("TopBar/BackButton").GetComponent<Button>().onClick.Invoke();
            // Back destroys the panel when the frame runs. After that, Unity's overloaded bool
            // conversion on the destroyed object gives false.
            EngineHost.Frame();
            Assert.False(panel);
        }

        [Fact]
        public void HistoryPanelNeedsACanvas()
        {
            // After the reset no Canvas exists, so Show has nowhere to attach.
            Hub.Reset();

            Assert.Null(OrderHistoryPanel.Show(null));
            Assert.True(Hub.Logged("Root Transform Not Exist!"));
        }

        /// <summary>The active buttons under the pay-way panel's Center node.</summary>
        static Transform[] PayWayButtons()
        {
            var center = Object.FindObjectOfType<PingXXPayWayPanel>().transform.Find("ContentNode/Scroll View/Viewport/Content/Center");
            return Enumerable.Range(0, center.childCount).Select(center.GetChild).Where(c => c.gameObject.activeSelf).ToArray();
        }

        static Task<PrePayResult> LaunchPingXX(string payway)
        {
            // The payway value is written into sdkParams before boot. Passing null leaves it out,
            // which the panel reports as unconfigured.
            var config = Hub.Pay(UnityPayAgent.PingXXPayAgent, AndroidAgentType.PingXXPay);
            if (payway != null) config.sdkParams["payway"] = payway;
            var hub = Hub.Boot(config);
            Canvas();
            // callPrePayInfo opens the pay-way panel and returns a task that stays pending until a
            // choice is made. The frame lets the panel build its buttons.
            var task = hub.Pay.callPrePayInfo();
            EngineHost.Frame();
            return task;
        }

        [Fact]
        public async Task PayWayPanelShowsConfiguredWaysAndAnswersTheChoice()
        {
            // The setting "5" is expected to show exactly two ways, with their labels and icons in
            // this order.
            var task = LaunchPingXX("5");

            var buttons = PayWayButtons();
            Assert.Equal(new[] { "支付宝App支付", "QQ钱包App支付" }, buttons.Select(b => b.GetComponentInChildren<Text>().text));
            Assert.Equal(new[] { "icon_ali", "icon_qq" }, buttons.Select(b => b.GetComponent<Image>().sprite.name));
            buttons[0].GetComponent<Button>().onClick.Invoke();
            // The click alone does not finish the task. The answer is delivered on the next frame,
            // which also removes the panel.
            Assert.False(task.IsCompleted);
            EngineHost.Frame();

            var result = await task;
            Assert.Equal(PayWayOptionType.Select, result.PayWayOptionType);
            Assert.Equal("alipay", Newtonsoft.Json.JsonConvert.DeserializeObject<PingppExtra>(result.Extra).Channel);
            Assert.Null(Object.FindObjectOfType<PingXXPayWayPanel>());
        }

        [Fact]
        public async Task PayWayPanelBackButtonCancels()
        {
            var task = LaunchPingXX("2");

            Object.FindObjectOfType<PingXXPayWayPanel>().transform.Find("ContentNode/TopBar/BackButton").GetComponent<Button>().onClick.Invoke();
            EngineHost.Frame();

            // Back finishes the pending task with Cancel instead of leaving it open.
            Assert.Equal(PayWayOptionType.Cancel, (await task).PayWayOptionType);
        }

        [Fact]
        public void PayWayPanelWithoutPaywayOrCanvas()
        {
            LaunchPingXX(null);
            Assert.Empty(PayWayButtons());
            Assert.True(Hub.Logged("PingXX未配置需要支持的Payway"));

            Hub.Reset();
            // With no parent transform after the reset, LaunchPanel returns null and logs.
            Assert.Null(PingXXPayWayPanel.LaunchPanel());
            Assert.True(Hub.Logged("ParentTransform  Not Exist!"));
        }

        [Fact]
        public void PayWayPanelTakesThePortraitScale()
        {
            LaunchPingXX("1");
            var content = Object.FindObjectOfType<ScreenAdaptComponent>().transform;
            Assert.Equal(Vector3.one, content.localScale);

            // The orientation is restored in finally, so later tests run in landscape even if the
            // frame throws.
            try
            {
                Screen.orientation = ScreenOrientation.Portrait;
                EngineHost.Frame();
            }
            finally
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }

            // Expected portrait scale: 1080 / 1920 = 0.5625, plus 0.2, gives 0.7625 on x and y,
            // while z stays 1.
            var rate = 1080f / 1920f + 0.2f;
            Assert.Equal(new Vector3(rate, rate, 1), content.localScale);
        }
    }
}
