/*
 * Checks the pay agents' two-way bridge. Outgoing calls made through the agents are captured by
 * Hub.Calls with their argument lists. Native replies are fed back with Hub.Send or
 * InvokeSdkMethod, as semicolon-separated strings or JSON. Each test boots a hub with the agent
 * under test and subscribes to the hub's callback events or the agent's own events. It then checks
 * what was parsed, what was raised and what was logged for malformed input. One test boots
 * unlinked to show that product requests are held until the native agent reports it was created.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CoreKit.Agent;
using CoreKit.Config;
using Xunit;
using static CoreKit.Agent.BasePayAgent;

namespace CoreKit.Tests
{
    public class PayAgentTests
    {
        [Fact]
        public async Task PaySendsPriceAsTextAndResultsRaiseOnPayWithState()
        {
            var hub = Hub.Boot(Hub.Pay(UnityPayAgent.AndroidPayAgent));
            var results = new List<(string, string, PayState)>();
            hub.Callback.onPay += (pay, state, _) => results.Add((pay.orderId, pay.productId, state));

            // The price 600 is passed as an int but recorded in the call as the string "600".
            hub.Pay.callPay("o1", "gem_10", "Gems", 600, "x");
            hub.Pay.callConfirmPaySuccess("t1");
            // Replies split on ';' into order id then product id. A missing product id stays null,
            // and extra fields are ignored.
            Hub.Send(hub.Pay, "recvPaySuccess", "o1;gem_10");
            Hub.Send(hub.Pay, "recvPayFail", "o2");
            Hub.Send(hub.Pay, "recvPayCancel", "o3;p3;ignored");
            Hub.Send(hub.Pay, "recvPayUnknown", "o4;p4");

            Assert.Equal(new object[] { "o1", "gem_10", "Gems", "600", "x" }, Hub.Calls("callPay").Single().args);
            Assert.Equal(new object[] { "t1" }, Hub.Calls("callConfirmPaySuccess").Single().args);
            Assert.Equal(new[] { ("o1", "gem_10", PayState.Success), ("o2", null, PayState.Fail), ("o3", "p3", PayState.Cancel), ("o4", "p4", PayState.Unknown) }, results);
            // The plain Android agent answers the pre-pay query at once with Select and no extra.
            var prePay = await hub.Pay.callPrePayInfo();
            Assert.Equal((PayWayOptionType.Select, null), (prePay.PayWayOptionType, prePay.Extra));
        }

        [Fact]
        public void GooglePlayParsesTokenChannelOrderAndExtra()
        {
            var hub = Hub.Boot(Hub.Pay(UnityPayAgent.GooglePlayPayAgent, AndroidAgentType.GooglePlayPay));
            var results = new List<ParamPay>();
            hub.Callback.onPay += (pay, _, _) => results.Add(pay);

            // Google Play replies carry up to five fields: order, product, purchase token, channel
            // order id and extra. Fewer fields leave the rest null, but a lone order id raises
            // IndexOutOfRangeException. That exception is logged and raises no callback, which is
            // why only two results arrive.
            Hub.Send(hub.Pay, "recvPaySuccess", "o1;p1;tk;co;ex");
            Hub.Send(hub.Pay, "recvPaySuccess", "o2;p2;tk2");
            Hub.Send(hub.Pay, "recvPaySuccess", "o3");

            // ToString labels the channel order id as thirdOrderId.
            Assert.Equal("orderId:o1 productId:p1 purchaseToken:tk thirdOrderId:co", results[0].ToString());
            Assert.Equal("ex", results[0].extra);
            Assert.Equal(("tk2", null), (results[1].purchaseToken, results[1].channelOrderId));
            Assert.Equal(2, results.Count);
            Assert.True(Hub.Logged("IndexOutOfRangeException"));
        }

        [Fact]
        public void ProductRequestIsCachedUntilLinkedThenSentByConsumeType()
        {
            // Booting with false leaves the hub unlinked, so the request is cached rather than
            // sent.
            var hub = Hub.Boot(false, Hub.Pay(UnityPayAgent.AndroidPayAgent));
            hub.Pay.callRequestProductInfo(new[]
            {
                new ProductRequestInfo { id = "a", consumeType = ConsumeType.Consumable },
                new ProductRequestInfo { id = "b", consumeType = ConsumeType.Consumable },
                new ProductRequestInfo { id = "c", consumeType = ConsumeType.UnConsumable },
                new ProductRequestInfo { id = "s", consumeType = ConsumeType.Subscription },
            });
            Assert.Empty(Hub.Calls("callRequestProductInfo"));

            // recvAndroidAgentCreated on the AgentHub object links the native side, and
            // recvInitProductInfos then releases the cached request.
            UnityEngine.GameObject.Find("AgentHub").SendMessage("recvAndroidAgentCreated");
            Hub.Send(hub.Pay, "recvInitProductInfos");

            // Requests are grouped by consume type: the type's number, then the comma-joined ids.
            // The subscription s produces no call here.
            Assert.Equal(new[] { "0 a,b", "1 c" }, Hub.Calls("callRequestProductInfo").Select(c => c.args[0] + " " + c.args[1]));
        }

        [Fact]
        public void GooglePlayProductInfoFillsStoreAndListeners()
        {
            var hub = Hub.Boot(Hub.Pay(UnityPayAgent.GooglePlayPayAgent, AndroidAgentType.GooglePlayPay));
            var google = Hub.Agent<GooglePlayPayAgent>();
            GooglePlayPayAgent.GoogleSkuInfo[] received = null;
            google.onRecvProductInfo += infos => received = infos;

            // Valid JSON fills the store and the listener. The malformed second reply is caught
            // and logged, and the first result stays in place.
            Hub.Send(google, "recvProductInfoSuccess", "[{\"id\":\"gp_gem\",\"metadata\":{\"localizedTitle\":\"Gem Pack\",\"localizedPrice\":0.99}}]");
            Hub.Send(google, "recvProductInfoSuccess", "not json");

            Assert.Equal("Gem Pack", StoreManagerIAP.Instance.GetProduct("gp_gem").displayName);
            Assert.Equal(0.99m, received.Single().metadata.localizedPrice);
            Assert.True(Hub.Logged("recvProductInfoSuccess Catch Exception!"));
        }

        [Fact]
        public void RestoreRaisesOnRestoreSuccessAndReachesJava()
        {
            var hub = Hub.Boot(Hub.Pay(UnityPayAgent.GooglePlayPayAgent, AndroidAgentType.GooglePlayPay));
            var google = Hub.Agent<GooglePlayPayAgent>();
            ParamPay restored = null;
            hub.Callback.onRestoreSuccess += (pay, agent) => restored = pay;

            // InvokeSdkMethod dispatches by method name, and an unknown name is logged instead of
            // throwing.
            google.InvokeSdkMethod("recvRestoreOrder", "o1;p1;tk");
            google.callRestoreAllUnConsumeProducts("all");
            google.InvokeSdkMethod("recvNothing", "x");

            Assert.Equal(("o1", "p1", "tk"), (restored.orderId, restored.productId, restored.purchaseToken));
            Assert.Equal(new object[] { "all" }, Hub.Calls("callRestoreAllUnConsumeProducts").Single().args);
            Assert.True(Hub.Logged("Method not found : recvNothing in GooglePlayPayAgent"));
        }

        [Fact]
        public async Task Game4399HistoryOrdersRecordUiAndLoopOrder()
        {
            var hub = Hub.Boot(Hub.Pay(UnityPayAgent.Game4399PayAgent, AndroidAgentType.Game4399Pay));
            var pay = hub.Pay;

            // The history task waits for the recvHistoryOrders reply. The 50 ms delay shows it
            // does not finish on its own.
            var task = pay.callGetHistoryOrders("e");
            await Task.Delay(50);
            Assert.False(task.IsCompleted);
            Hub.Send(pay, "recvHistoryOrders", "[{\"orderId\":\"c1\",\"productId\":\"p1\"}]");
            var orders = await task;
            // Showing history calls showInfos on a Java class, passing the player activity and the
            // order ids.
            pay.callShowHistoryOrder(new[] { "r1" });
            // A loop-order reply is passed straight back to native as callLoopOrder with the same
            // argument.
            Hub.Send(pay, "recvLoopOrder", "t1");

            Assert.Equal(("c1", "p1"), (orders.Single().channelOrderId, orders.Single().productId));
            Assert.Equal(new object[] { "e" }, Hub.Calls("callGetHistoryOrders").Single().args);
            var show = Hub.Calls("showInfos").Single();
            Assert.Equal("com.braroniasdk.purchaserecorder.PurchaseManager", show.target.className);
            Assert.Equal("com.unity3d.player.UnityPlayerActivity", ((UnityEngine.AndroidJavaObject)show.args[0]).className);
            Assert.Equal(new[] { "r1" }, show.args[1]);
            Assert.Equal(new object[] { "t1" }, Hub.Calls("callLoopOrder").Single().args);
        }
    }
}
