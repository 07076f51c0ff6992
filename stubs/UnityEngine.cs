// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI.Text): not Unity, only what the game's scripts
// call, plus Host, the host's side that loads a scene and runs its frames. Nothing is drawn: a Collider is a
// sphere, a Rigidbody moves by its velocity, and Awake, OnEnable, Start, Update, OnDisable and OnTriggerEnter
// reach the scripts by name, as Unity sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Num = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        public static bool operator !(Object o) => o == null;

        // A copy of the object, its components with their field values and its children, named "<name>(Clone)".
        public static GameObject Instantiate(GameObject original)
        {
            var clone = original.Clone(null, "(Clone)");
            if (Host.loaded && clone.activeInHierarchy) Host.Propagate(clone, true);
            return clone;
        }
    }

    public class GameObject : Object
    {
        public string name, tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (Host.loaded && was != activeInHierarchy) Host.Propagate(this, value);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // A component added after the scene has loaded is never woken or enabled here, unlike
            // Unity, which sends Awake and OnEnable at once on an active object.
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => activeInHierarchy
            ? components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray()
            : new T[0];

        internal GameObject Clone(Transform parent, string suffix)
        {
            var clone = new GameObject(name + suffix) { tag = tag, activeSelf = activeSelf };
            clone.transform.parent = parent;
            clone.transform.position = transform.position;
            clone.transform.rotation = transform.rotation;
            clone.transform.localScale = transform.localScale;
            // Components are copied field by field, so a field that pointed at a part of the
            // original still points there. Unity instead redirects such references to the clone's
            // parts.
            clone.components.AddRange(components.Where(c => c != transform).Select(c => c.Copy(clone)));
            foreach (var child in transform.children) child.gameObject.Clone(clone.transform, "");
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        internal virtual Component Copy(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, on, started;

        public static void print(object message) => Console.WriteLine(message);

        public void StartCoroutine(IEnumerator routine)
        {
            var running = new Host.Routine { owner = this, steps = routine };
            Host.routines.Add(running);
            Host.Resume(running);
        }

        internal void Send(string message, params object[] args) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);

        internal override Component Copy(GameObject owner)
        {
            var copy = (MonoBehaviour)base.Copy(owner);
            copy.awake = copy.on = copy.started = false;
            return copy;
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localScale = new Vector3(1, 1, 1);
        public Quaternion localRotation = Quaternion.identity;

        // Setting the parent keeps the world position and rotation.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var worldPosition = position;
                var worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            // localScale never enters position here, unlike Unity, where a parent's scale also
            // scales its children's positions.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public void Rotate(float x, float y, float z) => rotation = rotation * Quaternion.Euler(x, y, z);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public float magnitude => num.Length();
        internal Num.Vector3 num => new Num.Vector3(x, y, z);
        internal static Vector3 From(Num.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => From(a.num + b.num);
        public static Vector3 operator -(Vector3 a, Vector3 b) => From(a.num - b.num);
        public static Vector3 operator *(Vector3 a, float f) => From(a.num * f);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => From(Num.Vector3.Lerp(a.num, b.num, Math.Clamp(t, 0, 1)));

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var gap = target - current;
            return gap.magnitude <= maxDistanceDelta ? target : current + gap * (maxDistanceDelta / gap.magnitude);
        }

        public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##}, {z:0.##})");
    }

    public struct Quaternion
    {
        internal Num.Quaternion num;
        private Quaternion(Num.Quaternion q) { num = Num.Quaternion.Normalize(q); }
        public static Quaternion identity => new Quaternion(Num.Quaternion.Identity);

        // As Unity's: z degrees about z, then x about x, then y about y.
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion(Num.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        public static Quaternion AngleAxis(float angle, Vector3 axis) =>
            new Quaternion(Num.Quaternion.CreateFromAxisAngle(Num.Vector3.Normalize(axis.num), angle * Mathf.Deg2Rad));

        public static Quaternion Inverse(Quaternion q) => new Quaternion(Num.Quaternion.Inverse(q.num));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.num * b.num);
        public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.From(Num.Vector3.Transform(v.num, q.num));

        public Vector3 eulerAngles => new Vector3(
            Degrees(MathF.Asin(Math.Clamp(2 * (num.W * num.X - num.Y * num.Z), -1, 1))),
            Degrees(MathF.Atan2(2 * (num.X * num.Z + num.W * num.Y), 1 - 2 * (num.X * num.X + num.Y * num.Y))),
            Degrees(MathF.Atan2(2 * (num.X * num.Y + num.W * num.Z), 1 - 2 * (num.X * num.X + num.Z * num.Z))));

        private static float Degrees(float radians) => (radians / Mathf.Deg2Rad + 360) % 360;
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    // Set by the host.
    public static class Screen
    {
        public static int width, height;
    }

    public enum TouchPhase { Began, Moved }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position, deltaPosition;
    }

    // The host sets the touches of the next frame.
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public class Camera : Component
    {
        /// <summary>
        /// Every camera is orthographic here, unlike Unity, where a new Camera is perspective; the
        /// size of 5 matches Unity's default.
        /// </summary>
        public float orthographicSize = 5;

        public static Camera main => Host.objects.FirstOrDefault(o => o.tag == "MainCamera" && o.activeInHierarchy)?.GetComponent<Camera>();

        // For an orthographic camera: the ray starts on the view plane under the pixel and runs along the view.
        public Ray ScreenPointToRay(Vector2 pixel)
        {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            var offset = new Vector3((pixel.x - Screen.width / 2f) * unitsPerPixel, (pixel.y - Screen.height / 2f) * unitsPerPixel, 0);
            return new Ray { origin = transform.position + transform.rotation * offset, direction = transform.rotation * new Vector3(0, 0, 1) };
        }
    }

    /// <summary>
    /// Every collider here is a sphere of this radius, and any of them raises trigger messages. In
    /// Unity, Collider is the abstract base of shaped colliders, and OnTriggerEnter needs one
    /// collider of the pair to be a trigger.
    /// </summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;

        // An impulse on a body of mass 1.
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    public static class Physics
    {
        // The nearest active collider that the ray meets.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float nearest = float.PositiveInfinity;
            var direction = Num.Vector3.Normalize(ray.direction.num);
            foreach (var collider in Host.Active<Collider>())
            {
                var toCentre = (collider.transform.position - ray.origin).num;
                float along = Num.Vector3.Dot(toCentre, direction);
                float entry = along - MathF.Sqrt(collider.radius * collider.radius - (toCentre - direction * along).LengthSquared());
                if (along >= 0 && entry < nearest)
                {
                    nearest = entry;
                    hit.transform = collider.transform;
                }
            }
            return hit.transform != null;
        }
    }

    public class Material : Object
    {
        public string name;
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        private bool ownMaterial;

        // As in Unity, the first read gives this renderer its own copy, which becomes its shared material.
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    ownMaterial = true;
                    sharedMaterial = new Material(sharedMaterial.name + " (Instance)");
                }
                return sharedMaterial;
            }
            set => sharedMaterial = value;
        }
    }

    public class AudioSource : Component
    {
        public float volume = 1;
        // Nothing sounds: each Play is counted.
        public int plays;
        public void Play() => plays++;
    }

    // Kept in the file that the host names with Load; with no file, in memory only.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values = new Dictionary<string, string>();
        private static string file;

        public static void Load(string path)
        {
            file = path;
            values = path != null && File.Exists(path)
                ? File.ReadAllLines(path).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1])
                : new Dictionary<string, string>();
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        /// <summary>
        /// Each value is kept as text, so GetFloat reads a key saved by SetInt, and GetInt reads a
        /// whole-number float. Unity keeps the types apart. Each Set here also rewrites the whole
        /// file at once, where Unity writes on Save or on quit.
        /// </summary>
        public static int GetInt(string key) => int.TryParse(values.GetValueOrDefault(key), out var value) ? value : 0;
        public static float GetFloat(string key) => float.TryParse(values.GetValueOrDefault(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        private static void Set(string key, string value)
        {
            values[key] = value;
            if (file != null) File.WriteAllLines(file, values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public static class Application
    {
        public static string companyName, productName;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class SerializeField : Attribute { }

    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored and nothing is added, unlike Unity, which adds the required
        /// component along with the script.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    // The host's side: loads a scene and runs its frames, as Unity's player does around the scripts.
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static bool loaded;
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator steps;
            internal float until;
        }

        // Disables the old scene's objects, lets build make and wire the new one, then wakes and enables its
        // active objects. The clock starts again, and so does the ads SDK's rewarded video.
        public static void Load(Action build)
        {
            Behaviours().ForEach(Disable);
            objects.Clear();
            routines.Clear();
            touching.Clear();
            loaded = false;
            Time.time = 0;
            GoogleMobileAds.Api.RewardBasedVideoAd.instance = null;
            build();
            loaded = true;
            foreach (var behaviour in Behaviours()) if (behaviour.gameObject.activeInHierarchy) Enable(behaviour);
        }

        // One frame: time advances, pending Starts, Updates, coroutines, rigidbody motion, triggers.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var behaviours = Behaviours();
            foreach (var behaviour in behaviours)
            {
                if (behaviour.on && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
            foreach (var behaviour in behaviours) if (behaviour.on && behaviour.started) behaviour.Send("Update");
            foreach (var routine in routines.ToList()) if (routines.Contains(routine) && Time.time >= routine.until) Resume(routine);
            foreach (var body in Active<Rigidbody>()) if (!body.isKinematic) body.transform.position += body.velocity * deltaTime;
            Triggers();
        }

        internal static void Resume(Routine routine)
        {
            if (!routine.steps.MoveNext()) routines.Remove(routine);
            else routine.until = Time.time + ((routine.steps.Current as WaitForSeconds)?.seconds ?? 0);
        }

        internal static void Propagate(GameObject gameObject, bool active)
        {
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (active) Enable(behaviour);
                else Disable(behaviour);
            }
            foreach (var child in gameObject.transform.children.ToList()) if (child.gameObject.activeSelf) Propagate(child.gameObject, active);
        }

        internal static List<T> Active<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        private static List<MonoBehaviour> Behaviours() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        private static void Enable(MonoBehaviour behaviour)
        {
            if (behaviour.on) return;
            behaviour.on = true;
            if (!behaviour.awake)
            {
                behaviour.awake = true;
                behaviour.Send("Awake");
            }
            behaviour.Send("OnEnable");
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (!behaviour.on) return;
            behaviour.on = false;
            behaviour.Send("OnDisable");
            routines.RemoveAll(r => r.owner == behaviour);
        }

        // Pairs of active colliders that begin to overlap, at least one on a Rigidbody and not both on the same one.
        private static void Triggers()
        {
            var colliders = Active<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody bodyA = Body(a), bodyB = Body(b);
                    if ((bodyA != null || bodyB != null) && bodyA != bodyB
                        && (a.transform.position - b.transform.position).magnitude < a.radius + b.radius)
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var (a, b) in now)
            {
                if (!touching.Contains((a, b)) && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                {
                    Enter(a, b);
                    Enter(b, a);
                }
            }
            touching = now;
        }

        // The collider's own object hears first, then its Rigidbody's object if that is another one.
        private static void Enter(Collider collider, Collider other)
        {
            Message(collider.gameObject, other);
            var body = Body(collider);
            if (body != null && body.gameObject != collider.gameObject) Message(body.gameObject, other);
        }

        private static void Message(GameObject receiver, Collider other)
        {
            if (!receiver.activeInHierarchy) return;
            foreach (var behaviour in receiver.components.OfType<MonoBehaviour>().ToList()) behaviour.Send("OnTriggerEnter", other);
        }

        private static Rigidbody Body(Collider collider)
        {
            for (var t = collider.transform; t != null; t = t.parent)
            {
                var body = t.GetComponent<Rigidbody>();
                if (body != null) return body;
            }
            return null;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}
