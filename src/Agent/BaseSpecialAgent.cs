/*
 * Special agent base with no-op defaults for privacy consent, the exit dialog, channel id, sharing
 * and the forum. Without an override, the hub's exit-dialog check returns false and its channel id
 * is empty.
 */
namespace CoreKit.Agent {
    public abstract class BaseSpecialAgent : SdkAgent {
        // 未商店隐私声明
        public virtual void callPrivacyAgree() {
            
        }
        
        // 是否退出游戏
        public virtual bool callCanShowExitDialog() {
            return false;
        }

        public virtual string callGetChannelId() {
            return "";
        }
        
        #region cocos官方

        public virtual void recvCaptureImage() {
        }

        public virtual void callShare(string imagePath) {
        }

        public virtual void callShareInLeap() {
        }

        public virtual void recvDoShare() {
        }

        public virtual void recvShareSuccess() {
        }
        #endregion
        
        #region 论坛

        public virtual void callShowBBS() {
        }
        #endregion
    }
}
