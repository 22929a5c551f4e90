/*
 * Central MonoBehaviour singleton that builds SDK agents from the build config and links them to
 * their Android counterparts. Before the first scene loads, Instance creates a persistent hub
 * object. Its Awake creates, by reflection, one child component per configured account, pay, ad
 * and special agent, plus a native agent. Setup waits for two flags: unityAgentsCreated, set after
 * creation, and androidAgentsCreated, set by recvAndroidAgentCreated. Whichever arrives second
 * links each agent to the Java object fetched from the current activity and then calls the
 * callInitSdk hook. The remaining methods look agents up by type or config, or forward server and
 * role info to userInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreKit.Config;
using CoreKit.Sdk.Agent.Param;
using CoreKit.Util;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;
namespace CoreKit.Agent {
    public class AgentHub : MonoBehaviour {
        /// <summary>
        /// True once no account or pay agent still reports SdkInited false. Ad, special and native
        /// agents are not checked, and with no agents at all it is true.
        /// </summary>
        public bool Inited => !_agents.Exists(a => !a.SdkInited && (a is BaseAccountAgent || a is BasePayAgent));

        /// <summary>
        /// Set at the end of CreateAgents. Together with androidAgentsCreated it gates
        /// LinkAgentsAndInit.
        /// </summary>
        [NonSerialized] public bool unityAgentsCreated;
        /// <summary>
        /// Set only by recvAndroidAgentCreated, so the Unity and Android sides may finish in either
        /// order.
        /// </summary>
        [NonSerialized] public bool androidAgentsCreated;

        private static AgentHub _Instance;
        private AndroidJavaObject _unityActivity;
        /// <summary>
        /// Every created agent in creation order: account, pay, ad, special, then the native agent.
        /// GetAgent and GetAgents search this list, so GetAgent returns the earliest match.
        /// </summary>
        private List<SdkAgent> _agents = new List<SdkAgent>();
        /// <summary>
        /// CreateAgentsFromList replaces each category list wholesale through its out parameter.
        /// The native agent is in none of them, so it is never linked to Android.
        /// </summary>
        private List<BaseAdAgent> _adAgents = new List<BaseAdAgent>();
        private List<BaseAccountAgent> _accountAgents = new List<BaseAccountAgent>();
        private List<BasePayAgent> _payAgents = new List<BasePayAgent>();
        private List<BaseSpecialAgent> _specialAgents = new List<BaseSpecialAgent>();
        public UserInfo userInfo = new UserInfo();
        #region 

        public static AgentHub Instance {
            get {
                // Unity's overloaded bool check also treats a destroyed hub as missing, so a new
                // one is built in that case.
                if (!_Instance) {
                    var gameObject = new GameObject("AgentHub");
                    DontDestroyOnLoad(gameObject);
                    // AddComponent runs Awake, and with it CreateAgents, before _Instance is
                    // assigned.
                    _Instance = gameObject.AddComponent<AgentHub>();
                }

                return _Instance;
            }
        }

        public AndroidJavaObject unityActivity {
            get {
                // Cached after the first lookup. The UnityPlayer class handle is disposed, but the
                // activity reference is kept until OnDestroy.
                if (_unityActivity == null) {
                    using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                        _unityActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
                    }
                }

                return _unityActivity;
            }
        }
        /// <summary>
        /// Each returns the first agent of its category. First throws InvalidOperationException
        /// when that category produced no agent, for example when its config names no Unity agent
        /// class.
        /// </summary>
        public BaseAdAgent Ad => _adAgents.First();
        public BaseAccountAgent Account => _accountAgents.First();
        public BasePayAgent Pay => _payAgents.First();
        public BaseSpecialAgent Special => _specialAgents.First();
        

        /// <summary>
        /// Linear search on the config's universalType; returns null when nothing matches, as do
        /// the three lookups below.
        /// </summary>
        public BaseAdAgent GetAdAgent(UniversalSdkType universalType) {
            return _adAgents.Find(agent => agent.agentConfig.universalType == universalType);
        }

        public BaseAccountAgent GetAccountAgent(UniversalSdkType universalType) {
            return _accountAgents.Find(agent => agent.agentConfig.universalType == universalType);
        }

        public BasePayAgent GetPayAgent(UniversalSdkType universalType) {
            return _payAgents.Find(agent => agent.agentConfig.universalType == universalType);
        }
        
        public BaseSpecialAgent GetPaySpecialAgent(UniversalSdkType universalType) {
            return _specialAgents.Find(agent => agent.agentConfig.universalType == universalType);
        }

        public T GetAgent<T>() where T : SdkAgent {
            return GetAgents<T>().FirstOrDefault();
        }

        public List<T> GetAgents<T>() where T : SdkAgent {
            return _agents.OfType<T>().ToList();
        }

        /// <summary>
        /// Filters by interface instead of base class, so matching agents from any category are
        /// returned together.
        /// </summary>
        public List<T> GetInterfaces<T>() where T : ISdkAgent {
            return _agents.OfType<T>().ToList();
        }

        public SdkCallback Callback { get; } = new SdkCallback();
        #endregion
        /// <summary>
        /// When true, Awake skips CreateAgents. CreateAgents is private and called only from Awake,
        /// so no agents, linking or callInitSdk follow from this class.
        /// </summary>
        public bool delayInit = false;

        #region 加载

        /// <summary>
        /// Runs before the first scene loads, so the hub and its agents exist before any scene
        /// script asks for them.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void CreateHubOnStart() {
            _ = Instance;
        }

        protected void Awake() {
            if (!delayInit) {
                CreateAgents();
            }
        }
        
        /// <summary>
        /// Empty hook, called once both sides are ready and every category agent with an Android
        /// name is linked.
        /// </summary>
        protected virtual void callInitSdk() {
        }

        /// <summary>
        /// The unityAgentsCreated guard makes this run once. A missing build config becomes a new
        /// SdkConfigBuild; CreateAgentsFromList copes with its lists being null or empty.
        /// </summary>
        private void CreateAgents() {
            if (unityAgentsCreated) {
                return;
            }
            var build = SdkConfigManager.gameConfig.Distro.BuildConfig ?? new SdkConfigBuild();
            CreateAgentsFromList(build.accountAgentConfigs, out _accountAgents);
            CreateAgentsFromList(build.payAgentConfigs, out _payAgents);
            CreateAgentsFromList(build.adAgentConfigs, out _adAgents);
            CreateAgentsFromList(build.specialAgentConfigs, out _specialAgents);
            // The native agent gets no config and goes only into _agents, so the category lists
            // and Android linking skip it.
            var nativeAgent = new GameObject();
            nativeAgent.transform.parent = transform;
            _agents.Add(nativeAgent.AddComponent<BaseNativeAgent>());
            unityAgentsCreated = true;
            // Links and initializes only if the Android side has already set its flag; otherwise
            // recvAndroidAgentCreated does it later.
            LinkAgentsAndInit();
        }

        /// <summary>
        /// Builds one agent per config for a category and also appends each agent to _agents.
        /// Configs whose agent cannot be created are dropped, so the result can be shorter than the
        /// input or empty.
        /// </summary>
        void CreateAgentsFromList<TConfig, TAgents>(List<TConfig> agentConfigs, out List<TAgents> agents)
            where TConfig : AgentConfig where TAgents : SdkAgent {
            agents = new();

            // A null or empty list becomes a single empty config of TConfig, so every category
            // still attempts one agent.
            if (agentConfigs == null || agentConfigs.Count == 0) {
                agentConfigs = new List<TConfig> { AgentConfig.GetEmptyConfig<TConfig>() };
            }

            foreach (var agentConfig in agentConfigs) {
                var agent = CreateUnityAgent<TAgents>(agentConfig);
                if (agent != null) {
                    agents.Add(agent);
                    _agents.Add(agent);
                    Debug.Log($"Create Agent {agent.GetType()} : {agent.name}");
                }
            }
        }

        /// <summary>
        /// Resolves the Unity agent class by name through reflection and attaches it to a new child
        /// object of the hub. Returns null with an error log for a null config or an unknown class.
        /// Returns null silently for an empty name or a class outside T's hierarchy.
        /// </summary>
        T CreateUnityAgent<T>(AgentConfig agentConfig) where T : SdkAgent {
            if (agentConfig == null) {
                Debug.LogError($"Try Create {typeof(T).Name} with null config");
                return null;
            }

            if (string.IsNullOrEmpty(agentConfig.unityAgentName)) {
                return null;
            }

            // For example, unityAgentName "AndroidPayAgent" resolves to
            // CoreKit.Agent.AndroidPayAgent, so the config holds the bare class name in this
            // namespace.
            var typeName = $"CoreKit.Agent.{agentConfig.unityAgentName}";

            var type = ReflectionUtil.GetTypeInAllAssembly(typeName);
            if (type == null) {
                Debug.LogError($"Class Not Fount: {typeName}");
            }
            else if (type.IsSubclassOf(typeof(T))) {
                var go = new GameObject();
                go.transform.parent = transform;
                var agent = go.AddComponent(type) as SdkAgent;
                // Setup's result is cast to T. A null or differently typed result means the agent
                // is not registered.
                return agent?.Setup(agentConfig) as T;
            }

            return null;
        }

        #endregion

        #region 关联Kotlin

        /// <summary>
        /// An empty result, also for a config without Android agent info, means the agent gets no
        /// Android link. The Java class name is the enum member name plus "Agent".
        /// </summary>
        private string GetAndroidAgentName(SdkAgent agent) {
            if (agent) {
                // Any missing link in the config chain counts as AndroidAgentType.None, giving the
                // empty name.
                if ((agent.agentConfig?.androidAgentInfo?.androidAgent ?? AndroidAgentType.None) != AndroidAgentType.None) {
                    return "com.braronia.sdk.agent." + agent.agentConfig.androidAgentInfo.androidAgent + "Agent";
                }
            }

            return string.Empty;
        }

        private void LinkAgents() {
            void SetupAgent(SdkAgent agent) {
                var androidAgentName = GetAndroidAgentName(agent);
                if (string.IsNullOrEmpty(androidAgentName)) {
                    return;
                }
                var androidAgent = GetAndroidAgent(androidAgentName);
                agent.LinkAgent(androidAgent);
            }
            _accountAgents.ForEach(SetupAgent);
            _payAgents.ForEach(SetupAgent);
            _adAgents.ForEach(SetupAgent);
            _specialAgents.ForEach(SetupAgent);
        }

        /// <summary>
        /// Sets the Android-side flag and retries the gated link and init. This method and
        /// CreateAgents are the only callers of LinkAgentsAndInit.
        /// </summary>
        protected void recvAndroidAgentCreated() {
            androidAgentsCreated = true;
            LinkAgentsAndInit();
        }
        /// <summary>
        /// Proceeds only after both flags are set. It then links each category agent that has an
        /// Android name, in account, pay, ad, special order, and finally calls callInitSdk.
        /// </summary>
        private void LinkAgentsAndInit() {
            void SetupAgent(SdkAgent agent) {
                var androidAgentName = GetAndroidAgentName(agent);
                if (string.IsNullOrEmpty(androidAgentName)) {
                    return;
                }
                var androidAgent = GetAndroidAgent(androidAgentName);
                agent.LinkAgent(androidAgent);
            }
            if (!androidAgentsCreated || !unityAgentsCreated) {
                return;
            }
            
            _accountAgents.ForEach(SetupAgent);
            _payAgents.ForEach(SetupAgent);
            _adAgents.ForEach(SetupAgent);
            _specialAgents.ForEach(SetupAgent);
            callInitSdk();
        }
        
        /// <summary>
        /// Asks the current activity's getUnlinkAgent for the Java agent object by class name. An
        /// empty name returns null before the activity is touched.
        /// </summary>
        private AndroidJavaObject GetAndroidAgent(string agentName) {
            Debug.Log($"Try get android agent : {agentName}");
            if (string.IsNullOrEmpty(agentName)) {
                return null;
            }
            return unityActivity.Call<AndroidJavaObject>("getUnlinkAgent", agentName);
        }

        #endregion

        #region 安卓方法
        public void toast(string message) {
            unityActivity.Call("toast", message);
        }

        #endregion

        #region 生命周期相关

        protected virtual void OnApplicationFocus(bool focus) {
        }

        
        /// <summary>
        /// Releases the cached Java reference. Clearing the field lets unityActivity fetch a fresh
        /// one if it is asked again.
        /// </summary>
        protected virtual void OnDestroy() {
            _unityActivity?.Dispose();
            _unityActivity = null;
        }
        
        // 确保Json安卓是打包的，保留代回来的字段
        private void AntiCodeStripe() {
            AotHelper.EnsureType<StringEnumConverter>();
        }

        /// <summary>
        /// Only the server fields are filled in the UserInfoProperties passed to userInfo. The role
        /// methods below likewise fill only the fields they receive.
        /// </summary>
        public void callEnterServer(string serverId, string serverName) {
            userInfo.SetUserInfoProperties(new UserInfoProperties{
                ServerId = serverId,
                ServerName = serverName
            });
        }


        // 角色创建
        public void callCreateRole(string roleId, string roleName) {
            userInfo.SetUserInfoProperties(new UserInfoProperties{
                RoleId = roleId,
                RoleName = roleName
            });
        }

        // 角色级别信息
        public void callEnterGame(string roleLevel, string roleName, string roleId) {
            userInfo.SetUserInfoProperties(new UserInfoProperties{
                RoleName = roleName,
                RoleId = roleId,
                RoleLevel = roleLevel
            });
        }

        public void callRoleLevelUp(string roleLevel) {
            userInfo.SetUserInfoProperties(new UserInfoProperties{
                RoleLevel = roleLevel
            });
        }

        // 是否退出游戏
        public bool callCanShowExitDialog() {
            // Answered by the first special agent.
            return Special.callCanShowExitDialog();
        }

        // old compact
        public string callGetChannelId() {
            // Throws when no special agent exists, since Special uses First.
            return Special.callGetChannelId();
        }

        /// <summary>
        /// These two return fixed empty strings; no agent is consulted.
        /// </summary>
        public string callGetChannelTag() {
            return "";
        }

        public string callGetProduct() {
            return "";
        }
        #endregion
    }
}
