/*
 * Android-backed account agent. Each call method forwards its name and arguments to the linked
 * Java agent through Call. Two receive methods pass real-name and addition results to the hub's
 * callbacks. Login confirmation also sends the hub's current user info to Android before ads start
 * loading.
 */
using JetBrains.Annotations;

namespace CoreKit.Agent {
    public class AndroidAccountAgent : BaseAccountAgent {
        public static readonly string NeedSetDefaultAndroidUid = "NeedSetDefaultAndroidUid";
        #region Unity Api

        public override void callLogin(string extra = "") {
            Call("callLogin", extra);
        }

        /// <summary>
        /// Sends the hub's current user info, then loads every ad, so ad loading starts only after
        /// a confirmed login. A build without an ad agent loads none.
        /// </summary>
        public override void callLoginConfirmSuccess(string extra = "") {
            Call("callLoginConfirmSuccess", AgentHub.Instance.userInfo.ToString(), extra);
            Hub.GetAgent<BaseAdAgent>()?.callLoadAllAd();
        }
        
        public override void callLogout(string extra = "") {
            Call("callLogout", extra);
        }

        public override void callSwitchUser(string extra = "") {
            Call("callSwitchUser", extra);
        }

        public override void callVisitorBindAccount(string extra = "") {
            Call("callVisitorBindAccount", extra);
        }

        public override void callShowAccountSetting(string extra = "") {
            Call("callShowAccountSetting");
        }

        public override void callRealNameAuth() {
            Call("callRealNameAuth");
        }

        public override void callRequestRealName() {
            Call("callRequestRealName");
        }
        #endregion

        #region UnityRecvApi

        protected override void recvRealNameResult(string status_extra) {
            // Passes the uid this agent currently holds, which is null or empty until something
            // sets it.
            Hub.Callback.OnRealNameResult(status_extra, uid, this);
        }

        protected override void recvAddition(string status_extra) {
            Hub.Callback.OnAddition(status_extra, this);
        }

        #endregion
    }
}
