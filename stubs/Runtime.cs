// Stand-in for the Unity engine: the engine's inner workings - object registry, lifecycle messages,
// the serializer's field rule, Instantiate, Destroy, coroutines, SendMessage (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal const int AssetScene = -1, DontDestroyScene = -2;
        internal static List<GameObject> Objects = new List<GameObject>();
        internal static List<Coroutine> Coroutines = new List<Coroutine>();
        internal static List<Object> PendingDestroy = new List<Object>();
        internal static int ActiveSceneHandle => SceneManagement.SceneManager._active;

        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();

        internal static void Register(GameObject go) => Objects.Add(go);

        /// <summary>Ends play: every object is destroyed (OnDisable, OnDestroy), then the registries are emptied.</summary>
        internal static void Reset()
        {
            foreach (var go in Objects.ToArray()) DestroyNow(go);
            foreach (var go in Objects) { go._destroyed = true; foreach (var c in go._components) c._destroyed = true; }
            Objects = new List<GameObject>();
            Coroutines = new List<Coroutine>();
            PendingDestroy = new List<Object>();
        }

        // ---- messages ----
        static MethodInfo[] Methods(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var ms = t.GetMethods(All).Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
                if (ms.Length > 0) { found = ms; break; }
            }
            return _methods[(type, name)] = found ?? Array.Empty<MethodInfo>();
        }

        internal static bool HasMessage(object target, string name) => Methods(target.GetType(), name).Length > 0;

        /// <summary>Calls a message by name; an exception is logged, as the engine does, and the frame goes on.</summary>
        internal static bool Call(object target, string name, object arg = null, bool hasArg = false)
        {
            var ms = Methods(target.GetType(), name);
            if (ms.Length == 0) return false;
            var m = ms.FirstOrDefault(x => x.GetParameters().Length == (hasArg ? 1 : 0)) ?? ms[0];
            var ps = m.GetParameters();
            try
            {
                if (ps.Length == 0) m.Invoke(target, null);
                else m.Invoke(target, new[] { hasArg ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static void SendMessage(GameObject go, string name, object value, bool hasArg)
        {
            bool any = false;
            foreach (var c in go._components.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed) any |= Call(mb, name, value, hasArg);
            if (!any) Debug.LogError($"SendMessage {name} has no receiver!");
        }

        // ---- lifecycle ----
        static List<GameObject> Tree(GameObject go, List<GameObject> list = null)
        {
            list ??= new List<GameObject>();
            list.Add(go);
            foreach (var child in go._transform._children.ToArray()) Tree(child._go, list);
            return list;
        }

        /// <summary>Runs a change to activity or parenting, then sends OnDisable to what left the active hierarchy and Awake/OnEnable to what entered it.</summary>
        internal static void ChangeHierarchy(GameObject go, Action change)
        {
            var wasActive = Tree(go).Where(g => g.activeInHierarchy).ToList();
            change();
            foreach (var g in wasActive)
                if (!g.activeInHierarchy) Disable(g);
            Activate(go);
        }

        static void Disable(GameObject g)
        {
            foreach (var c in g._components.ToArray())
                if (c is MonoBehaviour mb && mb._enableCalled)
                {
                    mb._enableCalled = false;
                    Call(mb, "OnDisable");
                }
            Coroutines.RemoveAll(co => co._owner._go == g);
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go._components.ToArray()) Wake(c);
            foreach (var child in go._transform._children.ToArray()) Activate(child._go);
        }

        static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb._destroyed || !mb._go.activeInHierarchy) return;
            if (!mb._awoken)
            {
                mb._awoken = true;
                Call(mb, "Awake");
                if (mb._destroyed || !mb._go.activeInHierarchy) return;
            }
            if (mb.enabled && !mb._enableCalled)
            {
                mb._enableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb._go.activeInHierarchy) return;
            if (mb.enabled) Wake(mb);
            else if (mb._enableCalled) { mb._enableCalled = false; Call(mb, "OnDisable"); }
        }

        internal static void SetScene(GameObject go, int scene)
        {
            foreach (var g in Tree(go)) g._scene = scene;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c._go : target as GameObject;
            if (go == null) return;
            // Here an object that is not a root is moved to DontDestroyScene through its root, and
            // nothing is logged. Unity logs a warning when the object passed is not a root
            // GameObject or a component on one.
            var root = go._transform.root._go;
            SetScene(root, DontDestroyScene);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError($"AddComponent: {type.Name} cannot be added");
                return null;
            }
            if (type == typeof(Transform)) return go._transform;
            // Only m_Type0 is read, so in this stub a RequireComponent that names a second or
            // third type adds just the first one. Unity also adds the components named in m_Type1
            // and m_Type2.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null) go.AddComponent(req.m_Type0);
            var comp = (Component)Activator.CreateInstance(type, true);
            comp._go = go;
            if (comp is RectTransform rt)
            {
                var old = go._transform;
                rt._lp = old._lp; rt._lr = old._lr; rt._ls = old._ls; rt._parent = old._parent;
                rt._children.AddRange(old._children);
                foreach (var child in old._children) child._parent = rt;
                if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
                go._components[0] = rt;
                go._transform = rt;
                old._destroyed = true;
                return rt;
            }
            Serializer.FillNulls(comp, 0);
            go._components.Add(comp);
            Wake(comp);
            return comp;
        }

        internal static ScriptableObject CreateScriptableObject(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Serializer.FillNulls(so, 0);
            Call(so, "Awake");
            Call(so, "OnEnable");
            return so;
        }

        // ---- destroy ----
        internal static void DestroyLater(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            if (!PendingDestroy.Contains(obj)) PendingDestroy.Add(obj);
        }

        internal static void FlushDestroy()
        {
            var list = PendingDestroy;
            PendingDestroy = new List<Object>();
            foreach (var o in list) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                var tree = Tree(go);
                foreach (var g in tree) if (g.activeInHierarchy) Disable(g);
                foreach (var g in tree)
                    foreach (var c in g._components.ToArray())
                        if (c is MonoBehaviour mb && mb._awoken) Call(mb, "OnDestroy");
                go._transform._parent?._children.Remove(go._transform);
                go._transform._parent = null;
                foreach (var g in tree)
                {
                    g._destroyed = true;
                    foreach (var c in g._components) c._destroyed = true;
                    Objects.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                if (c is MonoBehaviour mb)
                {
                    if (mb._enableCalled) { mb._enableCalled = false; Call(mb, "OnDisable"); }
                    Coroutines.RemoveAll(co => co._owner == mb);
                    if (mb._awoken) Call(mb, "OnDestroy");
                }
                c._go._components.Remove(c);
                c._destroyed = true;
            }
            else
            {
                if (obj is ScriptableObject) Call(obj, "OnDestroy");
                obj._destroyed = true;
            }
        }

        // ---- instantiate ----
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays = false)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneTree(go, parent, worldPositionStays);
            if (original is Component comp)
            {
                var copy = CloneTree(comp._go, parent, worldPositionStays);
                return copy._components[comp._go._components.IndexOf(comp)];
            }
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Serializer.CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                Call(copy, "Awake");
                Call(copy, "OnEnable");
                return copy;
            }
            var raw = original.CloneRaw();
            raw.name = original.name + "(Clone)";
            return raw;
        }

        static GameObject CloneTree(GameObject src, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>();
            var root = CloneObject(src, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) Serializer.CopyFields(c, pair.Value, map);
                else if (pair.Key is RectTransform rs) Serializer.CopyFields(rs, pair.Value, map);
            root.name = src.name + "(Clone)";
            if (parent != null)
            {
                root._transform._parent = parent;
                parent._children.Add(root._transform);
                if (worldPositionStays)
                {
                    root._transform.position = src._transform.position;
                    root._transform.rotation = src._transform.rotation;
                }
            }
            SetScene(root, parent != null ? parent._go._scene : ActiveSceneHandle);
            Activate(root);
            return root;
        }

        static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, AssetScene) { tag = src.tag, layer = src.layer, _activeSelf = src._activeSelf };
            map[src] = go;
            foreach (var c in src._components)
            {
                if (c._destroyed) continue;
                if (c is Transform t)
                {
                    if (t is RectTransform) go.AddComponent<RectTransform>();
                    var nt = go._transform;
                    nt._lp = t._lp; nt._lr = t._lr; nt._ls = t._ls;
                    map[t] = nt;
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._go = go;
                go._components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src._transform._children)
            {
                var cc = CloneObject(child._go, map);
                cc._transform._parent = go._transform;
                go._transform._children.Add(cc._transform);
            }
            return go;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var co = new Coroutine { _owner = owner };
            co._stack.Push(routine);
            if (!owner._go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                co._done = true;
                return co;
            }
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in Coroutines.Where(c => c._owner == owner).ToList())
            {
                co._done = true;
                Coroutines.Remove(co);
            }
        }

        static void Step(Coroutine co)
        {
            co._lastFrame = Time.frameCount;
            while (co._stack.Count > 0)
            {
                var top = co._stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; co._stack.Clear(); break; }
                if (!more) { co._stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: co._resumeTime = Time.time + w._seconds; return;
                    case IEnumerator nested: co._stack.Push(nested); continue;
                    case Coroutine other: co._waitFor = other; return;
                    // In this stub any other yielded value, including WaitForEndOfFrame,
                    // WaitForFixedUpdate or an AsyncOperation, simply resumes on a later frame.
                    // Unity resumes WaitForEndOfFrame late in the same frame, WaitForFixedUpdate
                    // after the next physics step, and an AsyncOperation only once it has
                    // finished.
                    default: co._resumeTime = 0; return;
                }
            }
            co._done = true;
            Coroutines.Remove(co);
        }

        internal static void ResumeCoroutines()
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (co._done || !Coroutines.Contains(co)) continue;
                if (Object.IsNull(co._owner) || !co._owner._go.activeInHierarchy) { Coroutines.Remove(co); continue; }
                if (co._lastFrame >= Time.frameCount || Time.time < co._resumeTime) continue;
                if (co._waitFor != null && !co._waitFor._done) continue;
                co._waitFor = null;
                Step(co);
            }
        }
    }

    /// <summary>The serializer's rules: which fields are serialized, filling nulls, copying for Instantiate.</summary>
    internal static class Serializer
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        yield return f;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsElement(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);

        static bool IsPlainClass(Type t) => t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !t.IsGenericType;

        /// <summary>Null serialized strings, arrays, lists and [Serializable] classes become empty values.</summary>
        internal static void FillNulls(object target, int depth)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                var t = f.FieldType;
                var v = f.GetValue(target);
                if (v != null)
                {
                    if (IsPlainClass(t)) FillNulls(v, depth + 1);
                    continue;
                }
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsPlainClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var inst = Activator.CreateInstance(t);
                    FillNulls(inst, depth + 1);
                    f.SetValue(target, inst);
                }
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) nl.Add(CopyValue(item, map, depth + 1));
                    return nl;
            }
            var t = v.GetType();
            if (t.IsValueType || depth > 7 || !IsSerializable(t)) return v;
            var copy = Activator.CreateInstance(t, true);
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
