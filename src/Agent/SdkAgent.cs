/*
 * Base MonoBehaviour for every SDK agent, wrapping a native Java object and relaying calls to it.
 * Awake gives the GameObject a unique indexed name among its siblings. Setup stores the config and
 * runs Init, and LinkAgent stores the Java object and sends it this object's scene path and the
 * SDK params. Until linking, each Call, Get and Set wrapper logs an error and either does nothing
 * or returns a default. InvokeSdkMethod dispatches a named callback to this agent by reflection
 * with one string argument, and OnDestroy releases the Java object.
 */
using System;
using System.Reflection;
using System.Text;
using CoreKit.Config;
using CoreKit.Util;
using UnityEngine;

namespace CoreKit.Agent
{
    public class SdkAgent : MonoBehaviour
    {
        private AndroidJavaObject _androidAgent = null;
        public AgentConfig agentConfig;
        protected AgentHub Hub => AgentHub.Instance;


        /// <summary>
        /// android 对面初始化啦没有，target 只能在这里被引用
        /// </summary>
        private AndroidJavaObject androidAgent
        {
            // Every wrapper reads through this getter, so an unlinked access logs once per call
            // and the null-conditional then skips the native call.
            get
            {
                if (_androidAgent == null)
                {
                    Debug.LogError(GetType().Name + "'s AndroidAgent not linked, but still try to access it. ");
                }

                return _androidAgent;
            }
        }

        public bool Linked => _androidAgent != null;

        public virtual bool SdkInited { get; protected set; }

        protected virtual void Awake()
        {
            string GetUniqueAgentName()
            {
                int i = 0;
                string agentName = GetType().Name;

                // Counts up from 0 until no sibling has that name; with "X_0" and "X_1" present,
                // the name becomes "X_2". A parent transform is required, since Find is called on
                // it.
                while (transform.parent.Find(string.Format("{0}_{1}", agentName, i)))
                {
                    i++;
                }

                return string.Format("{0}_{1}", agentName, i);
            }

            name = GetUniqueAgentName();
        }

        //拿sdk config实始化
        public SdkAgent Setup(AgentConfig agentConfig)
        {
            this.agentConfig = agentConfig;
            // The config is assigned before Init, so Init overrides can read it.
            Init();
            return this;
        }

        public virtual void Init()
        {
        }

        public virtual void LinkAgent(AndroidJavaObject androidAgent)
        {
            if (androidAgent == null)
            {
                Debug.LogError(name + " Link Failed : AndroidAgent is Null!");
                // Any earlier link is kept.
                return;
            }

            _androidAgent = androidAgent;
            string gameObjectPath = GetPath();
            // Missing params are sent as an empty string rather than as JSON.
            string sdkParams = agentConfig.sdkParams != null ? JsonUtil.ToJson(agentConfig.sdkParams, false) : string.Empty;
            Call("callLinkAgent", gameObjectPath, sdkParams);
        }

        private string GetPath()
        {
            Transform target = transform;
            StringBuilder builder = new StringBuilder(target.name);

            while (target.parent)
            {
                target = target.parent;
                // Prepends each ancestor's name; an agent "A_0" under "Agents" under "Root" gives
                // "Root/Agents/A_0".
                builder.Insert(0, '/').Insert(0, target.name);
            }

            string path = builder.ToString();
            Debug.Log(GetType().Name + " Path Is " + path);
            return path;
        }


        protected virtual void recvSdkInitSuccess(string arg)
        {
            // In this class SdkInited turns true only through this callback; subclasses may
            // override the property.
            SdkInited = true;
        }

        protected virtual void OnDestroy()
        {
            if (_androidAgent != null)
            {
                // Disposing releases the Java reference, and clearing the field makes later calls
                // log and skip.
                _androidAgent.Dispose();
                _androidAgent = null;
            }
        }

        public void Call<T>(string methodName, T[] args)
        {
            // The cast to object passes the array as one Java argument instead of spreading it
            // into params.
            androidAgent?.Call(methodName, (object)args);
        }

        public void Call(string methodName, params object[] args)
        {
            androidAgent?.Call(methodName, args);
        }

        public void CallStatic<T>(string methodName, T[] args)
        {
            androidAgent?.CallStatic(methodName, (object)args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            androidAgent?.CallStatic(methodName, args);
        }


        public FieldType Get<FieldType>(string fieldName)
        {
            if (androidAgent == null) return default(FieldType);

            return androidAgent.Get<FieldType>(fieldName);
        }

        public void Set<FieldType>(string fieldName, FieldType val)
        {
            androidAgent?.Set<FieldType>(fieldName, val);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (androidAgent == null) return default(FieldType);
            return androidAgent.GetStatic<FieldType>(fieldName);
        }

        public void SetStatic<FieldType>(string fieldName, FieldType val)
        {
            androidAgent?.SetStatic(fieldName, val);
        }


        public IntPtr GetRawObject()
        {
            // An unlinked agent yields IntPtr.Zero.
            return androidAgent?.GetRawObject() ?? IntPtr.Zero;
        }

        public IntPtr GetRawClass()
        {
            return androidAgent?.GetRawClass() ?? IntPtr.Zero;
        }

        public ReturnType Call<ReturnType, T>(string methodName, T[] args)
        {
            if (androidAgent == null) return default(ReturnType);

            return androidAgent.Call<ReturnType, T>(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            if (androidAgent == null) return default(ReturnType);

            return androidAgent.Call<ReturnType>(methodName, args);
        }

        public ReturnType CallStatic<ReturnType, T>(string methodName, T[] args)
        {
            if (androidAgent == null) return default(ReturnType);

            // Uses the same single-argument cast as the void overloads.
            return androidAgent.CallStatic<ReturnType>(methodName, (object)args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            if (androidAgent == null) return default(ReturnType);

            return androidAgent.CallStatic<ReturnType>(methodName, args);
        }

        public void InvokeSdkMethod(string methodName, string arg)
        {
            BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            // Only one method may match the name: overloads make GetMethod throw, and a method
            // whose parameters cannot take the single string makes Invoke throw.
            MethodInfo method = GetType().GetMethod(methodName, bindingFlags);

            if (method != null)
            {
                object[] parameters = new object[] { arg };
                method.Invoke(this, parameters);
            }
            else
            {
                Debug.LogError("Method not found : " + methodName + " in " + GetType().Name);
            }
        }
    }
}
