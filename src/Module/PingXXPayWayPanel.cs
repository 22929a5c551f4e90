/*
 * Payment-channel picker panel that returns the player's choice as a task. LaunchPanel creates an
 * unstarted Task whose body returns the static _prePayResult, then instantiates the panel prefab
 * under a Canvas. Start sets a Cancel default, reads a bitmask of enabled channels from the PingXX
 * pay agent's sdkParams and adds one button per enabled channel. A channel button or the back
 * button writes the choice into the static result and schedules CloseView. CloseView starts the
 * task, so awaiting callers receive the result, and then destroys the panel. The task and result
 * are static and shared, so a second LaunchPanel replaces the first one's task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreKit.Agent;
using CoreKit.Config;
using CoreKit.Util;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace CoreKit.Module
{
    public class PingXXPayWayPanel : MonoBehaviour
    {
        private Button m_WeChatPayBtn;
        private Button m_AliPayBtn;
        private Transform m_CenterNode;
        private GameObject unit;
        /// <summary>
        /// Stays unstarted until CloseView or OnDestroy starts it. Its delegate reads _prePayResult
        /// only when it runs, so it sees the final choice.
        /// </summary>
        private static System.Threading.Tasks.Task<BasePayAgent.PrePayResult> _task;

        private static BasePayAgent.PrePayResult _prePayResult;

        private BasePayAgent.PingppExtra _pingppExtra;
        private SpriteAtlas atlas;
        private ScreenAdaptComponent screenAdaptComponent;
        /// <summary>
        /// Keys must equal the PingXXPayWay member names, because GameConfigHandle looks entries up
        /// by way.ToString() with the default case-sensitive comparer.
        /// </summary>
        private Dictionary<string, PayWayConfigInfo> channelList = new Dictionary<string, PayWayConfigInfo>() {
            {"alipay", new PayWayConfigInfo("支付宝App支付","icon_ali","alipay")},
            {"wxpay", new PayWayConfigInfo("微信App支付","icon_wx","wx")},
            {"qpay", new PayWayConfigInfo("QQ钱包App支付","icon_qq","qpay")},
        };
        
        /// <summary>
        /// 生成弹窗界面
        /// </summary>
        /// <returns></returns>
        public static System.Threading.Tasks.Task<BasePayAgent.PrePayResult> LaunchPanel(Transform parentTransform = null)
        {
            //获取需要添加的canvas父节点
            if (parentTransform == null)
            {
                // Without an explicit parent, the first active Canvas found is used.
                var canvas = FindObjectOfType<Canvas>();
                if (canvas)
                {
                    parentTransform = canvas.transform;
                }
            }

            if (parentTransform == null)
            {
                Debug.LogError("ParentTransform  Not Exist!");
                // Callers receive null instead of a task when no parent can be found.
                return null;
            }

            _task = new System.Threading.Tasks.Task<BasePayAgent.PrePayResult>(() =>
                {
                    return _prePayResult;
                }
            );

            // The prefab is expected to carry this component. Awake and Start run on the
            // instantiated copy.
            Instantiate(Resources.Load<GameObject>("Prefabs/PingXXPayWayPanel4"), parentTransform);

            return _task;
        }

        private void Awake()
        {
            screenAdaptComponent = transform.GetComponentInChildren<ScreenAdaptComponent>();
            if (screenAdaptComponent != null)
            {
                screenAdaptComponent.scaleOfLandScape = Vector3.one;
                // Height divided by width, plus 0.2. For example, 1920 by 1080 in portrait gives
                // about 1.98. It is computed once, when the panel wakes.
                var scaleRate = (float) Screen.height / Screen.width + 0.2f;

                screenAdaptComponent.scaleOfPortrait = new Vector3(scaleRate, scaleRate, 1);

                screenAdaptComponent.onOrientationChange = OnOrientationChange;
            }
        }

        private void Start()
        {
            // A fresh Cancel result with an empty serialized extra is in place before any button
            // exists, so a panel destroyed without a choice reports Cancel.
            _prePayResult = new BasePayAgent.PrePayResult();
            _prePayResult.PayWayOptionType = BasePayAgent.PayWayOptionType.Cancel;
            _pingppExtra = new BasePayAgent.PingppExtra();

            _prePayResult.Extra = JsonConvert.SerializeObject(_pingppExtra);

            // The prefab must contain these paths. UnitBtn is the template cloned for each
            // channel.
            m_CenterNode = transform.Find("ContentNode/Scroll View/Viewport/Content/Center");
            unit = m_CenterNode.Find("UnitBtn").gameObject;

            var closeBtn = transform.Find("ContentNode/TopBar/BackButton").GetComponent<Button>();

            closeBtn.onClick.AddListener(() => { OnClickCloseBtn(); });

            string payway = "";
            // Maps every pay agent config to its sdkParams, or to null when the agent is not
            // PingXX. The sequence is evaluated lazily in the loop below.
            var payAgentParams = SdkConfigManager.gameConfig.Distro.BuildConfig.payAgentConfigs
                .Select(a =>
                {
                    if (a.unityAgent == UnityPayAgent.PingXXPayAgent) return a.sdkParams;
                    return null;
                });


            if (payAgentParams == null)
            {
                Debug.LogError("在PingXX的配置下未找到");
                return;
            }

            // Later PingXX configs overwrite earlier ones, so the last one with a payway key
            // decides.
            foreach (var sdkParams in payAgentParams)
            {
                if (sdkParams != null && sdkParams.ContainsKey("payway"))
                {
                    payway = sdkParams["payway"];
                }
            }

            if (string.IsNullOrEmpty(payway))
            {
                Debug.LogError("PingXX未配置需要支持的Payway,请在中台配置面板选择需要的PayWay");
                return;
            }

            //检查这里配置的是不是0
            if (payway.Equals("0"))
            {
                Debug.LogWarning("PingXX配置中未选择任何支付方式，请检查是否正确");
            }

            // Parses the bitmask in base 10. A non-numeric value makes Convert.ToInt32 throw a
            // FormatException.
            var ways = Convert.ToInt32(payway, 10);

            GameConfigHandle(ways);
        }

        private void OnOrientationChange(ScreenOrientation screenOrientation)
        {
        }

        private void GameConfigHandle(int ways)
        {
            // Each enum member whose bits overlap the mask gets a button, in Enum.GetValues order.
            // A member with value 0 never matches, and a mask of 0 yields no buttons.
            var open = (PingXXPayWay) ways;

            foreach (PingXXPayWay way in Enum.GetValues(typeof(PingXXPayWay)))
            {
                if ((open & way) != 0)
                {
                    var payWayConfigInfo = channelList[way.ToString()];
                    InitButton(payWayConfigInfo);
                }
            }
        }

        private void InitButton(PayWayConfigInfo payWayConfigInfo)
        {
            // The atlas is loaded again for each button and kept in the field, which OnDestroy
            // unloads.
            atlas = Resources.Load<SpriteAtlas>("ArtAsset/Atlas/PayWayAtlas");
            if (atlas == null)
            {
                Debug.LogWarning("路径ArtAsset/Atlas/PayWayAtlas下的图集资源不存在，请检查!!!!");
            }

            var payWayBtn = GameObject.Instantiate(unit, m_CenterNode);
            payWayBtn.SetActive(true);
            payWayBtn.transform.localScale = Vector3.one;
            payWayBtn.transform.GetComponentInChildren<Text>().text = payWayConfigInfo.Name;
            var image = payWayBtn.transform.GetComponent<Image>();
            image.sprite = atlas.GetSprite(payWayConfigInfo.spriteName);
            payWayBtn.name = payWayConfigInfo.Name;
            payWayBtn.transform.GetComponent<Button>()
                .onClick.AddListener(() =>
                {
                    // Records the chosen entry's PayWay code in the extra and marks the result
                    // Select before closing.
                    _pingppExtra.Channel = payWayConfigInfo.PayWay;
                    _pingppExtra.ClientIp = "";
                    _prePayResult.Extra =
                        JsonConvert.SerializeObject(_pingppExtra);
                    _prePayResult.PayWayOptionType = BasePayAgent.PayWayOptionType.Select;

                    // The IsInvoking check stops rapid repeated clicks from scheduling CloseView
                    // more than once. Invoke with a zero delay runs it later instead of inside the
                    // click handler.
                    if (!this.IsInvoking(nameof(CloseView)))
                    {
                        base.Invoke(nameof(CloseView), 0);
                    }
                });
        }

        private void OnClickCloseBtn()
        {
            _pingppExtra.Channel = "";
            _pingppExtra.ClientIp = "";
            _prePayResult.Extra = JsonConvert.SerializeObject(_pingppExtra);
            _prePayResult.PayWayOptionType = BasePayAgent.PayWayOptionType.Cancel;
            if (!this.IsInvoking(nameof(CloseView)))
            {
                base.Invoke(nameof(CloseView), 0);
            }
        }

        private void CloseView()
        {
            if (_task != null)
            {
                // Starts the task only while it has not run, so the result is delivered once; the
                // delegate then returns the shared result.
                if (_task.Status == System.Threading.Tasks.TaskStatus.Created
                    || _task.Status == System.Threading.Tasks.TaskStatus.WaitingToRun)
                {
                    _task.Start();
                }
            }

            // Destroying triggers OnDestroy, which finds the task already started and clears it.
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // A panel destroyed without CloseView still hands back its result, then clears the
            // static task so a later LaunchPanel creates a new one and CloseView on a stale panel
            // does nothing.
            if (_task?.Status == System.Threading.Tasks.TaskStatus.Created) _task.Start();
            _task = null;
            Resources.UnloadAsset(atlas);
        }
    }
}
