// Stand-in for the Unity player loop, not part of Unity's API: it keeps the scene, wakes and
// updates its behaviours frame by frame on a simulated clock, runs coroutines and Invoke, copies
// templates (Unity's prefabs), and gives the start and the tests a small host-side API: load a
// scene, run frames, feed input lines (see README.md), clear the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Every frame advances the clock by exactly 1/60 s, whereas Unity's frame time follows the
        /// real frame rate.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        static readonly List<Transform> roots = new List<Transform>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        static int frame, fixedStep;
        static float fixedTime;

        internal static void AddRoot(Transform t) { t.gameObject.sceneRoot = true; roots.Add(t); }
        internal static void RemoveRoot(Transform t) { t.gameObject.sceneRoot = false; roots.Remove(t); }

        /// <summary>A template (Unity's prefab): an object outside the scene, never woken or updated.</summary>
        public static GameObject Template(string name) { return new GameObject(name, false); }

        /// <summary>Builds a scene as Unity loads one: fields are set first, then every active object wakes.</summary>
        public static void Load(Action build)
        {
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (Transform root in roots.ToArray()) Wake(root.gameObject);
        }

        /// <summary>Destroys the whole scene and resets the clock and the input.</summary>
        public static void Clear()
        {
            foreach (Transform root in roots.ToArray()) DestroyNow(root.gameObject);
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Input.keysDown.Clear();
            Input.button = false;
            Input.mousePosition = Vector3.zero;
            frame = fixedStep = 0;
            fixedTime = Time.time = 0;
        }

        internal static void Wake(GameObject go)
        {
            if (loading || !go.inScene || !go.activeInHierarchy) return;
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray()) WakeOne(behaviour);
            foreach (Transform child in go.transform) Wake(child.gameObject);
        }

        internal static void WakeOne(MonoBehaviour behaviour)
        {
            GameObject go = behaviour.gameObject;
            if (loading || behaviour.awoken || !behaviour || !go.inScene || !go.activeInHierarchy) return;
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }

        static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (Transform root in roots.ToArray()) Walk(root, list);
            return list;
        }

        static void Walk(Transform t, List<GameObject> list)
        {
            if (!t.gameObject.activeSelf) return;
            list.Add(t.gameObject);
            foreach (Transform child in t) Walk(child, list);
        }

        /// <summary>The components of the active scene objects, in hierarchy order.</summary>
        internal static List<T> SceneComponents<T>() { return SceneObjects().SelectMany(g => g.components.OfType<T>()).ToList(); }

        // Messages are found by name, public or private, as Unity finds them.
        static void Send(object target, string name)
        {
            if (!messages.TryGetValue((target.GetType(), name), out MethodInfo method))
            {
                for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(target.GetType(), name)] = method;
            }
            if (method == null) return;
            try { method.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static bool Running(MonoBehaviour b) { return b && b.enabled && b.gameObject.activeInHierarchy; }

        /// <summary>One frame: fixed steps, Start, Update, Invoke, coroutines, LateUpdate, then the destroys.</summary>
        public static void Frame()
        {
            frame++;
            Time.time = frame * FrameTime;
            List<MonoBehaviour> behaviours = SceneComponents<MonoBehaviour>();
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && Running(b)) { b.started = true; Send(b, "Start"); }
            while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                fixedTime += Time.fixedDeltaTime;
                fixedStep++;
                foreach (MonoBehaviour b in behaviours) if (b.started && Running(b)) Send(b, "FixedUpdate");
                Resume(c => c.wait is WaitForFixedUpdate && c.yieldedStep < fixedStep);
            }
            foreach (MonoBehaviour b in behaviours) if (b.started && Running(b)) Send(b, "Update");
            foreach (var call in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (call.target) Send(call.target, call.method);
            }
            Resume(c => c.yieldedFrame < frame && (c.wait == null || c.wait is WaitForSeconds && Time.time >= c.resumeAt || c.wait is Coroutine other && other.done));
            foreach (MonoBehaviour b in SceneComponents<MonoBehaviour>()) if (b.started && Running(b)) Send(b, "LateUpdate");
            Input.keysDown.Clear();
            foreach (Object obj in destroyQueue.ToArray()) DestroyNow(obj);
            destroyQueue.Clear();
        }

        public static void Run(float seconds)
        {
            for (int i = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0; i--) Frame();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner) c.done = true;
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay) { invokes.Add((target, method, Time.time + delay)); }

        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && (!c.owner || !c.owner.gameObject.activeInHierarchy)) c.done = true;
                if (!c.done && due(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // Runs a coroutine to its next yield; a yielded IEnumerator runs nested.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = top.Current;
                c.yieldedFrame = frame;
                c.yieldedStep = fixedStep;
                if (c.wait is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
                return;
            }
        }

        internal static void DestroyLater(Object obj) { if (obj) destroyQueue.Add(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is Transform transform) obj = transform.gameObject;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else RemoveRoot(go.transform);
                foreach (Component c in go.components) c.destroyed = true;
            }
            else if (obj is Component component) component.gameObject.components.Remove(component);
            obj.destroyed = true;
        }

        // Copies a template into the scene: new components, serialized fields copied, references
        // inside the copied tree pointed at their copies, then Awake on the copies.
        internal static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneObjects(source, map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
            copy.name = source.name + "(Clone)";
            AddRoot(copy.transform);
            Wake(copy);
            return map[original];
        }

        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false) { layer = source.layer };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            var from = (RectTransform)source.transform;
            var to = (RectTransform)copy.transform;
            // Only local position, scale and sizeDelta carry over to the clone's transform, where
            // Unity's Instantiate copies the whole transform, rotation included.
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var component = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(component);
                map[c] = component;
            }
            foreach (Transform child in source.transform) CloneObjects(child.gameObject, map).transform.SetParent(to, false);
            return copy;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    bool serializable = !ft.IsInterface && !typeof(Delegate).IsAssignableFrom(ft)
                        && (!ft.IsClass || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || ft.IsSerializable);
                    // Readonly fields pass this test and are copied, whereas Unity's serializer
                    // skips them, so a Unity clone keeps their initial values instead.
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && serializable)
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object obj: return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case string _: return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsValueType) return value;
            object copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, type, map);
            return copy;
        }

        /// <summary>Reads input lines until the end of the reader (see README.md).</summary>
        public static void RunLines(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null) Command(line);
        }

        /// <summary>Carries out one input line, then runs at least one frame.</summary>
        public static void Command(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            string rest = line.Trim().Substring(words[0].Length).Trim();
            try
            {
                switch (words[0])
                {
                    case "wait": Run(float.Parse(words[1], CultureInfo.InvariantCulture)); return;
                    case "key": Input.keysDown.Add(Enum.Parse<KeyCode>(words[1])); break;
                    case "move": Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0); break;
                    case "down": Input.button = true; break;
                    case "up": Input.button = false; break;
                    case "click":
                        GameObject target = SceneObjects().Where(g => g.name == words[1]).ElementAt(words.Length > 2 ? int.Parse(words[2]) : 0);
                        target.GetComponent<UI.Button>().onClick.Invoke();
                        break;
                    case "menu":
                        foreach (MonoBehaviour b in SceneComponents<MonoBehaviour>())
                            foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                                if (m.GetCustomAttribute<ContextMenu>()?.menuItem == rest) m.Invoke(b, null);
                        break;
                    case "dump":
                        foreach (Transform root in roots.ToArray()) Dump(root, 0);
                        break;
                    default: Debug.LogWarning("unknown input line: " + line); break;
                }
            }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
            Frame();
        }

        static void Dump(Transform t, int depth)
        {
            if (!t.gameObject.activeSelf) return;
            var line = new StringBuilder(new string(' ', depth * 2)).Append(t.name).Append(' ').Append(t.position);
            foreach (Component c in t.gameObject.components)
            {
                if (c is UI.Image image) line.Append(" Image ").Append(image.color).Append(" fill ").Append(image.fillAmount.ToString("F2"));
                if (c is UI.Text text) line.Append(" Text '").Append(text.text).Append("' ").Append(text.color);
                if (c is Renderer r) line.Append(" Renderer ").Append(r.material.color).Append(" order ").Append(r.sortingOrder);
            }
            Console.WriteLine(line);
            foreach (Transform child in t) Dump(child, depth + 1);
        }
    }
}
