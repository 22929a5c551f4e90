// Stand-in for the Unity player's loop, for hosts only (the example and the tests): Boot runs what
// Unity runs before the first scene, Frame runs one frame, Reset empties the scene. It is not Unity.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes =
            new List<(MonoBehaviour target, string method, float time)>();

        internal static float Now => (float)clock.Elapsed.TotalSeconds;

        /// <summary>Calls every [RuntimeInitializeOnLoadMethod] method of the loaded script assemblies.</summary>
        public static void Boot()
        {
            var methods = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == typeof(EngineHost).Assembly.GetName().Name))
                .SelectMany(LoadableTypes)
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false));
            foreach (var method in methods.ToArray())
            {
                Run(() => method.Invoke(null, null));
            }
        }

        internal static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>One frame: Start of new behaviours, Update, due Invokes, coroutine steps, pending destroys.</summary>
        public static void Frame()
        {
            var behaviours = GameObject.live.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.awoken).ToArray();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                SendMessage(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b))
            {
                SendMessage(behaviour, "Update");
            }
            foreach (var invoke in invokes.Where(i => i.time <= Now).ToArray())
            {
                invokes.Remove(invoke);
                if (invoke.target) SendMessage(invoke.target, invoke.method);
            }
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!coroutine.Step()) coroutines.Remove(coroutine);
            }
            foreach (var obj in pendingDestroys.ToArray())
            {
                pendingDestroys.Remove(obj);
                Object.DestroyImmediate(obj);
            }
        }

        /// <summary>Destroys every object in the scene and drops what was scheduled.</summary>
        public static void Reset()
        {
            foreach (var gameObject in GameObject.live.Where(g => g.transform.parent == null).ToArray())
            {
                Object.DestroyImmediate(gameObject);
            }
            pendingDestroys.Clear();
            coroutines.Clear();
            invokes.Clear();
            Application.quitRequested = false;
        }

        /// <summary>
        /// Calls a message method of any visibility declared on the component's type or its bases,
        /// filling missing arguments with their defaults. Whatever it throws is logged, as in Unity.
        /// </summary>
        internal static bool SendMessage(Component target, string methodName, params object[] args)
        {
            for (var type = target.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName);
                if (method == null) continue;
                var parameters = method.GetParameters();
                var values = parameters.Select((p, i) => i < args.Length ? args[i] : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
                Run(() => method.Invoke(target, values));
                return true;
            }
            return false;
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
