// Stand-in for the Unity engine's player loop: registry of objects, lifecycle calls, simulated time,
// Invoke, coroutines, deferred Destroy and scene loading. The host (host/) drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static string pendingScene;

        /// <summary>Builds the named scene's root objects; set by the host.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Fills a prefab loaded from Resources (path, blank asset) with what the unwritten prefab held; set by the host.</summary>
        public static Action<string, GameObject> PrefabBuilder;
        /// <summary>Called once per frame after Update, for plug-ins that animate (tweens, skeletons).</summary>
        public static event Action FrameUpdate;
        /// <summary>Called when all objects are dropped, for plug-ins that keep state per run.</summary>
        public static event Action Resetting;
        /// <summary>Seconds of simulated time per frame.</summary>
        public static float FrameStep = 0.05f;
        /// <summary>Every error and exception logged during the run.</summary>
        public static readonly List<string> Errors = new List<string>();
        public static bool QuitRequested;

        // Input for the current frame, set by the host.
        public static bool MouseDown, MouseUp;
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        /// <summary>The IMGUI button label the host pressed in this frame: GUILayout.Button(label) answers true.</summary>
        public static string PressedGuiLabel;
        /// <summary>Text the host typed in this frame: every GUILayout.TextField answers it.</summary>
        public static string TypedGuiText;
        /// <summary>Text the host typed in this frame, keyed by the GUILayout.Label drawn just before the text field.</summary>
        public static readonly Dictionary<string, string> TypedGuiTexts = new Dictionary<string, string>();

        private class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        public static IEnumerable<GameObject> AllObjects() { return objects.Where(o => !o.destroyed).ToArray(); }

        public static IEnumerable<GameObject> RootObjects() { return AllObjects().Where(o => o.transform.parent == null); }

        internal static int RootIndex(Transform t) { return RootObjects().ToList().IndexOf(t.gameObject); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (type == typeof(GameObject)) return AllObjects().Where(g => g.activeInHierarchy).Cast<Object>().ToArray();
            var found = new List<Object>();
            foreach (GameObject g in AllObjects())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components)
                    if (!c.destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            return found;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in RootObjects().Where(r => r.name == parts[0] && r.activeInHierarchy))
                {
                    Transform t = root.transform;
                    for (int i = 1; i < parts.Length && t != null; i++)
                        t = t.children.FirstOrDefault(c => c.name == parts[i]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        // ---- lifecycle ----

        public static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            string key = type.FullName + ":" + name + ":" + paramCount;
            if (methodCache.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount);
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls a message method the way the engine does: an exception is logged and the run goes on.</summary>
        internal static object CallMessage(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = arg == null ? FindMethod(mb.GetType(), name, 0) : null;
            if (m == null) m = FindMethod(mb.GetType(), name, 1);
            if (m == null) m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return null;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                // Any message method that returns IEnumerator is started as a coroutine here,
                // Update included. Unity refuses to run Update as a coroutine.
                if (result is IEnumerator e && m.ReturnType == typeof(IEnumerator)) StartCoroutine(mb, e, name);
                return result;
            }
            catch (TargetInvocationException ex)
            {
                LogException(ex.InnerException ?? ex);
                return null;
            }
        }

        public static void LogException(Exception ex)
        {
            // The reflection frames of the message call say nothing about the game.
            string trace = string.Join("\n", (ex.StackTrace ?? "").Split('\n').Where(l => !l.TrimStart().StartsWith("at System.Reflection.")));
            Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + trace.TrimEnd());
        }

        private static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            CallMessage(mb, "Awake", null);
        }

        private static void Enable(MonoBehaviour mb)
        {
            if (mb.enabledCalled || mb.destroyed) return;
            mb.enabledCalled = true;
            CallMessage(mb, "OnEnable", null);
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb.enabledCalled) return;
            mb.enabledCalled = false;
            CallMessage(mb, "OnDisable", null);
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (c.gameObject.isAsset || !c.gameObject.activeInHierarchy) return;
            Awake(mb);
            if (mb.enabled && !mb.destroyed) Enable(mb);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (nowActive)
                {
                    Awake(mb);
                    if (mb.enabled && go.activeInHierarchy) Enable(mb);
                }
                else
                {
                    Disable(mb);
                    StopCoroutines(mb, co => true);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (enabled) { Awake(mb); Enable(mb); }
            else Disable(mb);
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null)) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Transform t)
            {
                // Here destroying a Transform destroys its whole GameObject. Unity refuses to
                // destroy a Transform component and logs an error.
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.awoken) CallMessage(mb, "OnDestroy", null);
                StopCoroutines(mb, co => true);
                invokes.RemoveAll(i => i.Owner == mb);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { Owner = mb, Method = method, Due = Time.time + Math.Max(0f, time), Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => i.Owner == mb && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return invokes.Any(i => i.Owner == mb && (method == null || i.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || i.Due > Time.time + 1e-4f) continue;
                if (i.Owner.destroyed) { invokes.Remove(i); continue; }
                if (i.Repeat > 0) i.Due += i.Repeat; else invokes.Remove(i);
                CallMessage(i.Owner, i.Method, null);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            var co = new Coroutine { Owner = owner, Root = routine, MethodName = methodName };
            co.Stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.Where(c => c.Owner == owner && which(c)).ToArray())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        private static void Step(Coroutine co)
        {
            co.Clear();
            while (!co.done)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception ex)
                {
                    LogException(ex);
                    moved = false;
                    co.Stack.Clear();
                    co.Stack.Push(top);
                }
                if (co.done) return;
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) { co.done = true; coroutines.Remove(co); return; }
                    continue;
                }
                object y = top.Current;
                co.ReadyFrame = Time.frameCount + 1;
                switch (y)
                {
                    case WaitForSeconds w: co.ReadyTime = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: co.EndOfFrame = true; co.ReadyFrame = Time.frameCount; return;
                    case CustomYieldInstruction c: co.Condition = () => !c.keepWaiting; return;
                    case Coroutine inner: co.WaitFor = inner; return;
                    case AsyncOperation op: co.Condition = () => op.isDone; return;
                    case IEnumerator nested: co.Stack.Push(nested); continue;
                    default: return;
                }
            }
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.done || co.EndOfFrame != endOfFrame || Time.frameCount < co.ReadyFrame) return false;
            if (Time.time + 1e-4f < co.ReadyTime) return false;
            if (co.WaitFor != null && !co.WaitFor.done) return false;
            if (co.Condition != null)
            {
                try { if (!co.Condition()) return false; }
                catch (Exception ex) { LogException(ex); co.done = true; coroutines.Remove(co); return false; }
            }
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.Owner.destroyed) { co.done = true; coroutines.Remove(co); continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }

        // ---- frames ----

        private static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled && FindMethod(mb.GetType(), message, 0) != null)
                    CallMessage(mb, message, null);
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.started || mb.destroyed || !mb.isActiveAndEnabled || mb.gameObject.isAsset || DestroyedBeforeStart(mb)) continue;
                    mb.started = true;
                    any = true;
                    CallMessage(mb, "Start", null);
                }
            }
        }

        /// <summary>As in Unity, a behaviour whose object was destroyed (Destroy without delay) before its first frame never gets Start.</summary>
        private static bool DestroyedBeforeStart(MonoBehaviour mb)
        {
            return destroyQueue.Any(d => d.Value <= Time.time + 1e-4f && (ReferenceEquals(d.Key, mb) || ReferenceEquals(d.Key, mb.gameObject)));
        }

        /// <summary>Runs one frame: Start, Invoke, Update, coroutines, plug-ins, LateUpdate, OnGUI, end of frame, Destroy, scene load.</summary>
        public static void Tick()
        {
            Time.Advance(FrameStep);
            RunStarts();
            RunInvokes();
            CallAll("Update");
            RunCoroutines(false);
            FrameUpdate?.Invoke();
            CallAll("LateUpdate");
            // OnGUI runs once per frame here. Unity calls it several times a frame: at least once
            // for the Layout event and once for Repaint, plus once for each input event.
            CallAll("OnGUI");
            RunCoroutines(true);
            // Due destroys run only after OnGUI and the end-of-frame coroutines. Unity carries
            // them out after the Update loop and before rendering. So in Unity, an object
            // destroyed during Update gets no OnGUI that frame, while here it still does.
            foreach (var d in destroyQueue.ToArray())
            {
                if (d.Value > Time.time + 1e-4f) continue;
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
            MouseDown = MouseUp = false;
            KeysDown.Clear();
            PressedGuiLabel = null;
            TypedGuiText = null;
            TypedGuiTexts.Clear();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                DoLoadScene(scene);
            }
        }

        /// <summary>Runs frames for the given seconds of simulated time.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameStep));
            for (int i = 0; i < frames && !QuitRequested; i++) Tick();
        }

        // ---- scenes ----

        internal static void RequestScene(string name) { pendingScene = name; }

        /// <summary>Drops every object not kept by DontDestroyOnLoad and asks the host to build the scene.</summary>
        public static void DoLoadScene(string name)
        {
            foreach (GameObject root in RootObjects().Where(r => !r.keptOnLoad).ToArray()) DestroyNow(root);
            destroyQueue.RemoveAll(d => d.Key.destroyed);
            UnityEngine.SceneManagement.SceneManager.active = name;
            SceneBuilder?.Invoke(name);
            UnityEngine.SceneManagement.SceneManager.RaiseLoaded(name);
        }

        /// <summary>Drops every object, timer and coroutine, as a fresh start of the program.</summary>
        public static void Reset()
        {
            foreach (GameObject root in RootObjects().ToArray()) DestroyNow(root);
            objects.Clear(); behaviours.Clear(); invokes.Clear(); coroutines.Clear(); destroyQueue.Clear();
            pendingScene = null;
            Errors.Clear();
            QuitRequested = false;
            Time.ResetClock();
            UnityEngine.SceneManagement.SceneManager.active = "";
            PlayerPrefs.Reload();
            Resetting?.Invoke();
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent)
        {
            if (original is GameObject g) return CloneTree(g, parent);
            if (original is Component c)
            {
                GameObject copy = CloneTree(c.gameObject, parent);
                int index = c.gameObject.components.IndexOf(c);
                return copy.components[index];
            }
            return original.ShallowCopy();
        }

        private static GameObject CloneTree(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObject(original, map, original.name + "(Clone)");
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component oc) CopyFields(oc, (Component)pair.Value, map);
            copy.activeSelfValue = original.activeSelf;
            if (copy.activeInHierarchy) ActiveChanged(copy, true);
            return copy;
        }

        private static GameObject CopyObject(GameObject original, Dictionary<Object, Object> map, string name)
        {
            var copy = new GameObject(name, false) { tag = original.tag, layer = original.layer };
            copy.activeSelfValue = false;
            map[original] = copy;
            map[original.transform] = copy.transform;
            RectTransform ot = (RectTransform)original.transform, ct = (RectTransform)copy.transform;
            ct.localPosition = ot.localPosition; ct.localRotation = ot.localRotation; ct.localScale = ot.localScale;
            ct.sizeDelta = ot.sizeDelta; ct.pivot = ot.pivot; ct.anchorMin = ot.anchorMin; ct.anchorMax = ot.anchorMax;
            ct.childrenKnown = ot.childrenKnown;
            foreach (Component c in original.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = copy;
                copy.components.Add(nc);
                if (nc is MonoBehaviour mb) { behaviours.Add(mb); mb.enabled = ((MonoBehaviour)c).enabled; }
                else if (nc is Behaviour b) b.enabled = ((Behaviour)c).enabled;
                map[c] = nc;
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject cc = CopyObject(child.gameObject, map, child.name);
                cc.activeSelfValue = child.gameObject.activeSelf;
                cc.transform.SetParent(copy.transform, false);
                ((RectTransform)cc.transform).localPosition = child.localPosition;
            }
            return copy;
        }

        /// <summary>Copies the serialized fields (public or [SerializeField]) and the stand-in components' state, remapping references inside the copied tree.</summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool stub = from.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = stub || t.Assembly == typeof(Engine).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                    if (!serialized || f.IsInitOnly || f.IsNotSerialized) continue;
                    object v = f.GetValue(from);
                    if (v is UnityEngine.Events.UnityEventBase ev)
                    {
                        var copy = (UnityEngine.Events.UnityEventBase)f.GetValue(to);
                        foreach (var pc in ev.persistent)
                            copy?.AddPersistentCall(map.TryGetValue(pc.Target, out Object mappedTarget) ? (GameObject)mappedTarget : pc.Target, pc.Component, pc.Method, pc.Argument);
                        continue;
                    }
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
                    else if (v is Object[] arr)
                    {
                        // References into the copied tree point at the copies, in arrays too.
                        var copy = (Object[])Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                        for (int i = 0; i < arr.Length; i++)
                            copy[i] = arr[i] != null && map.TryGetValue(arr[i], out Object m) ? m : arr[i];
                        v = copy;
                    }
                    // Values that are not Unity objects are assigned as they are. A list or
                    // serializable class object is therefore shared by the original and the copy,
                    // and references inside lists are not remapped. Unity's Instantiate gives the
                    // copy its own serialized copy of such data.
                    f.SetValue(to, v);
                }
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Root;
        internal string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool done;
        internal int ReadyFrame;
        internal float ReadyTime;
        internal bool EndOfFrame;
        internal Coroutine WaitFor;
        internal Func<bool> Condition;

        internal void Clear()
        {
            ReadyTime = 0; EndOfFrame = false; WaitFor = null; Condition = null;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress here is only 0 or 1. A real AsyncOperation reports values in between while it
        /// runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }
}
