// Stand-in for UnityEngine.Events: UnityAction and UnityEvent, with listeners added at run time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
        public abstract int GetListenerCount();

        /// <summary>
        /// The calls that a scene or prefab wires in the editor (persistent calls): a method of a
        /// component on a target object, with an optional argument. They stay after
        /// RemoveAllListeners and are copied by Instantiate onto the copy of the target.
        /// </summary>
        public class PersistentCall
        {
            public GameObject Target;
            public string Component;
            public string Method;
            public object Argument;
        }

        internal readonly List<PersistentCall> persistent = new List<PersistentCall>();

        /// <summary>Called by the host where the unwritten scene or prefab would hold this call.</summary>
        public void AddPersistentCall(GameObject target, string component, string method, object argument = null)
        {
            persistent.Add(new PersistentCall { Target = target, Component = component, Method = method, Argument = argument });
        }

        internal void InvokePersistent()
        {
            foreach (PersistentCall p in persistent.ToArray())
            {
                try
                {
                    Component c = p.Target.GetComponent(p.Component);
                    System.Reflection.MethodInfo m = c?.GetType().GetMethod(p.Method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    if (m == null) { Debug.LogError("No " + p.Component + "." + p.Method + " on " + p.Target.name); continue; }
                    ParameterInfo[] ps = m.GetParameters();
                    object[] args = new object[ps.Length];
                    for (int i = 0; i < ps.Length; i++) args[i] = i == 0 && p.Argument != null ? p.Argument : (ps[i].HasDefaultValue ? ps[i].DefaultValue : null);
                    m.Invoke(c, args);
                }
                catch (System.Reflection.TargetInvocationException e) { Engine.LogException(e.InnerException); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }
        public override int GetListenerCount() { return listeners.Count; }
        /// <summary>Calls each listener; an exception is logged and the rest still run, as in the engine.</summary>
        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction a in listeners.ToArray())
            {
                try { a(); }
                catch (Exception e) { Engine.LogException(e); }
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }
        public override int GetListenerCount() { return listeners.Count; }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in listeners.ToArray())
            {
                try { a(arg0); }
                catch (Exception e) { Engine.LogException(e); }
            }
        }
    }
}
