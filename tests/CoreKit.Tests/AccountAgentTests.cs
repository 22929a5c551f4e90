/*
 * Each test boots a hub through the Hub test helper and drives the account agent's call methods.
 * Native replies are faked by sending recv messages to the agent. The first test checks the
 * recorded Java calls and the callbacks the replies raise. The second checks that server, role and
 * user data gathered before login confirmation reach Java as one JSON argument, followed by a load
 * of the configured ad slots.
 */
using System.Linq;
using CoreKit.Agent;
using CoreKit.Config;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CoreKit.Tests
{
    public class AccountAgentTests
    {
        [Fact]
        public void AccountCallsReachJavaAndResultsRaiseCallbacks()
        {
            var hub = Hub.Boot(Hub.Account(UnityAccountAgent.AndroidAccountAgent));
            var account = hub.Account;
            var events = new System.Collections.Generic.List<string>();
            // Comparing agent with account checks that the callback receives the same agent
            // instance; the expected entry records this as True.
            hub.Callback.onLogin += (arg, agent) => events.Add("login " + arg + " " + (agent == account));
            hub.Callback.onLoginFail += (error, _) => events.Add("fail " + error.errorCode + " " + error.message);
            hub.Callback.onLogout += _ => events.Add("logout");
            hub.Callback.onSwitchUser += (arg, _) => events.Add("switch " + arg);
            hub.Callback.onRealNameResult += (arg, uid, _) => events.Add("realname " + arg + " " + uid);
            hub.Callback.onAddition += (arg, _) => events.Add("addition " + arg);

            account.callLogin("e1");
            account.callLogout("e2");
            account.callSwitchUser("e3");
            account.callVisitorBindAccount("e4");
            account.callShowAccountSetting("e5");
            account.callRealNameAuth();
            account.callRequestRealName();
            // uid is set before recvRealNameResult so the callback gets it as its second argument,
            // giving "realname 1 u1".
            account.uid = "u1";
            Hub.Send(account, "recvLogin", "{\"uid\":\"u1\"}");
            Hub.Send(account, "recvLoginFail", "net down");
            Hub.Send(account, "recvLogout", "x");
            Hub.Send(account, "recvSwitchUser", "u2");
            Hub.Send(account, "recvRealNameResult", "1");
            Hub.Send(account, "recvAddition", "a");

            var members = new[] { "callLogin", "callLogout", "callSwitchUser", "callVisitorBindAccount", "callShowAccountSetting", "callRealNameAuth", "callRequestRealName" };
            // Only calls to the KuaiShou account class count, minus the link call made at boot, so
            // the members must appear in exactly the order they were called.
            Assert.Equal(members, UnityEngine.AndroidJavaObject.Calls.Where(c => c.target.className.EndsWith("KuaiShouAccountAgent") && c.member != "callLinkAgent").Select(c => c.member));
            // callLogin forwards its argument, while callShowAccountSetting sends none even though
            // it was given "e5".
            Assert.Equal(new object[] { "e1" }, Hub.Calls("callLogin")[0].args);
            Assert.Empty(Hub.Calls("callShowAccountSetting")[0].args);
            // recvLoginFail with a plain string yields an error whose errorCode is DefaultError
            // and whose message is that string.
            Assert.Equal(new[] { "login {\"uid\":\"u1\"} True", "fail DefaultError net down", "logout", "switch u2", "realname 1 u1", "addition a" }, events);
        }

        [Fact]
        public void LoginConfirmSendsRoleInfoThenLoadsAllAds()
        {
            var hub = Hub.Boot(Hub.Account(UnityAccountAgent.AndroidAccountAgent), Hub.Ad(UnityAdAgent.AndroidAdAgent, Hub.AdSlot("reward", "ad-1")));
            hub.userInfo.SetUserId("user-1");
            hub.callEnterServer("s1", "Server One");
            hub.callCreateRole("r1", "Hero");
            // Later calls win in the confirm payload: callEnterGame's "Hero2" replaces "Hero" from
            // callCreateRole, and callRoleLevelUp's "4" replaces "3".
            hub.callEnterGame("3", "Hero2", "");
            hub.callRoleLevelUp("4");

            hub.Account.callLoginConfirmSuccess("extra");

            var call = Hub.Calls("callLoginConfirmSuccess").Single();
            var info = JObject.Parse((string)call.args[0]);
            Assert.Equal(("s1", "Server One", "r1", "Hero2", "4", "user-1"),
                ((string)info["ServerId"], (string)info["ServerName"], (string)info["RoleId"], (string)info["RoleName"], (string)info["RoleLevel"], (string)info["UserId"]));
            Assert.Equal("extra", call.args[1]);
            // The single callLoadAllAd payload contains the slot id "ad-1" that was configured at
            // boot.
            Assert.Contains("ad-1", (string)Hub.Calls("callLoadAllAd").Single().args[0]);

            // This is a fresh boot whose ad agent has no slots. Assert.Single shows that the
            // earlier boot's confirm call is no longer counted.
            Hub.Boot(Hub.Account(UnityAccountAgent.AndroidAccountAgent), Hub.Ad(UnityAdAgent.TradPlusGooglePlayAdAgent)).Account.callLoginConfirmSuccess();
            Assert.Single(Hub.Calls("callLoginConfirmSuccess"));
        }
    }
}
