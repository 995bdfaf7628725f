// Stand-in for Unity's UnityEvent: runtime listeners plus persistent (inspector) calls that Instantiate copies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Object = UnityEngine.Object;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>An inspector-wired call: a target, a method name and its argument (or the event's own).</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        /// <summary>
        /// Here 0 means no stored argument (the method takes none or the event's own), and 1 to 5
        /// mean object, int, float, string and bool. Unity's listener-mode enum numbers these
        /// differently and keeps Void and EventDefined as separate modes.
        /// </summary>
        public int mode;
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        internal object Argument =>
            mode == 1 ? objectArgument : mode == 2 ? intArgument : mode == 3 ? floatArgument : mode == 4 ? stringArgument : mode == 5 ? (object)boolArgument : null;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> runtime = new List<Delegate>();

        public void RemoveAllListeners() => runtime.Clear();

        internal void CopyPersistentFrom(UnityEventBase other, IDictionary<Object, Object> map)
        {
            persistentCalls = other.persistentCalls.Select(c =>
            {
                var copy = (PersistentCall)c.MemberwiseCloneCall();
                if (c.target != null && map != null && map.TryGetValue(c.target, out var t))
                    copy.target = t;
                if (c.objectArgument != null && map != null && map.TryGetValue(c.objectArgument, out var a))
                    copy.objectArgument = a;
                return copy;
            }).ToList();
        }

        internal void AddPersistent(Object target, string method, object argument)
        {
            var call = new PersistentCall { target = target, methodName = method };
            switch (argument)
            {
                case null: break;
                case Object o: call.mode = 1; call.objectArgument = o; break;
                case int i: call.mode = 2; call.intArgument = i; break;
                case float f: call.mode = 3; call.floatArgument = f; break;
                case string s: call.mode = 4; call.stringArgument = s; break;
                case bool b: call.mode = 5; call.boolArgument = b; break;
                default: throw new ArgumentException("unsupported argument " + argument);
            }
            if (FindMethod(call, argument != null ? 1 : -1) == null)
                throw new ArgumentException("no method " + method + " on " + target.GetType().Name);
            persistentCalls.Add(call);
        }

        static MethodInfo FindMethod(PersistentCall call, int argCount)
        {
            var methods = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == call.methodName);
            // With no stored argument, this takes the overload with the fewest parameters (at most
            // one) and does not check its parameter type against the event's. Unity binds an
            // event-defined call only to a method whose parameter types match the event's.
            return argCount < 0 ? methods.OrderBy(m => m.GetParameters().Length).FirstOrDefault(m => m.GetParameters().Length <= 1)
                : methods.FirstOrDefault(m => m.GetParameters().Length == argCount && (call.Argument == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(call.Argument)));
        }

        protected void InvokeAll(object[] args)
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (!Object.Alive(call.target))
                    continue;
                object[] callArgs;
                MethodInfo m;
                if (call.mode != 0)
                {
                    m = FindMethod(call, 1);
                    callArgs = new[] { call.Argument };
                }
                else
                {
                    m = FindMethod(call, -1);
                    if (m == null)
                        continue;
                    callArgs = m.GetParameters().Length == 0 ? Array.Empty<object>() : args.Take(1).ToArray();
                    if (callArgs.Length != m.GetParameters().Length)
                        continue;
                }
                try
                {
                    m.Invoke(call.target, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                }
            }
            foreach (var d in runtime.ToArray())
                d.DynamicInvoke(args);
        }
    }

    internal static class PersistentCallExtensions
    {
        internal static object MemberwiseCloneCall(this PersistentCall c) => new PersistentCall
        {
            target = c.target, methodName = c.methodName, mode = c.mode, objectArgument = c.objectArgument,
            intArgument = c.intArgument, floatArgument = c.floatArgument, stringArgument = c.stringArgument, boolArgument = c.boolArgument
        };
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => runtime.Add(call);
        public void RemoveListener(UnityAction call) => runtime.Remove(call);
        public void Invoke() => InvokeAll(Array.Empty<object>());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => runtime.Add(call);
        public void RemoveListener(UnityAction<T0> call) => runtime.Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
    }
}
