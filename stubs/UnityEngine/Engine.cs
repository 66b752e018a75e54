// Stand-in for the Unity engine's player loop: lifecycle messages, coroutines, cloning, destruction, scenes and prefabs.
// The host program drives it: it registers scene and prefab builders, loads a scene and calls Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<Behaviour> s_PendingStart = new List<Behaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_DelayedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int s_LoadDepth, s_AssetDepth;
        static string s_PendingScene;

        /// <summary>Seconds of game time one frame lasts at timeScale 1.</summary>
        public const float FrameTime = 1f / 30f;
        public static int frame { get; private set; }
        public static string activeScene { get; private set; } = "";
        /// <summary>Exceptions thrown by game code inside messages and coroutines (logged, as the engine does).</summary>
        public static int errorCount { get; private set; }
        public static bool quitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }
        public static void RegisterPrefab(string path, Func<GameObject> build) { s_PrefabBuilders[path] = build; }

        /// <summary>The prefab registered under a Resources path: an inactive template built once, or null.</summary>
        public static GameObject Prefab(string path)
        {
            GameObject go;
            if (s_Prefabs.TryGetValue(path, out go) && go != null) return go;
            Func<GameObject> build;
            if (!s_PrefabBuilders.TryGetValue(path, out build)) return null;
            s_AssetDepth++;
            try { go = build(); }
            finally { s_AssetDepth--; }
            s_Prefabs[path] = go;
            return go;
        }

        /// <summary>Builds an asset (a prefab held in a serialized field) that never receives messages.</summary>
        public static GameObject Asset(Func<GameObject> build)
        {
            s_AssetDepth++;
            try { return build(); }
            finally { s_AssetDepth--; }
        }

        /// <summary>Destroys every scene object, coroutine and pending call (prefabs stay, as assets do): a fresh engine, for tests.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray()) if (!go.m_Destroyed && !go.m_IsAsset && go.transform.parent == null) DestroyNow(go);
            s_Objects.RemoveAll(g => !g.m_IsAsset); s_Behaviours.RemoveAll(b => !b.gameObject.m_IsAsset);
            s_PendingStart.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear(); s_DelayedDestroys.Clear();
            s_PendingScene = null; activeScene = ""; quitRequested = false; errorCount = 0;
            Time.timeScale = 1f;
            Time.Reset();
        }

        internal static void Register(GameObject go)
        {
            go.m_IsAsset = s_AssetDepth > 0;
            s_Objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects() { return s_Objects.Where(g => g.IsLive).ToList(); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (type == typeof(GameObject)) return LiveObjects().Cast<Object>();
            return LiveObjects().SelectMany(g => g.m_Components).Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
        }

        internal static IEnumerable<GameObject> Descendants(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (Transform c in go.transform.m_Children.ToArray())
                foreach (GameObject g in Descendants(c.gameObject, includeInactive)) yield return g;
        }

        /// <summary>The objects of a subtree that are active below the given root (their own flags all set).</summary>
        static IEnumerable<GameObject> ActiveSubtree(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform.m_Children.ToArray())
                if (c.gameObject.m_ActiveSelf)
                    foreach (GameObject g in ActiveSubtree(c.gameObject)) yield return g;
        }

        // ---------------------------------------------------------------- components and messages

        internal static Component AddComponent(GameObject go, Type type, bool wake, bool require)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) && !(go.m_Transform is RectTransform) ? ReplaceTransform(go) : go.m_Transform;
            if (require)
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (t != null && go.GetComponent(t) == null) AddComponent(go, t, wake, true);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            InitSerializedFields(c);
            var b = c as Behaviour;
            if (b != null)
            {
                s_Behaviours.Add(b);
                if (wake && s_LoadDepth == 0 && go.IsLive) Wake(b);
            }
            return c;
        }

        static RectTransform ReplaceTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            var rt = new RectTransform { m_GameObject = go, m_Parent = old.m_Parent, m_Children = old.m_Children,
                m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (Transform child in rt.m_Children) child.m_Parent = rt;
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        static void Wake(Behaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.m_OnEnabled && !b.m_Destroyed && b.gameObject.IsLive)
            {
                b.m_OnEnabled = true;
                Send(b, "OnEnable");
            }
            if (!b.m_Started && !s_PendingStart.Contains(b)) s_PendingStart.Add(b);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.m_IsAsset || go.m_Destroyed) return;
            var subtree = ActiveSubtree(go).ToList();
            if (nowActive)
            {
                if (s_LoadDepth > 0) return;
                foreach (GameObject g in subtree)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is Behaviour b && !b.m_Destroyed && g.IsLive) Wake(b);
            }
            else
            {
                foreach (GameObject g in subtree)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is Behaviour b) Disable(b, true);
            }
        }

        static void Disable(Behaviour b, bool stopCoroutines)
        {
            if (b.m_OnEnabled)
            {
                b.m_OnEnabled = false;
                Send(b, "OnDisable");
            }
            if (stopCoroutines) StopCoroutines(co => co.owner == b);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || s_LoadDepth > 0 || !b.gameObject.IsLive) return;
            if (b.enabled) Wake(b);
            else Disable(b, false);
        }

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                var candidates = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToList();
                found = candidates.FirstOrDefault(m => m.GetParameters().Length == argc)
                    ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
            }
            s_Methods[key] = found;
            return found;
        }

        /// <summary>Calls a message method by name on a component; exceptions are logged. Returns whether it exists.</summary>
        internal static bool Send(Component c, string name, object[] args = null)
        {
            args = args ?? new object[0];
            MethodInfo m = FindMethod(c.GetType(), name, args.Length);
            if (m == null) return false;
            Call(() => m.Invoke(c, m.GetParameters().Length == 0 ? null : args));
            return true;
        }

        /// <summary>Sends a message with arguments to every live, enabled behaviour of a GameObject.</summary>
        public static void SendToObject(GameObject go, string name, params object[] args)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is Behaviour b && !b.m_Destroyed && b.m_Awoken && (b.enabled || name.StartsWith("OnBecame"))) Send(b, name, args);
        }

        static void Call(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                errorCount++;
                Debug.LogException(e);
            }
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = name };
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.lastStepFrame = frame;
            bool more = false;
            Call(() => more = co.routine.MoveNext());
            if (!more || co.done) { co.done = true; return; }
            object current = co.routine.Current;
            if (current is IEnumerator nested) current = StartCoroutine(co.owner, nested, null);
            co.waiting = current;
            if (current is WaitForSeconds w) co.resumeTime = Time.time + w.m_Seconds;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.waiting is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.waiting is Coroutine inner) return inner.done;
            if (co.lastStepFrame == frame) return false;
            if (co.waiting is WaitForSeconds) return Time.time >= co.resumeTime;
            // Any other yielded value resumes on the next frame's pass after Update. In Unity,
            // WaitForFixedUpdate would instead resume after FixedUpdate.
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (!co.done && Ready(co, endOfFrame)) Step(co);
            s_Coroutines.RemoveAll(co => co.done);
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines) if (match(co)) co.done = true;
        }

        // ---------------------------------------------------------------- cloning

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                // For such an object every instance field not marked NonSerialized is copied,
                // private and readonly ones included. Unity's Instantiate copies only serialized
                // fields and leaves the rest as the constructor sets them.
                CopyFields(original, copy, new Dictionary<object, object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            s_LoadDepth++;
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map, false);
                foreach (var pair in map.ToList())
                    if (pair.Key is Behaviour b) ((Behaviour)pair.Value).enabled = b.enabled;
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, false);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally { s_LoadDepth--; }
            if (s_LoadDepth == 0 && clone.IsLive)
                foreach (GameObject g in Descendants(clone, false).ToList())
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is Behaviour b && !b.m_Destroyed && g.IsLive) Wake(b);
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            Transform st = source.transform;
            Transform t = st is RectTransform ? ReplaceTransform(go) : go.transform;
            if (st is RectTransform srt)
            {
                var rt = (RectTransform)t;
                rt.sizeDelta = srt.sizeDelta; rt.pivot = srt.pivot; rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax;
            }
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            map[st] = t;
            foreach (Component c in source.m_Components)
                if (!(c is Transform) && !c.m_Destroyed) map[c] = AddComponent(go, c.GetType(), false, false);
            foreach (Transform child in st.m_Children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = t;
                t.m_Children.Add(cc.transform);
            }
            return go;
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Engine).Assembly; }

        static bool IsSerializedField(FieldInfo f, bool engine)
        {
            if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) return false;
            if (engine) return true;
            if (f.IsInitOnly) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            // Nested containers such as int[][] or List<List<int>> pass this check, though Unity's
            // serializer leaves them out. Multidimensional arrays are rejected, as in Unity.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsGenericType) return false;
            return IsEngineType(t) && t.IsValueType || t.IsSerializable && !t.IsAbstract;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool engineAll)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool engine = engineAll || IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!IsSerializedField(f, engine)) continue;
                    object value = f.GetValue(src), current = f.GetValue(dst);
                    // A serializable object the constructor already made is filled in place, so references to it stay valid.
                    if (value != null && current != null && value.GetType() == current.GetType() && !engine && !value.GetType().IsValueType
                        && !(value is Object) && !(value is IList) && value.GetType().IsSerializable && value.GetType() != typeof(string))
                        CopyFields(value, current, map, false);
                    else f.SetValue(dst, DeepCopy(value, map, engine, 0));
                }
            }
        }

        static object DeepCopy(object v, Dictionary<object, object> map, bool engine, int depth)
        {
            if (v == null) return null;
            if (v is Object uo) { object m; return map.TryGetValue(uo, out m) ? m : uo; }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || depth > 8) return v;
            if (v is Delegate d)
            {
                object target;
                if (d.Target != null && map.TryGetValue(d.Target, out target)) return Delegate.CreateDelegate(t, target, d.Method);
                return d;
            }
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(DeepCopy(a.GetValue(i), map, engine, depth + 1), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object o in list) copy.Add(DeepCopy(o, map, engine, depth + 1));
                return copy;
            }
            if (v is IDictionary dict && engine)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) copy[e.Key] = DeepCopy(e.Value, map, engine, depth + 1);
                return copy;
            }
            if (t.IsSerializable || engine && IsEngineType(t))
            {
                object copy = Activator.CreateInstance(t, true);
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                {
                    bool eng = engine || IsEngineType(bt);
                    foreach (FieldInfo f in bt.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (IsSerializedField(f, eng)) f.SetValue(copy, DeepCopy(f.GetValue(v), map, eng, depth + 1));
                }
                return copy;
            }
            return v;
        }

        /// <summary>As the engine's serializer leaves a new component: null strings, arrays, lists and serializable classes filled.</summary>
        static void InitSerializedFields(object c)
        {
            for (Type t = c.GetType(); t != null && !IsEngineType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!IsSerializedField(f, false) || f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (!typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(c, Activator.CreateInstance(ft));
                }
        }

        // ---------------------------------------------------------------- destruction

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            if (delay <= 0f) s_DestroyQueue.Add(obj);
            else s_DelayedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                var all = Descendants(go, true).ToList();
                if (go.IsLive)
                    foreach (GameObject g in ActiveSubtree(go).ToList())
                        foreach (Component c in g.m_Components.ToArray())
                            if (c is Behaviour b) Disable(b, true);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed) Send(b, "OnDestroy");
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components) { c.m_Destroyed = true; StopCoroutines(co => co.owner == c); }
                    g.m_Destroyed = true;
                }
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                s_Objects.RemoveAll(g => g.m_Destroyed);
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    Disable(b, true);
                    if (b.m_Awoken) Send(b, "OnDestroy");
                    s_Behaviours.Remove(b);
                }
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void ProcessDestroys()
        {
            foreach (var d in s_DelayedDestroys.Where(d => Time.time >= d.Value).ToList())
            {
                s_DelayedDestroys.Remove(d);
                s_DestroyQueue.Add(d.Key);
            }
            while (s_DestroyQueue.Count > 0)
            {
                Object o = s_DestroyQueue[0];
                s_DestroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        // ---------------------------------------------------------------- scenes and the frame

        internal static void RequestScene(string name) { s_PendingScene = name; }

        /// <summary>Replaces the scene at once: destroys every root not kept by DontDestroyOnLoad, builds and wakes the new one.</summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (!s_Scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && !go.m_IsAsset && go.transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
            ProcessDestroys();
            activeScene = name;
            int mark = s_Objects.Count;
            s_LoadDepth++;
            try { build(); }
            finally { s_LoadDepth--; }
            foreach (GameObject g in s_Objects.Skip(mark).ToList())
                foreach (Component c in g.m_Components.ToArray())
                    if (c is Behaviour b && !b.m_Destroyed && g.IsLive) Wake(b);
        }

        static partial void StepPhysics();

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, FixedUpdate and physics, end of frame, Invoke, Destroy, scene change.</summary>
        public static void Frame()
        {
            frame++;
            // Every frame is given the constant FrameTime, whereas in Unity the length of a frame
            // follows real elapsed time.
            Time.Advance(FrameTime);
            RunStarts();
            Broadcast("Update");
            RunCoroutines(false);
            Broadcast("LateUpdate");
            // Unity runs FixedUpdate, with its physics step right after, before Update, zero or
            // more times per frame on its fixed timestep. This stub calls it once each frame after
            // LateUpdate, followed by StepPhysics.
            Broadcast("FixedUpdate");
            RunStarts();
            StepPhysics();
            RunCoroutines(true);
            ProcessDestroys();
            Input.EndFrame();
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>Start for behaviours added since, before their first Update or physics message.</summary>
        static void RunStarts()
        {
            foreach (Behaviour b in s_PendingStart.ToArray())
            {
                if (b.m_Destroyed || b.m_Started) { s_PendingStart.Remove(b); continue; }
                if (!b.enabled || !b.gameObject.IsLive) continue;
                s_PendingStart.Remove(b);
                b.m_Started = true;
                Send(b, "Start");
            }
        }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
                if (b.m_Started && b.enabled && !b.m_Destroyed && b.gameObject.IsLive) Send(b, message);
        }
    }
}
