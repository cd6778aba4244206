// A plain stand-in for the Unity engine, the game's host: only what the scripts, Level and the example call.
// Objects live in one static scene; PlayerLoop.Run plays Unity's part of running a frame. No physics, rendering or sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class HideInInspector : Attribute
    {
    }

    public class Object
    {
        /// <summary>
        /// Unlike Unity, where a component's name is its GameObject's name, a component here has
        /// its own name field, which stays null unless set.
        /// </summary>
        public string name;

        // A new object with copies of the original's components, under the parent at the given world position, named as Unity names a clone.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            // Unity clones the whole hierarchy. This copy takes only the object's own components,
            // shallowly, and no child objects.
            var copy = new GameObject(original.name + "(Clone)");
            foreach (var component in original.Components.Where(c => c is not Transform))
            {
                copy.Attach(component.Copy());
            }

            copy.transform.parent = parent;
            copy.transform.position = position;
            return copy;
        }

        // As in Unity, the object leaves the scene, with its children, at the end of the frame in which t seconds have passed.
        public static void Destroy(GameObject obj, float t)
        {
            PlayerLoop.Destroying[obj] = t;
        }

        public static T[] FindObjectsOfType<T>()
        {
            return GameObject.Scene.SelectMany(g => g.Components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> Scene = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Scene.Add(this);
        }

        public static GameObject Find(string name)
        {
            return Scene.Find(g => g.name == name);
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Attach(new T());
        }

        internal void Remove()
        {
            Scene.Remove(this);
            foreach (Transform child in transform.Cast<Transform>().ToList())
            {
                child.gameObject.Remove();
            }
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;

        public Vector3 position
        {
            // Parent rotation and scale are ignored here, while Unity applies both to the world
            // position.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        // As in Unity, a new parent keeps the world position.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Transform Find(string name)
        {
            // Only a direct child's exact name matches here. Unity also accepts paths such as
            // "a/b".
            return children.Find(c => c.gameObject.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class ScriptableObject : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Never goes back to false here, whereas Unity clears it when the clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        // There is no sound device: playing marks the source as playing.
        public void Play()
        {
            isPlaying = true;
        }

        // As in Unity, a one-shot source is left at the point.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            // Unity destroys this object once the clip has played. Here it stays in the scene.
            var source = new GameObject("One shot audio").AddComponent<AudioSource>();
            source.transform.position = position;
            source.clip = clip;
            source.Play();
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// A zero vector gives NaN components here, while Unity returns the zero vector.
        /// </summary>
        public Vector3 normalized => this * (1f / MathF.Sqrt(x * x + y * y + z * z));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    // Holds Euler angles in degrees and rotates as Unity does: about z, then x, then y.
    public struct Quaternion
    {
        private float eulerX, eulerY, eulerZ;

        public static Quaternion identity => default;

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerX = x, eulerY = y, eulerZ = z };
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 v)
        {
            (v.x, v.y) = Turn(v.x, v.y, rotation.eulerZ);
            (v.y, v.z) = Turn(v.y, v.z, rotation.eulerX);
            (v.z, v.x) = Turn(v.z, v.x, rotation.eulerY);
            return v;
        }

        private static (float, float) Turn(float a, float b, float degrees)
        {
            float radians = degrees * MathF.PI / 180f;
            return (a * MathF.Cos(radians) - b * MathF.Sin(radians), a * MathF.Sin(radians) + b * MathF.Cos(radians));
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString() => $"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})";
    }

    public static class RenderSettings
    {
        public static Color fogColor;
        public static float fogDensity;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        private static readonly System.Random rng = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return rng.Next(minInclusive, maxExclusive);
        }
    }

    // Unity's part: runs frames over the scene's MonoBehaviours, and empties the scene.
    public static class PlayerLoop
    {
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        internal static readonly Dictionary<GameObject, float> Destroying = new Dictionary<GameObject, float>();

        // One frame: Start once on each behaviour that has not started, then Update on all; the scripts' methods are private, so they are found by name.
        public static void Run(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (var behaviour in behaviours.Where(started.Add))
            {
                Call(behaviour, "Start");
            }

            foreach (var behaviour in behaviours)
            {
                Call(behaviour, "Update");
            }

            foreach (var obj in Destroying.Keys.ToList())
            {
                Destroying[obj] -= deltaTime;
                if (Destroying[obj] <= 0f)
                {
                    Destroying.Remove(obj);
                    obj.Remove();
                }
            }
        }

        public static void Clear()
        {
            GameObject.Scene.Clear();
            started.Clear();
            Destroying.Clear();
        }

        private static void Call(MonoBehaviour behaviour, string method)
        {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}
