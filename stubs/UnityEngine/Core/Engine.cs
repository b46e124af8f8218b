// Host's side of the UnityEngine stand-in (not a Unity type): the frame loop, the live-object registry, lifecycle messages,
// Destroy, Instantiate and the reset used by tests.
// For the other stand-in files: Engine.Live<T>() lists the live scene components of type T (creation order, destroyed and
// prefab-template ones left out; filter enabled/activeInHierarchy/tag yourself); Engine.Resetting is raised at the end of
// Engine.Reset (clear your own static state there).
// Uses from the maths files: Quaternion.Inverse/AngleAxis/Euler/eulerAngles, Rect(x, y, width, height).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause, OnApplicationFocus }

        private sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double next;
            public float rate;
        }

        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Msg[] AllMsgs = (Msg[])Enum.GetValues(typeof(Msg));
        private static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();
        private static readonly Dictionary<string, MethodInfo> nameCache = new Dictionary<string, MethodInfo>();

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        internal static int frame;
        internal static int templateDepth;

        internal static event Action Resetting;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs one frame: clock, scene loads, Start, FixedUpdate, Update, coroutines and invokes, LateUpdate, destroys.</summary>
        public static void RunFrame(float deltaTime)
        {
            frame++;
            Time.Advance(deltaTime);
            SceneManager.CompletePending();
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (b.started || !b.awoken || !b.isActiveAndEnabled || b.destroyed) continue;
                    b.started = any = true;
                    if (Call(b, Msg.Start) is IEnumerator routine) b.StartCoroutine(routine);
                }
                if (!any) break;
            }
            // FixedUpdate runs exactly once per RunFrame call whatever deltaTime is, unlike Unity,
            // which runs it zero or more times per frame on a fixed timestep.
            Broadcast(Msg.FixedUpdate);
            Broadcast(Msg.Update);
            StepCoroutines();
            StepInvokes();
            Broadcast(Msg.LateUpdate);
            FlushDestroys();
            Input.EndFrame();
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        public static void SendApplicationFocus(bool focus) { Broadcast(Msg.OnApplicationFocus, focus); }

        public static void SendApplicationPause(bool pause) { Broadcast(Msg.OnApplicationPause, pause); }

        internal static void SendApplicationQuit() { Broadcast(Msg.OnApplicationQuit); }

        /// <summary>Forgets every object (marked destroyed, no messages) and clears the clock, input, scenes, resources and PlayerPrefs.</summary>
        public static void Reset()
        {
            foreach (GameObject o in objects) o.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            toDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            frame = 0;
            templateDepth = 0;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Resetting?.Invoke();
        }

        internal static IEnumerable<T> Live<T>() where T : class
        {
            foreach (Component c in components.ToArray()) if (!c.destroyed && c is T t) yield return t;
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour b) yield return b;
        }

        // ---- messages ----

        private static MethodInfo Method(Type type, Msg msg)
        {
            if (!messageCache.TryGetValue(type, out MethodInfo[] found))
            {
                found = new MethodInfo[AllMsgs.Length];
                foreach (Msg m in AllMsgs)
                {
                    int argc = m == Msg.OnApplicationPause || m == Msg.OnApplicationFocus ? 1 : 0;
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && found[(int)m] == null; t = t.BaseType)
                        foreach (MethodInfo mi in t.GetMethods(AnyInstance))
                            if (mi.Name == m.ToString() && mi.GetParameters().Length == argc && !mi.IsAbstract) { found[(int)m] = mi; break; }
                }
                messageCache[type] = found;
            }
            return found[(int)msg];
        }

        private static object Call(MonoBehaviour b, Msg msg, object arg = null)
        {
            MethodInfo mi = Method(b.GetType(), msg);
            return mi == null ? null : Invoke(b, mi, arg == null ? null : new[] { arg });
        }

        private static object Invoke(MonoBehaviour b, MethodInfo mi, object[] args)
        {
            try { return mi.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, b); }
            catch (Exception e) { Debug.LogException(e, b); }
            return null;
        }

        private static void Broadcast(Msg msg, object arg = null)
        {
            bool always = msg == Msg.OnApplicationQuit || msg == Msg.OnApplicationPause || msg == Msg.OnApplicationFocus;
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.destroyed || !b.awoken || !(always ? b.go.activeInHierarchy : b.started && b.isActiveAndEnabled)) continue;
                Call(b, msg, arg);
            }
        }

        internal static object CallByName(MonoBehaviour b, string name)
        {
            string key = b.GetType().AssemblyQualifiedName + "|" + name;
            if (!nameCache.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = b.GetType(); t != null && found == null; t = t.BaseType)
                    foreach (MethodInfo mi in t.GetMethods(AnyInstance))
                        if (mi.Name == name && mi.GetParameters().Length == 0) { found = mi; break; }
                nameCache[key] = found;
            }
            if (found != null) return Invoke(b, found, null);
            Debug.LogError("Trying to call method " + b.GetType().Name + "." + name + " that does not exist.");
            return null;
        }

        internal static void Enable(MonoBehaviour b)
        {
            if (b.enableSent || b.destroyed || !b.isActiveAndEnabled) return;
            b.enableSent = true;
            Call(b, Msg.OnEnable);
        }

        internal static void Disable(MonoBehaviour b)
        {
            if (!b.enableSent) return;
            b.enableSent = false;
            Call(b, Msg.OnDisable);
        }

        private static void Awaken(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, Msg.Awake);
            }
            Enable(b);
        }

        // ---- registry and hierarchy ----

        internal static void Register(GameObject go)
        {
            if (!go.isTemplate) objects.Add(go);
        }

        internal static void AttachTransform(GameObject go, Transform t)
        {
            t.go = go;
            Transform old = go.transform;
            go.transform = t;
            if (old == null)
            {
                go.comps.Insert(0, t);
            }
            else
            {
                go.comps[go.comps.IndexOf(old)] = t;
                t.CopyLocal(old);
                t.parentT = old.parentT;
                if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = t;
                foreach (Transform child in old.children) { child.parentT = t; t.children.Add(child); }
                old.destroyed = true;
            }
            if (!go.isTemplate) components.Add(t);
        }

        /// <summary>Sends Awake/OnEnable or OnDisable down a hierarchy whose activeInHierarchy changed.</summary>
        internal static void ActivationChanged(GameObject root, bool wasActive)
        {
            bool now = root.activeInHierarchy;
            if (now == wasActive || root.isTemplate || root.destroyed) return;
            Propagate(root, now);
        }

        private static void Propagate(GameObject go, bool now)
        {
            foreach (Component c in go.comps.ToArray())
            {
                if (now) Awaken(c);
                else if (c is MonoBehaviour b) { Disable(b); StopCoroutines(b, null); }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && !child.destroyed) Propagate(child.gameObject, now);
        }

        internal static Component AddComponent(GameObject go, Type type, bool lifecycle)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) return null;
            if (lifecycle)
                foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0, true);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.transform)) return go.transform;
                AttachTransform(go, (Transform)Activator.CreateInstance(type, true));
                return go.transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.comps.Add(c);
            if (!go.isTemplate) components.Add(c);
            if (lifecycle && !go.isTemplate && go.activeInHierarchy) Awaken(c);
            return c;
        }

        internal static GameObject Find(string path)
        {
            string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject o in objects.ToArray())
            {
                if (o.destroyed || o.name != parts[0] || (parts.Length > 1 && o.transform.parent != null)) continue;
                GameObject found = parts.Length > 1 ? o.transform.Find(parts[1])?.gameObject : o;
                if (found != null && found.activeInHierarchy) return found;
            }
            return null;
        }

        // ---- destroy ----

        internal static void Destroy(Object obj)
        {
            if (obj != null) toDestroy.Add(obj);
        }

        private static void FlushDestroys()
        {
            for (int pass = 0; pass < 100 && toDestroy.Count > 0; pass++)
            {
                Object[] list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                List<GameObject> all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour b) Disable(b);
                foreach (GameObject g in all)
                    foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour b && b.awoken && !b.destroyed) Call(b, Msg.OnDestroy);
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                go.transform.parentT = null;
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.comps) { c.destroyed = true; if (c is MonoBehaviour b) StopCoroutines(b, null); }
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    Disable(b);
                    if (b.awoken) Call(b, Msg.OnDestroy);
                    StopCoroutines(b, null);
                }
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, all);
        }

        // ---- instantiate ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // The memberwise copy means any field that CopyFields leaves alone, such as a
                // [NonSerialized] reference, still points at the original's object, whereas Unity
                // builds a new instance so such fields get their initial values.
                Object copy = original.ShallowCopy();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(src, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component from)) continue;
                if (from is Behaviour fb) ((Behaviour)pair.Value).isEnabled = fb.isEnabled;
                CopyFields(from, pair.Value, map, 0);
            }
            root.transform.position = position ?? src.transform.position;
            root.transform.rotation = rotation ?? src.transform.rotation;
            if (root.activeInHierarchy) Propagate(root, true);
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(parent == null ? src.name + "(Clone)" : src.name);
            go.layer = src.layer;
            go.tag = src.tag;
            go.hideFlags = src.hideFlags;
            if (!src.activeSelf) go.SetActive(false);
            if (src.transform is RectTransform) AttachTransform(go, (Transform)Activator.CreateInstance(typeof(RectTransform), true));
            if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
            go.transform.CopyLocal(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.comps)
                if (!(c is Transform)) map[c] = AddComponent(go, c.GetType(), false);
            foreach (Transform child in src.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        private static readonly HashSet<Type> coreTypes = new HashSet<Type>
        {
            typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform),
        };

        /// <summary>Copies instance fields the way the engine's serializer would: values, strings, engine objects
        /// (remapped into the clone), arrays and lists (new containers), [Serializable] classes and structs (deep). Other classes,
        /// delegates, readonly and [NonSerialized] fields keep the copy's own value.</summary>
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && !coreTypes.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(AnyInstance))
                {
                    // Private fields without [SerializeField] are copied too, unlike Unity's
                    // serializer, which copies only public or [SerializeField] fields; readonly
                    // and [NonSerialized] fields are skipped as in Unity.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (TryCopy(f.GetValue(from), map, depth, out object value)) f.SetValue(to, value);
                }
        }

        private static bool TryCopy(object value, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            if (value == null || value is string || value.GetType().IsValueType && !IsSerializableStruct(value.GetType())) return true;
            if (value is Object o) { if (map.TryGetValue(o, out Object m)) result = m; return true; }
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), map, depth, out object e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(TryCopy(item, map, depth, out object e) ? e : null);
                result = list;
                return true;
            }
            if (value is Delegate || !type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(object).Assembly || depth > 7) return false;
            result = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, result, map, depth + 1);
            return true;
        }

        private static bool IsSerializableStruct(Type type) =>
            !type.IsPrimitive && !type.IsEnum && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            bool more = false;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e, co.owner); }
            if (!more || co.done) { co.done = true; return; }
            co.wait = co.routine.Current;
            co.waitFrame = frame;
            if (co.wait is WaitForSeconds w) co.waitUntil = Time.now + w.seconds;
        }

        private static bool Ready(Coroutine co)
        {
            if (frame <= co.waitFrame) return false;
            if (co.wait is WaitForSeconds) return Time.now >= co.waitUntil - 1e-6;
            if (co.wait is AsyncOperation op) return op.isDone;
            // Any other yielded value, including a Coroutine or an IEnumerator, resumes the
            // routine on the next frame, whereas Unity waits for a yielded coroutine or enumerator
            // to finish first.
            return true;
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) co.done = true;
                else if (Ready(co)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner && (routine == null || co.routine == routine)) co.done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new Invocation { owner = owner, method = method, next = Time.now + time, rate = rate });
        }

        private static void StepInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (Time.now < inv.next - 1e-6) continue;
                inv.next = Math.Max(inv.next + inv.rate, inv.rate > 0f ? 0.0 : Time.now);
                CallByName(inv.owner, inv.method);
            }
        }
    }
}
