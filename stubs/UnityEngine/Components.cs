// Stand-in for Unity's built-in components and services (UnityEngine, UnityEngine.Events,
// UnityEngine.SceneManagement): renderers and materials, box colliders and rigidbodies, the
// Animator's bools, the particle system's lifetime, UnityEvent, Time, Input, Debug, Application
// and SceneManager, with the members the scripts and the example call.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }
        public Material(Material source) { color = source.color; name = source.name; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material shared;
        [NonSerialized] bool owned;

        public Material sharedMaterial => shared;

        // The first read gives the renderer its own copy of its material, as in Unity, so a colour
        // change touches that renderer alone; assigning a material shares it again.
        public Material material
        {
            get
            {
                if (!owned)
                {
                    shared = shared == null ? new Material() : new Material(shared) { name = shared.name + " (Instance)" };
                    owned = true;
                }
                return shared;
            }
            set { shared = value; owned = false; }
        }

        public Material[] materials => new[] { material };
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> points = new List<Vector3>();
        public float startWidth = 1f, endWidth = 1f;

        public int positionCount
        {
            get => points.Count;
            set
            {
                if (value < points.Count) points.RemoveRange(value, points.Count - value);
                while (points.Count < value) points.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public class Collider : Component
    {
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody body) return body;
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        // The box in world space: its centre, its axes and its half sizes along them.
        internal (Vector3, Vector3[], float[]) WorldBox()
        {
            Quaternion r = transform.rotation;
            Vector3 s = Vector3.Scale(size, transform.lossyScale);
            return (transform.TransformPoint(center), new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward },
                new[] { Math.Abs(s.x) / 2f, Math.Abs(s.y) / 2f, Math.Abs(s.z) / 2f });
        }
    }

    public class Rigidbody : Component { }

    public class Animator : Component
    {
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        /// <summary>Puts the parameters back to their defaults (false).</summary>
        public void Rebind() => bools.Clear();
    }

    /// <summary>Stands in for the particle renderer: alive for `duration` seconds after its object is activated.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        [NonSerialized] float startTime = float.NegativeInfinity;
        [NonSerialized] bool playing;

        internal override void OnLive(bool isLive)
        {
            playing = isLive;
            if (isLive) startTime = Time.time;
        }

        public bool IsAlive(bool withChildren = true)
        {
            if (playing && Time.time - startTime < duration) return true;
            if (withChildren)
                foreach (Transform child in transform.children)
                    if (child.GetComponent<ParticleSystem>() is ParticleSystem ps && ps.IsAlive(true)) return true;
            return false;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly object routine;
        internal Coroutine(object routine) { this.routine = routine; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>The fixed step by which time advances each frame; 0.02 s when not set.</summary>
        public static float captureDeltaTime { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        C = 99,
        JoystickButton7 = 337,
    }

    public static class Input
    {
        static readonly Dictionary<KeyCode, int> down = new Dictionary<KeyCode, int>();

        public static bool GetKeyDown(KeyCode key) => down.TryGetValue(key, out int frame) && frame == Time.frameCount;
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));

        internal static void Press(string name)
        {
            KeyCode key = Parse(name);
            if (key == KeyCode.None) throw new ArgumentException("Input Key named: " + name + " is unknown");
            down[key] = Time.frameCount + 1;
        }

        internal static void Clear()
        {
            foreach (KeyCode key in new List<KeyCode>(down.Keys))
                if (down[key] <= Time.frameCount) down.Remove(key);
        }

        static KeyCode Parse(string name) =>
            Enum.TryParse(name.Replace(" ", ""), true, out KeyCode key) && Enum.IsDefined(key) ? key : KeyCode.None;
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>The data folder, beside the running program.</summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\') + "/Data";

        /// <summary>Sends OnApplicationQuit to every script at the end of the frame, then ends the run.</summary>
        public static void Quit() => Engine.Quit();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();

        internal UnityEventBase CopyWith(Func<object, object> retarget)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate call in calls)
            {
                object target = call.Target == null ? null : retarget(call.Target);
                copy.calls.Add(target == call.Target ? call : Delegate.CreateDelegate(call.GetType(), target, call.Method));
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (Delegate call in calls.ToArray()) ((UnityAction)call)();
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase { }

    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static int activeIndex;

        /// <summary>At the end of the frame, unloads the scene's objects but those kept by DontDestroyOnLoad.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
        public static Scene GetActiveScene() => new Scene { buildIndex = activeIndex };
    }
}
