// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Transform,
// MonoBehaviour, ScriptableObject and the attributes the scripts carry. Unity can't be had here;
// Engine.cs beside this file runs the world these objects live in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Equals compares references only, so here a destroyed object is not Equals to null;
        /// Unity's Equals goes through the same null check as ==, and there it would be.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => id;

        public static T Instantiate<T>(T original) where T : Object => Engine.Copy(original, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Copy(original, position, rotation);
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DontDestroyOnLoad(Object target) => Engine.Keep(target);
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Components(active: true).OfType<T>().ToArray();

        // Registers code page 1252, which Unity's runtime has, for any script that uses the engine.
        [ModuleInitializer]
        internal static void RegisterCodePages() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool asset, kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.owner = this;
            components.Add(transform);
            Engine.roots.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            Engine.FillSerializedFields(c);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found && !c.destroyed) return found;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.Objects(active: true))
                if (go.name == name) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken, started, live;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();

        // Built-in components hear here when they come to life in the scene or leave it.
        internal virtual void OnLive(bool isLive) { }
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName)
        {
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return StartCoroutine((IEnumerator)m.Invoke(this, null));
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine.routine);
    }

    public class ScriptableObject : Object
    {
        [ThreadStatic] static bool creating;

        // As in Unity, one made with new rather than CreateInstance gets a warning.
        public ScriptableObject()
        {
            if (!creating) Debug.LogWarning(GetType().Name + " must be instantiated using the ScriptableObject.CreateInstance method instead of new " + GetType().Name + ".");
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            creating = true;
            try { return Activator.CreateInstance<T>(); }
            finally { creating = false; }
        }
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;

        internal Transform() { }

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parentTransform != null) parentTransform.children.Remove(this); else Engine.roots.Remove(gameObject);
            parentTransform = p;
            if (p != null) p.children.Add(this); else Engine.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            Engine.Refresh(gameObject);
        }

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Quaternion localRotation { get => localRotationValue; set => localRotationValue = value; }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }

        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue);
            set => localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue;
            set => localRotationValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, p);
            return parentTransform == null ? q : parentTransform.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            Vector3 r = Quaternion.Inverse(localRotationValue) * (q - localPositionValue);
            return new Vector3(r.x / localScaleValue.x, r.y / localScaleValue.y, r.z / localScaleValue.z);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotationValue = localRotationValue * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Holds a single type, and AddComponent here reads only this one; Unity's RequireComponent
        /// also has constructors taking two or three types, which this stub lacks.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
