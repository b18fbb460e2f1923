// Stand-in for the Unity engine (UnityEngine): value types, time, input, screen, saved settings, logging,
// and the components that hold state. Raycasts meet boxes (a transform's position and scale); Rigidbody
// keeps its forces but nothing moves; AudioSource.Play prints the sound instead of playing it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        /// <summary>
        /// Any index other than 0 or 1 gives z here, whereas Unity throws IndexOutOfRangeException
        /// outside 0 to 2.
        /// </summary>
        public float this[int index] => index == 0 ? x : index == 1 ? y : z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString()
        {
            return $"({x}, {y}, {z})";
        }
    }

    public struct Quaternion
    {
        private System.Numerics.Quaternion _value;

        public static Quaternion identity => new Quaternion { _value = System.Numerics.Quaternion.Identity };

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { _value = a._value * b._value };

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            System.Numerics.Vector3 normal = System.Numerics.Vector3.Normalize(new System.Numerics.Vector3(axis.x, axis.y, axis.z));
            return new Quaternion { _value = System.Numerics.Quaternion.CreateFromAxisAngle(normal, angle * MathF.PI / 180) };
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            float yaw = MathF.Atan2(forward.x, forward.z), pitch = -MathF.Atan2(forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z));
            return AngleAxis(yaw * 180 / MathF.PI, Vector3.up) * AngleAxis(pitch * 180 / MathF.PI, new Vector3(1, 0, 0));
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color clear => new Color(0, 0, 0, 0);
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>The nearest active collider whose box the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (Collider collider in Engine.Live<Collider>())
            {
                Vector3 center = collider.transform.position, size = collider.transform.localScale;
                float enter = 0, exit = nearest;
                for (int axis = 0; axis < 3; axis++)
                {
                    // Every collider is an axis-aligned box from the transform's position and
                    // localScale with rotation ignored; Unity uses the collider's own shape and
                    // the object's rotation.
                    float low = (center[axis] - size[axis] / 2 - ray.origin[axis]) / ray.direction[axis];
                    float high = (center[axis] + size[axis] / 2 - ray.origin[axis]) / ray.direction[axis];
                    enter = Math.Max(enter, Math.Min(low, high));
                    exit = Math.Min(exit, Math.Max(low, high));
                }
                if (enter <= exit && enter < nearest)
                {
                    nearest = enter;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * enter, collider = collider };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// This is fixed at one sixtieth of a second times timeScale, while Unity measures each
        /// frame's real duration.
        /// </summary>
        public static float deltaTime => 1f / 60 * timeScale;
        public static float time => (float)Engine._time;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            // This only sets the flag that stops Engine.Frames and the host's input loop, whereas
            // Unity closes the player.
            Engine.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        internal static bool _mouseDown;
        internal static KeyCode? _held;
        internal static KeyCode? _released;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// Only one key is held or released at a time, and only mouse button 0 is reported; Unity
        /// tracks every key and buttons 0 to 2.
        /// </summary>
        public static bool GetKey(KeyCode key) => _held == key;
        public static bool GetKeyUp(KeyCode key) => _released == key;
        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }
    }

    /// <summary>Saved settings, kept in a small file in the working folder so that they outlive a run.</summary>
    public static class PlayerPrefs
    {
        private const string FILE = "PlayerPrefs.txt";
        private static Dictionary<string, int> _values;

        private static Dictionary<string, int> Values => _values ??= File.Exists(FILE)
            ? File.ReadAllLines(FILE).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Each SetInt rewrites the whole file at once, whereas Unity keeps changes in memory
            // until PlayerPrefs.Save or a normal quit.
            File.WriteAllLines(FILE, Values.Select(pair => pair.Key + "=" + pair.Value));
        }

        public static void DeleteAll()
        {
            Values.Clear();
            File.Delete(FILE);
        }
    }

    public sealed class Collision
    {
        internal Collision(GameObject gameObject)
        {
            this.gameObject = gameObject;
        }

        public GameObject gameObject { get; }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
    }

    public sealed class Rigidbody : Component
    {
        internal Vector3 _force;

        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        public void AddForce(Vector3 force)
        {
            _force += force;
        }
    }

    public sealed class Camera : Component
    {
        public static Camera main => Engine.Live<Camera>().FirstOrDefault(camera => camera.CompareTag("MainCamera"));

        public float fieldOfView { get; set; } = 60;

        /// <summary>A ray from the camera through a screen point; the camera looks along +z.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float half = Screen.height / 2f, slope = MathF.Tan(fieldOfView * MathF.PI / 360) / half;
            // The direction has z 1 and is not normalized, and the camera's rotation is not
            // applied; Unity returns a unit direction from the rotated camera.
            return new Ray(transform.position, new Vector3((position.x - Screen.width / 2f) * slope, (position.y - half) * slope, 1));
        }
    }

    public sealed class Light : Component
    {
        public Color color { get; set; }
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Component
    {
        private float _volume = 1;

        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        public float volume
        {
            get => _volume;
            set => _volume = Math.Clamp(value, 0, 1);
        }

        public void Play()
        {
            isPlaying = true;
            Debug.Log($"Sound: {name} plays {clip?.name}");
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
    }

    public sealed class Material : Object
    {
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }

        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshRenderer : Component
    {
        private Material _material;
        private bool _own;

        /// <summary>This renderer's own copy of its material, made on first use, as Unity's .material.</summary>
        public Material material
        {
            get
            {
                if (!_own && _material != null)
                {
                    // The copy keeps the source's name, whereas Unity appends " (Instance)".
                    _material = new Material(_material);
                    _own = true;
                }
                return _material;
            }
            set
            {
                _material = value;
                _own = false;
            }
        }
    }
}
