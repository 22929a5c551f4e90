/*
 * Ad agent base that keeps per-ad callbacks keyed by ad name and fires them when the platform
 * reports events by ad id. callShowAd registers completion and failure callbacks. Each receive
 * method maps the id back to a name through the config, runs the matching callback once and then
 * removes it. Subclasses supply the scenario, load and ready calls.
 */
using System;
using System.Collections.Generic;
using CoreKit.Config;

namespace CoreKit.Agent {
    public abstract class BaseAdAgent : SdkAgent {
        #region 回调
        /// <summary>
        /// Keys are the configured ad names, and each entry fires once and is then removed.
        /// </summary>
        protected readonly Dictionary<string, Action> OnAdShow = new Dictionary<string, Action>();
        protected readonly Dictionary<string, Action> OnAdClose = new Dictionary<string, Action>();
        protected readonly Dictionary<string, Action> OnAdComplete = new Dictionary<string, Action>();
        protected readonly Dictionary<string, Action> OnAdClick = new Dictionary<string, Action>();
        #endregion
        public AdAgentConfig adAgentConfig => agentConfig as AdAgentConfig;
        #region UnityApi

        public abstract void callEntryAdScenario(string adName,string sceneId);
        
        public virtual void callLoadAllAd() {
            foreach (var ad in adAgentConfig.ads) {
                callLoadAd(ad.adName);
            }
        }
        
        public abstract void callLoadAd(string adName);
        public abstract bool callIsAdReady(string adName);
        

        public virtual void callSetAdPersonalized(string type) {}
        
        /// <summary>
        /// Works through the hub's first ad agent, not this instance. If the ad is ready, it is
        /// shown and true is returned. Otherwise a load starts, onAdNotReady runs and false is
        /// returned.
        /// </summary>
        public virtual bool callShowAdOrLoad(string adName, Action onAdComplete, Action onAdNotReady, Action onAdFail = null) {
            var isReady = AgentHub.Instance.Ad.callIsAdReady(adName);
            if (isReady) {
                AgentHub.Instance.Ad.callShowAd(adName, onAdComplete, onAdFail);
                return true;
            }

            AgentHub.Instance.Ad.callLoadAd(adName);
            onAdNotReady?.Invoke();
            return false;
        }
        
        /// <summary>
        /// A second show for the same name, before its events arrive, replaces the earlier
        /// callbacks.
        /// </summary>
        public virtual void callShowAd(string adName, Action onAdComplete, Action onAdFail) {
            OnAdComplete[adName] = onAdComplete;
            // The fail callback is stored under close; a completed ad drops it, so it runs only
            // when the ad closes without completing.
            OnAdClose[adName] = onAdFail;
        }
        #endregion
        
        #region UnityRecv
        
        public CoreKit.Config.AdConfig GetAdByName(string adName) {
            // Matches case-insensitively via ToLower, so "Reward" finds an ad named "reward". Logs
            // and returns null when nothing matches.
            var result = adAgentConfig.ads.Find(ad => ad.adName.ToLower() == adName.ToLower());
            if (result == null) {
                UnityEngine.Debug.LogError($"Can't not find ad by Name : {adName}");
            }

            return result;
        }

        public CoreKit.Config.AdConfig GetAdById(string adId) {
            // Exact, case-sensitive id match; returns null for an unknown id.
            return adAgentConfig.ads.Find(ad => ad.adId == adId);
        }

        protected virtual void recvAdShow(string adId) {
            var result = GetAdById(adId);
            // An unknown id maps to the empty-name key, which normally holds no callback, so the
            // event is dropped.
            var adName = result?.adName ?? string.Empty;
            if (OnAdShow.TryGetValue(adName, out var action)) {
                action();
                OnAdShow.Remove(adName);
            }
        }

        protected virtual void recvAdClose(string adId) {
            var result = GetAdById(adId);
            var adName = result?.adName ?? string.Empty;
            if (OnAdClose.TryGetValue(adName, out var action)) {
                // Null-checked because callShowAd stores whatever fail callback it was given,
                // including null.
                action?.Invoke();
                OnAdClose.Remove(adName);
            }
        }

        protected virtual void recvAdClick(string adId) {
            var result = GetAdById(adId);
            var adName = result?.adName ?? string.Empty;
            if (OnAdClick.TryGetValue(adName, out var action)) {
                action();
                OnAdClick.Remove(adName);
            }
        }

        protected virtual void recvAdComplete(string adId) {
            var result = GetAdById(adId);
            var adName = result?.adName ?? string.Empty;
            OnAdClose.Remove(adName);
            if (OnAdComplete.TryGetValue(adName, out var action)) {
                action?.Invoke();
                OnAdComplete.Remove(adName);
            }
        }
        #endregion
    }
}
