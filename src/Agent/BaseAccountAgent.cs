/*
 * Account agent base class. It holds the SDK login identity and defines the login, logout, switch,
 * binding and real-name calls as no-ops for platform subclasses to override. Its receive methods
 * turn platform replies into hub callbacks, passing the agent itself as the source.
 */
namespace CoreKit.Agent {
    public class BaseAccountAgent : SdkAgent
    {
        /// <summary>
        /// sdk给的openid，不一定符合唯一性与不变性
        /// </summary>
        public string uid { get; set; }
        
        /// <summary>
        /// sdk给的token
        /// </summary>
        public string token { get; set; }

        /// <summary>
        /// 返回当前登录状态
        /// </summary>
        public virtual bool sdkLogin => !string.IsNullOrEmpty(uid);

        #region Unity Api

        public virtual void callLogin(string extra = "") {
            
        }

        public virtual void callLoginConfirmSuccess(string extra = "") {
            
        }
        
        public virtual void callLogout(string extra = "") {
            
        }

        public virtual void callSwitchUser(string extra = "") {
            
        }

        public virtual void callVisitorBindAccount(string extra = "") {
        }

        public virtual void callShowAccountSetting(string extra = "") {
        }
        #endregion

        #region UnityRecvApi

        /// <summary>
        /// Passes the raw reply on unchanged; uid and token are not set here.
        /// </summary>
        protected virtual void recvLogin(string arg) {
            Hub.Callback.OnLogin(arg, this);
        }

        protected virtual void recvLoginFail(string arg) {
            // The raw reply becomes the message of an SdkError with the fixed code DefaultError.
            var error = new SdkError("DefaultError", arg);
            Hub.Callback.OnLoginFail(error,this);
        }
        
        protected virtual void recvLogout(string arg) {
            Hub.Callback.OnLogout(this);
        }

        protected virtual void recvSwitchUser(string arg) {
            Hub.Callback.OnSwitchUser(arg, this);
        }
        #endregion
        
        #region 实名认证
        public virtual void callRealNameAuth() {}
        public virtual void callRequestRealName() {}


        /// <summary>
        /// No-op defaults; AndroidAccountAgent overrides both to forward results to the hub.
        /// </summary>
        protected virtual void recvRealNameResult(string arg) {}
        protected virtual void recvAddition(string arg) {}
        #endregion
    }
}
