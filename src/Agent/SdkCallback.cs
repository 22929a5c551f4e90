/*
 * Defines the result types that SDK agents report and the event hub that carries them to
 * listeners. Agents call the On methods, and each raises the matching event with the agent as
 * sender; an event with no subscribers is skipped. The four pay outcomes all pass through one
 * private OnPay, which tags them with a PayState, so onPay listeners tell results apart by that
 * state.
 */
using System;
using UnityEngine;

namespace CoreKit.Agent
{
    public enum PayState
    {
        /// <summary>
        /// Declaration order fixes the numeric values, from 0 for Success to 3 for Unknown.
        /// </summary>
        Success,
        Fail,
        Cancel,
        Unknown
    }

    /// <summary>
    /// Error record for failed SDK calls; every constructor requires errorCode, while message and
    /// exception are optional.
    /// </summary>
    public class SdkError
    {
        public string errorCode;
        public string message;
        public Exception exception;

        /// <summary>
        /// Chains to the full constructor, leaving message empty and exception null.
        /// </summary>
        public SdkError(string errorCode) : this(errorCode, string.Empty)
        {
        }

        public SdkError(string errorCode, string message) : this(errorCode, message, null)
        {
        }

        public SdkError(string errorCode, string message, Exception exception)
        {
            this.errorCode = errorCode;
            this.message = message;
            this.exception = exception;
        }
    }

    [System.Serializable]
    public class ParamLogin
    {
        public string name;
        public string token;
        public string uid;
        public string email;
        public string extra;

        /// <summary>
        /// Prints the type name, then only the non-empty fields in the order name, uid, token,
        /// email, extra; name "a" and uid "7" alone give "ParamLogin name:a uid:7".
        /// </summary>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder()
                .Append(GetType().Name);

            // The local helper appends " name:value" only for non-empty values, so null fields
            // leave no label.
            void AppendString(string name, string value)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    builder.Append(" ")
                        .Append(name)
                        .Append(":")
                        .Append(value);
                }
            }

            AppendString("name", this.name);
            AppendString("uid", uid);
            AppendString("token", token);
            AppendString("email", email);
            AppendString("extra", extra);
            return builder.ToString();
        }
    }

    [System.Serializable]
    public class ParamPay
    {
        public string orderId;
        public string productId;
        public string purchaseToken;
        public string channelOrderId;
        public string extra;

        public override string ToString()
        {
            // orderId and productId always appear, even when empty; token and channel order id
            // appear only when set, the latter labelled thirdOrderId, and extra never appears.
            // "o1" and "p1" with channel id "c9" give "orderId:o1 productId:p1 thirdOrderId:c9".
            var thirdOrderIdString = string.IsNullOrEmpty(channelOrderId) ? string.Empty : " thirdOrderId:" + channelOrderId;
            var purchaseTokenString = string.IsNullOrEmpty(purchaseToken) ? string.Empty : " purchaseToken:" + purchaseToken;
            return $"orderId:{orderId} productId:{productId}{purchaseTokenString}{thirdOrderIdString}";
        }
    }

    /// <summary>
    /// Handlers run synchronously inside the On methods, so an exception in one reaches the agent
    /// that raised it and stops later handlers.
    /// </summary>
    public class SdkCallback
    {
        /// <summary>
        /// onLogin and onSwitchUser pass the login payload as a raw string rather than as a
        /// ParamLogin.
        /// </summary>
        public event Action<string, SdkAgent> onLogin;
        public event Action<SdkError, SdkAgent> onLoginFail;
        public event Action<SdkAgent> onLogout;
        public event Action<string, SdkAgent> onSwitchUser;
        public event Action<string, SdkAgent> onRecvRealName;
        public event Action<string, string, SdkAgent> onRealNameResult;
        public event Action<string, SdkAgent> onAddition;
        public event Action<ParamPay, PayState, SdkAgent> onPay;
        public event Action<ParamPay, SdkAgent> onRestoreSuccess;
        public event Action<string, SdkAgent> onAdShow;
        public event Action<string, SdkAgent> onAdClose;
        public event Action<string, SdkAgent> onAdComplete;
        public event Action<string, SdkAgent> onAdClick;
        public event Action<string> onScreenShotNoPermission;
        public event Action<string> onDetectScreenShot;
        public event Action<string> onMediaChange;

        /// <summary>
        /// The event's second argument is typed SdkAgent, so listeners receive the account agent
        /// only as its base type.
        /// </summary>
        public void OnLogin(string paramLogin, BaseAccountAgent agent)
        {
            onLogin?.Invoke(paramLogin, agent);
        }

        public void OnLoginFail(SdkError sdkError, BaseAccountAgent agent)
        {
            onLoginFail?.Invoke(sdkError, agent);
        }

        public void OnLogout(BaseAccountAgent agent)
        {
            onLogout?.Invoke(agent);
        }

        public void OnSwitchUser(string loginParam, BaseAccountAgent agent)
        {
            onSwitchUser?.Invoke(loginParam,agent);
        }

        public void OnRealNameResult(string extra, string uid, BaseAccountAgent agent)
        {
            onRealNameResult?.Invoke(extra,uid, agent);
        }

        public void OnAddition(string extra, BaseAccountAgent agent)
        {
            onAddition?.Invoke(extra, agent);
        }

        /// <summary>
        /// Private; agents report outcomes through the four wrappers below, each of which fixes one
        /// PayState.
        /// </summary>
        void OnPay(ParamPay paramPay, PayState payState, BasePayAgent agent)
        {
            onPay?.Invoke(paramPay, payState, agent);
        }

        public void OnRestoreSuccess(ParamPay paramPay, BasePayAgent agent)
        {
            onRestoreSuccess?.Invoke(paramPay, agent);
        }

        public void OnPaySuccess(ParamPay paramPay, BasePayAgent agent)
        {
            OnPay(paramPay, PayState.Success, agent);
        }

        public void OnPayFail(ParamPay paramPay, BasePayAgent agent)
        {
            OnPay(paramPay, PayState.Fail, agent);
        }

        public void OnPayCancel(ParamPay paramPay, BasePayAgent agent)
        {
            OnPay(paramPay, PayState.Cancel, agent);
        }

        public void OnPayUnknown(ParamPay paramPay, BasePayAgent agent)
        {
            OnPay(paramPay, PayState.Unknown, agent);
        }

        public void OnAdShow(string placeId, BaseAdAgent agent)
        {
            onAdShow?.Invoke(placeId, agent);
        }

        public void OnAdClose(string placeId, BaseAdAgent agent)
        {
            onAdClose?.Invoke(placeId, agent);
        }

        public void OnAdClick(string placeId, BaseAdAgent agent)
        {
            onAdClick?.Invoke(placeId, agent);
        }

        public void OnAdComplete(string placeId, BaseAdAgent agent)
        {
            onAdComplete?.Invoke(placeId, agent);
        }

        /// <summary>
        /// The screen and media events carry no agent, unlike the others.
        /// </summary>
        public void OnScreenShotNoPermission(string extra)
        {
            onScreenShotNoPermission?.Invoke(extra);
        }

        public void OnDetectScreenShot(string extra)
        {
            onDetectScreenShot?.Invoke(extra);
        }

        public void OnMediaChange(string extra)
        {
            onMediaChange?.Invoke(extra);
        }
    }
}
