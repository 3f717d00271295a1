// Stand-in for the Unity engine: game objects with components, maths and networking; nothing is rendered or simulated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        // The engine treats a missing object as false.
        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null);

        // The copy gets copies of the original's components and the engine's name for a copy.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.components = original.components.Select(component => component.CopyTo(copy)).ToList();
            // The rotation argument is ignored, unlike Unity, which gives the copy that rotation.
            copy.transform.position = position;
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform => GetComponent<Transform>();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            // The engine calls Awake as soon as the component is added: this starts a plugin.
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // There are no child objects here.
        public T GetComponentInChildren<T>() => GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name => gameObject.name;

        internal Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3();

        // Too short a vector has no direction and normalizes to zero.
        public Vector3 normalized
        {
            get
            {
                float length = (float)Math.Sqrt(x * x + y * y + z * z);
                return length > 1e-5f ? this * (1f / length) : zero;
            }
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        /// <summary>
        /// Each coordinate is compared exactly, where Unity counts vectors closer than about 1e-5
        /// as equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;

        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public static class Random
    {
        internal static readonly System.Random Source = new System.Random();

        /// <summary>
        /// This is always the same default quaternion, where Unity gives a random rotation.
        /// </summary>
        public static Quaternion rotation => new Quaternion();

        public static Vector3 insideUnitSphere => new Vector3(Next(), Next(), Next()).normalized * (float)Source.NextDouble();

        private static float Next() => (float)Source.NextDouble() - 0.5f;
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        public static bool active { get; set; }

        // Everything spawned stays here, where the host reads it.
        public static readonly List<GameObject> Spawned = new List<GameObject>();

        public static void Spawn(GameObject obj) => Spawned.Add(obj);
    }
}
