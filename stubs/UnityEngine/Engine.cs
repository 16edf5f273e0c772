// Stand-in for Unity's engine services (time, screen, input, camera, physics, rendering, particles,
// audio, JSON, attributes): only the members the game calls, on a simulated clock. Not Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// This is fixed at 0.02, Unity's default, and has no setter, whereas Unity lets the fixed
        /// step be changed.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        /// <summary>
        /// This equals the simulated Time.time, whereas Unity's counts real time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogException(Exception e) { Console.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace); }
        // Lines are drawn only in the editor's scene view, which the stand-in has not.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Application
    {
        // UNITY_PERSISTENT_DATA_PATH points it elsewhere (tests and tries use a temporary folder).
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    /// <summary>
    /// Only five keys exist here, where Unity's KeyCode has many more.
    /// </summary>
    public enum KeyCode { None, Escape, LeftArrow, RightArrow, U }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool button;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 can ever read as held, whereas Unity also reports the other mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int index) { return index == 0 && button; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    [AttributeUsage(AttributeTargets.Field)] public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    public class Sprite : Object { }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    // Orthographic, one world unit per screen pixel, the screen centre at the origin, looking along +z.
    public class Camera : Behaviour
    {
        public static Camera main { get { return Host.SceneComponents<Camera>().FirstOrDefault(); } }
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, transform.position.z), Vector3.forward);
        }
    }

    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        // The stand-in's rays run along +z (Camera.ScreenPointToRay), so a box is hit when it holds
        // the ray's x and y within its extent and its near side lies within maxDistance.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            // Only BoxCollider components can be hit here, where Unity tests every kind of
            // collider.
            foreach (BoxCollider box in Host.SceneComponents<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Vector3 scale = box.transform.lossyScale;
                Vector3 c = box.transform.position + Vector3.Scale(scale, box.center);
                Vector3 half = Vector3.Scale(scale, box.size) * 0.5f;
                if (Math.Abs(ray.origin.x - c.x) <= Math.Abs(half.x) && Math.Abs(ray.origin.y - c.y) <= Math.Abs(half.y)
                    && c.z + Math.Abs(half.z) >= ray.origin.z && c.z - Math.Abs(half.z) <= ray.origin.z + maxDistance)
                    hits.Add(new RaycastHit { transform = box.transform });
            }
            return hits.ToArray();
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        Material _material;
        public string sortingLayerName;
        public int sortingOrder;
        public Material material { get { return _material ?? (_material = new Material()); } }
    }

    public class MeshRenderer : Renderer { }

    // Keeps every particle that Emit adds.
    public class ParticleSystem : Component
    {
        public struct Particle { public Color startColor; }
        readonly List<Particle> particles = new List<Particle>();
        public int particleCount { get { return particles.Count; } }
        public void Emit(int count) { for (int i = 0; i < count; i++) particles.Add(new Particle { startColor = Color.white }); }
        public int GetParticles(Particle[] list)
        {
            int n = Math.Min(list.Length, particles.Count);
            particles.CopyTo(0, list, 0, n);
            return n;
        }
        public void SetParticles(Particle[] list, int size)
        {
            particles.Clear();
            particles.AddRange(list.Take(size));
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    // Plays nothing aloud: isPlaying is true from Play (or the end of PlayDelayed's delay) for the clip's length.
    public class AudioSource : Behaviour
    {
        public bool playOnAwake = true;
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        float playStart = float.NegativeInfinity;
        /// <summary>
        /// Pitch has no effect on how long a clip counts as playing here, unlike Unity, where a
        /// higher pitch plays the clip faster.
        /// </summary>
        public bool isPlaying { get { return clip != null && Time.time >= playStart && Time.time < playStart + clip.length; } }
        public void Play() { playStart = Time.time; }
        public void PlayDelayed(float delay) { playStart = Time.time + delay; }
    }

    // Hands on to Newtonsoft.Json, over public and [SerializeField] fields as Unity's serializer reads them.
    public static class JsonUtility
    {
        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                // Readonly fields and nested classes without [Serializable] are not left out here,
                // whereas Unity's serializer skips both.
                return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))).Cast<MemberInfo>().ToList();
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, settings); }
    }
}
