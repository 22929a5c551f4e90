/*
 * Native agent that the hub creates without a config. It covers app lifecycle, the exit dialog,
 * device identifiers and screenshot detection. Outgoing calls go to the current Unity activity or
 * to static Java helper classes. The receive methods forward screenshot and media events to the
 * hub's callbacks.
 */
using CoreKit.Util;
using UnityEngine;

namespace CoreKit.Agent {
    public class BaseNativeAgent : SdkAgent {
        /// <summary>
        /// 开启
        /// </summary>
        /// <param name="extra"></param>
        public virtual void recvOnCreate(string extra = "") {
        }

        /// <summary>
        /// 开启游戏
        /// </summary>
        /// <param name="extra"></param>
        public virtual void onStartGame(string extra = "") {
            // Saves 0 as JSON to order_restore_times under the persistent data path, replacing any
            // earlier value.
            JsonUtil.SaveJson(0, Application.persistentDataPath + "/order_restore_times");
        }

        public virtual void showExitDialog(string extra = "") {
            Hub.unityActivity.Call("showExitDialog", extra);
        }

        public virtual void recvConfirmExit(string extra = "") {
            // Quits with no further check; Application.Quit has no effect in the Editor.
            Application.Quit();
        }

        public virtual void recvOnConfigurationChanged(string args) {
        }
        
        public virtual void toast(string message) {
            Hub.unityActivity.Call("toast", message);
        }

        public string getAndroidID() {
            return Hub.unityActivity.Call<string>("getAndroidID");
        }

        public string getDeviceId() {
            // The Java class handle is disposed after the static call, and only the returned
            // string is kept.
            using (var obj = new AndroidJavaClass("com.braroniasdk.sdkbridge.order.OrderRequestInfo")) {
                return obj.CallStatic<string>("getDeviceId");
            }
        }

        #region 截屏事件

        public virtual void InitScreenShotUtil(bool needRequestPermission) {
            using (var obj = new AndroidJavaClass("com.braroniasdk.sdkbridge.util.ScreenShotUtil")) {
                obj.CallStatic("Init", needRequestPermission);
            }
        }

        void recvScreenShotNoPermission(string extra) {
            Hub.Callback.OnScreenShotNoPermission(extra);
        }

        void recvDetectScreenShot(string path) {
            Hub.Callback.OnDetectScreenShot(path);
        }

        void recvMediaChange(string urlStr) {
            Hub.Callback.OnMediaChange(urlStr);
        }
        #endregion
    }
}
