// Stand-in for the Unity player loop (UnityEngine): the scene's world, the life-cycle messages,
// Instantiate and Destroy, coroutines and trigger physics, and Engine, the handle by which a host
// (example/ or a test) builds objects and runs frames one call a frame. The world is static, as
// Unity's is, so a host runs one world at a time and starts it with Engine.Reset().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool building, quitting;
        static int? sceneToLoad;
        // Physics runs in steps of Unity's default fixed timestep, 0.02 s of game time: a frame
        // shorter than that may have none, a longer one several.
        const float FixedStep = 0.02f;
        static float fixedTime;

        /// <summary>True once Application.Quit has ended the run.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>Empties the world and puts time, input and the scene index back to their start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray()) Kill(go);
            roots.Clear();
            doomed.Clear();
            routines.Clear();
            touching.Clear();
            building = quitting = HasQuit = false;
            sceneToLoad = null;
            SceneManagement.SceneManager.activeIndex = 0;
            Time.time = Time.deltaTime = Time.captureDeltaTime = fixedTime = 0f;
            Time.frameCount = 0;
            Input.Clear();
        }

        /// <summary>Builds a scene as Unity loads one: its objects wake (Awake, OnEnable) once all are built.</summary>
        public static void Load(Action build)
        {
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (GameObject go in roots.ToArray()) Refresh(go);
        }

        /// <summary>An object kept out of the running scene, as Unity keeps a prefab among its assets.</summary>
        public static GameObject Asset(string name)
        {
            GameObject go = new GameObject(name);
            go.asset = true;
            roots.Remove(go);
            return go;
        }

        /// <summary>Presses a key (a KeyCode's name, or such as "joystick button 7") for the next frame.</summary>
        public static void Press(string keyName) => Input.Press(keyName);

        /// <summary>Runs one frame: Start, the fixed steps due (FixedUpdate, trigger physics), Update,
        /// coroutines, then the frame's end.</summary>
        public static void Frame()
        {
            if (HasQuit) return;
            Time.frameCount++;
            Time.deltaTime = Time.captureDeltaTime > 0f ? Time.captureDeltaTime : 0.02f;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour b in Scripts())
                if (b.live && !b.started) { b.started = true; Send(b, "Start"); }
            while (fixedTime + FixedStep <= Time.time + 1e-4f)
            {
                fixedTime += FixedStep;
                foreach (MonoBehaviour b in Scripts())
                    if (b.live && b.started) Send(b, "FixedUpdate");
                Physics();
            }
            foreach (MonoBehaviour b in Scripts())
                if (b.live && b.started) Send(b, "Update");
            foreach (Routine r in routines.ToArray())
                if (r.owner.live && Time.frameCount >= r.frame && Time.time >= r.time) Step(r);
            EndOfFrame();
        }

        internal static IEnumerable<GameObject> Objects(bool active)
        {
            Stack<GameObject> stack = new Stack<GameObject>(Enumerable.Reverse(roots.ToArray()));
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (go.destroyed || (active && !go.activeSelf)) continue;
                yield return go;
                for (int i = go.transform.children.Count - 1; i >= 0; i--) stack.Push(go.transform.children[i].gameObject);
            }
        }

        internal static IEnumerable<Component> Components(bool active) =>
            Objects(active).SelectMany(go => go.components.ToArray()).Where(c => !c.destroyed);

        static List<MonoBehaviour> Scripts() => Components(active: true).OfType<MonoBehaviour>().ToList();

        static bool IsLive(GameObject go)
        {
            if (building || go.destroyed || !go.activeInHierarchy) return false;
            Transform t = go.transform;
            while (t.parent != null) t = t.parent;
            return !t.gameObject.asset;
        }

        // Brings each component of the hierarchy in line with its object: Awake once and OnEnable
        // on coming to life, OnDisable and its coroutines stopped on leaving.
        internal static void Refresh(GameObject go)
        {
            bool isLive = IsLive(go);
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || c.live == isLive) continue;
                c.live = isLive;
                if (isLive)
                {
                    c.OnLive(true);
                    if (c is MonoBehaviour b)
                    {
                        if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
                        if (b.live) Send(b, "OnEnable");
                    }
                }
                else
                {
                    c.OnLive(false);
                    routines.RemoveAll(r => r.owner == c);
                    if (c is MonoBehaviour b) Send(b, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        static void Send(MonoBehaviour target, string message, params object[] args)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                // Unity logs a script's exception and goes on with the frame.
                Debug.LogError(e.InnerException);
            }
        }

        // AddComponent fills the serialized fields left null, as Unity's serializer does: strings
        // empty, arrays and lists empty, UnityEvents and [Serializable] classes new.
        internal static void FillSerializedFields(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(c) != null || typeof(Object).IsAssignableFrom(t)) continue;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
                else if (typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) f.SetValue(c, Activator.CreateInstance(t, true));
                else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly) f.SetValue(c, Activator.CreateInstance(t, true));
            }
        }

        // The fields Unity serializes: public ones not marked [NonSerialized], and [SerializeField]
        // ones; those of the engine's own base classes are not the script's.
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != typeof(Component) && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false))
                        yield return f;
        }

        // Instantiate: copies the whole hierarchy, its components with their serialized values;
        // references into the copied hierarchy, UnityEvent listeners among them, point at the copies.
        internal static T Copy<T>(T original, Vector3? position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = position ?? source.transform.position;
            copy.transform.localRotation = position.HasValue ? rotation : source.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform))
                    foreach (FieldInfo f in SerializedFields(from.GetType()))
                        f.SetValue(pair.Value, Remap(f.GetValue(from), map));
            Refresh(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            map[source] = go;
            map[source.transform] = go.transform;
            go.activeSelfValue = source.activeSelfValue;
            if (parent != null)
            {
                roots.Remove(go);
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object copy) ? copy : o;
                case UnityEventBase e: return e.CopyWith(target => target is Object o && map.TryGetValue(o, out Object c) ? c : target);
                case Array a:
                    Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Remap(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Remap(item, map));
                    return newList;
            }
            return value;
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !doomed.Contains(obj)) doomed.Add(obj);
        }

        internal static void Keep(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.kept = true;
        }

        static void Kill(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) Kill(child.gameObject);
            foreach (Component c in go.components) Kill(c);
            go.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c.live)
            {
                c.live = false;
                c.OnLive(false);
                routines.RemoveAll(r => r.owner == c);
                if (c is MonoBehaviour b) { Send(b, "OnDisable"); Send(b, "OnDestroy"); }
            }
            c.destroyed = true;
        }

        static void EndOfFrame()
        {
            foreach (Object obj in doomed.ToArray())
            {
                if (obj.destroyed) continue;
                if (obj is GameObject go)
                {
                    if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                    else roots.Remove(go);
                    Kill(go);
                }
                else if (obj is Component c)
                {
                    c.gameObject.components.Remove(c);
                    Kill(c);
                }
                else obj.destroyed = true;
            }
            doomed.Clear();
            if (sceneToLoad.HasValue)
            {
                foreach (GameObject go in roots.ToArray())
                    if (!go.kept) { roots.Remove(go); Kill(go); }
                SceneManagement.SceneManager.activeIndex = sceneToLoad.Value;
                sceneToLoad = null;
            }
            if (quitting)
            {
                foreach (MonoBehaviour b in Scripts())
                    if (b.live) Send(b, "OnApplicationQuit");
                HasQuit = true;
            }
            Input.Clear();
        }

        internal static void LoadScene(int index) => sceneToLoad = index;
        internal static void Quit() => quitting = true;

        sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float time;
        }

        // A coroutine runs at once up to its first yield, then after Update in the frames that follow:
        // the next one for a null, the first one past the time for WaitForSeconds.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            if (!owner.live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
            return new Coroutine(r);
        }

        internal static void StopCoroutine(object routine) => routines.Remove((Routine)routine);

        static void Step(Routine r)
        {
            if (!r.body.MoveNext()) { routines.Remove(r); return; }
            r.frame = Time.frameCount + 1;
            r.time = r.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }

        // Each fixed step, every pair of colliders of active objects in which one is a trigger and
        // one belongs to a Rigidbody, and whose boxes overlap, gets OnTriggerEnter, then OnTriggerStay
        // while they overlap, then OnTriggerExit when they part or neither is a trigger any more.
        // A pair one of whose objects is deactivated or destroyed is dropped without a message, as
        // Unity does.
        static void Physics()
        {
            List<Collider> colliders = Components(active: true).OfType<Collider>().Where(c => c.live).ToList();
            List<Collider> bodies = colliders.Where(c => c.attachedRigidbody != null).ToList();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in bodies)
                foreach (Collider b in colliders)
                {
                    if (a == b || !(a.isTrigger || b.isTrigger)) continue;
                    (Collider, Collider) pair = a.id < b.id ? (a, b) : (b, a);
                    if (!now.Contains(pair) && Overlap((BoxCollider)a, (BoxCollider)b)) now.Add(pair);
                }
            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            foreach ((Collider a, Collider b) in before)
                if (!now.Contains((a, b)) && a.live && b.live)
                    Trigger("OnTriggerExit", a, b);
            foreach ((Collider a, Collider b) in now)
                if (!before.Contains((a, b))) Trigger("OnTriggerEnter", a, b);
            foreach ((Collider a, Collider b) in now)
                if (before.Contains((a, b)) && a.live && b.live) Trigger("OnTriggerStay", a, b);
        }

        static void Trigger(string message, Collider a, Collider b)
        {
            foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToArray()) if (m.live) Send(m, message, b);
            foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToArray()) if (m.live) Send(m, message, a);
        }

        // Separating-axis test of two oriented boxes in world space.
        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            (Vector3 ca, Vector3[] ua, float[] ha) = a.WorldBox();
            (Vector3 cb, Vector3[] ub, float[] hb) = b.WorldBox();
            List<Vector3> axes = new List<Vector3>(ua.Concat(ub));
            foreach (Vector3 u in ua) foreach (Vector3 v in ub) axes.Add(Vector3.Cross(u, v));
            Vector3 d = cb - ca;
            foreach (Vector3 axis in axes)
            {
                if (Vector3.Dot(axis, axis) < 1e-9f) continue;
                float ra = 0f, rb = 0f;
                for (int i = 0; i < 3; i++)
                {
                    ra += ha[i] * Math.Abs(Vector3.Dot(ua[i], axis));
                    rb += hb[i] * Math.Abs(Vector3.Dot(ub[i], axis));
                }
                if (Math.Abs(Vector3.Dot(d, axis)) > ra + rb) return false;
            }
            return true;
        }
    }
}
