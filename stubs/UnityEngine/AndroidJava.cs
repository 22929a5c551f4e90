// Stand-in for Unity's bridge to Java (AndroidJavaObject, AndroidJavaClass). No Java VM runs here:
// every call is recorded for the host to read, and a value is answered by the host's handler (the
// Java side's part), else the type's default. It is not Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>One call that crossed to Java: the object, the kind (Call, CallStatic, Get, Set,
    /// GetStatic, SetStatic), the member and the arguments.</summary>
    public class JavaCall
    {
        public AndroidJavaObject target;
        public string kind;
        public string member;
        public object[] args;
    }

    public class AndroidJavaObject : IDisposable
    {
        private static readonly List<JavaCall> calls = new List<JavaCall>();

        /// <summary>The Java side's answer to a call that returns a value of the given type.</summary>
        public static Func<JavaCall, Type, object> handler;

        public static JavaCall[] Calls
        {
            get { lock (calls) return calls.ToArray(); }
        }

        public static void ClearCalls()
        {
            lock (calls) calls.Clear();
        }

        public readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        object Send(string kind, string member, object[] args, Type returnType)
        {
            var call = new JavaCall { target = this, kind = kind, member = member, args = args ?? new object[] { null } };
            lock (calls) calls.Add(call);
            return returnType == typeof(void) ? null : handler?.Invoke(call, returnType);
        }

        R Answer<R>(string kind, string member, object[] args) =>
            Send(kind, member, args, typeof(R)) is R value ? value : default;

        public void Call(string methodName, params object[] args) => Send("Call", methodName, args, typeof(void));

        public R Call<R>(string methodName, params object[] args) => Answer<R>("Call", methodName, args);

        public R Call<R, T>(string methodName, T[] args) => Answer<R>("Call", methodName, args.Cast<object>().ToArray());

        public void CallStatic(string methodName, params object[] args) => Send("CallStatic", methodName, args, typeof(void));

        public R CallStatic<R>(string methodName, params object[] args) => Answer<R>("CallStatic", methodName, args);

        public F Get<F>(string fieldName) => Answer<F>("Get", fieldName, Array.Empty<object>());

        public void Set<F>(string fieldName, F val) => Send("Set", fieldName, new object[] { val }, typeof(void));

        public F GetStatic<F>(string fieldName) => Answer<F>("GetStatic", fieldName, Array.Empty<object>());

        public void SetStatic<F>(string fieldName, F val) => Send("SetStatic", fieldName, new object[] { val }, typeof(void));

        public IntPtr GetRawObject() => IntPtr.Zero;

        public IntPtr GetRawClass() => IntPtr.Zero;

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
