// A stand-in for the Unity engine, which cannot run here: only the members that the game's scripts,
// the example and the tests call, and a frame loop (Engine) that plays them. Nothing is drawn or
// heard, and there is no physics engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public override string ToString() { return FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1})"); }
    }

    // Holds the Euler angles themselves, each read back in 0..360 as Unity does.
    public struct Quaternion
    {
        public Vector3 eulerAngles { get; private set; }

        public static Quaternion Euler(Vector3 v)
        {
            return new Quaternion { eulerAngles = new Vector3(Wrap(v.x), Wrap(v.y), Wrap(v.z)) };
        }

        static float Wrap(float angle)
        {
            angle %= 360f;
            return angle < 0 ? angle + 360f : angle;
        }
    }

    public class Object
    {
        public string name;

        // The component T of the first active object that has one.
        public static T FindObjectOfType<T>() where T : Component
        {
            return Engine.scene.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public Transform transform { get; private set; }

        // There is no hierarchy, so this is the object's own flag.
        public bool activeInHierarchy { get; private set; } = true;

        public void SetActive(bool value) { activeInHierarchy = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // Runs the routine at once up to its first yield; the frame loop resumes it.
        public void StartCoroutine(IEnumerator routine) { Engine.Resume(routine); }
    }

    public class Camera : Behaviour
    {
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    // Plays nothing: it keeps the clips it was asked to play, in order.
    public class AudioSource : Behaviour
    {
        public readonly List<AudioClip> played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip) { played.Add(clip); }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> flags = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { flags[name] = value; }
        public bool GetBool(string name) { return flags.TryGetValue(name, out bool value) && value; }
    }

    // A box: its size and its offset from the transform's position are scaled by localScale and
    // turned by the transform's z angle.
    public class Collider2D : Component
    {
        public Vector3 size = new Vector3(1, 1, 0);
        public Vector3 offset;

        // The bounds of the turned box: min x, min y, max x, max y.
        float[] Bounds()
        {
            double angle = transform.rotation.eulerAngles.z * Math.PI / 180, cos = Math.Cos(angle), sin = Math.Sin(angle);
            Vector3 scale = transform.localScale, position = transform.position;
            float[] bounds = { float.MaxValue, float.MaxValue, float.MinValue, float.MinValue };
            for (int corner = 0; corner < 4; corner++)
            {
                double x = (offset.x + (corner % 2 - 0.5f) * size.x) * scale.x;
                double y = (offset.y + (corner / 2 - 0.5f) * size.y) * scale.y;
                float worldX = position.x + (float)(x * cos - y * sin), worldY = position.y + (float)(x * sin + y * cos);
                bounds[0] = Math.Min(bounds[0], worldX);
                bounds[1] = Math.Min(bounds[1], worldY);
                bounds[2] = Math.Max(bounds[2], worldX);
                bounds[3] = Math.Max(bounds[3], worldY);
            }
            return bounds;
        }

        internal bool Touches(Collider2D other)
        {
            float[] a = Bounds(), b = other.Bounds();
            return a[0] < b[2] && b[0] < a[2] && a[1] < b[3] && b[1] < a[3];
        }
    }

    public class WaitForFixedUpdate { }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Input
    {
        public static bool GetMouseButtonDown(int button) { return Engine.buttonDown == button; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // The upper bound is left out.
        public static int Range(int min, int max) { return random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    // Not Unity API: the frame loop that Unity runs, for the example and the tests. Tick() plays one
    // frame of 0.02 s, which is also one physics step.
    public static class Engine
    {
        public const float deltaTime = 0.02f;
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static int buttonDown = -1;
        static readonly List<(IEnumerator routine, double due)> routines = new List<(IEnumerator, double)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static int clicked = -1;
        static double time;

        // Begins an empty scene.
        public static void Reset()
        {
            scene.Clear();
            routines.Clear();
            touching.Clear();
            buttonDown = clicked = -1;
            time = 0;
        }

        // Makes Input.GetMouseButtonDown(button) true during the next frame only.
        public static void Click(int button) { clicked = button; }

        public static void Tick()
        {
            time += deltaTime;
            buttonDown = clicked;
            clicked = -1;
            foreach (MonoBehaviour script in Scripts(scene).Where(s => !s.started).ToList())
            {
                script.started = true;
                Send(script, "Start");
            }

            List<Collider2D> colliders = scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>()).ToList();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.Touches(b) && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        Scripts(new[] { a.gameObject }).ToList().ForEach(s => Send(s, "OnTriggerEnter2D", b));
                        Scripts(new[] { b.gameObject }).ToList().ForEach(s => Send(s, "OnTriggerEnter2D", a));
                    }
                }
            }
            touching = now;

            foreach (var waiting in routines.ToList())
            {
                if (time >= waiting.due - 1e-6 && routines.Remove(waiting))
                {
                    Resume(waiting.routine);
                }
            }

            Scripts(scene).ToList().ForEach(s => Send(s, "Update"));
            buttonDown = -1;
        }

        // Runs a routine up to its next yield: after null or WaitForFixedUpdate it goes on in the
        // next frame, after WaitForSeconds once that time has passed.
        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                WaitForSeconds wait = routine.Current as WaitForSeconds;
                routines.Add((routine, time + (wait != null ? wait.seconds : deltaTime)));
            }
        }

        static IEnumerable<MonoBehaviour> Scripts(IEnumerable<GameObject> objects)
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(s => s.enabled);
        }

        // Messages reach private methods by name, as Unity's do; a script without one is passed over.
        static void Send(MonoBehaviour script, string message, params object[] args)
        {
            MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }
}
