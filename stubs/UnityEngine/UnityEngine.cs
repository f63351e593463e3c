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

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1})");
    }

    // Holds the Euler angles themselves, each read back in 0..360 as Unity does.
    public struct Quaternion
    {
        public Vector3 eulerAngles { get; private set; }

        public static Quaternion Euler(Vector3 v) => new Quaternion { eulerAngles = new Vector3(Wrap(v.x), Wrap(v.y), Wrap(v.z)) };

        static float Wrap(float angle) => (angle % 360 + 360) % 360;
    }

    public class Object
    {
        public string name;

        // The component T of the first active object that has one.
        public static T FindObjectOfType<T>() where T : Component
            => Engine.scene.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public Transform transform { get; private set; }

        // There is no hierarchy, so this is the object's own flag.
        public bool activeInHierarchy { get; private set; } = true;

        public void SetActive(bool value) => activeInHierarchy = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public AudioSource audio => GetComponent<AudioSource>();
        public Camera camera => GetComponent<Camera>();

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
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
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
    }

    public class Camera : Behaviour
    {
        public static Camera main => FindObjectOfType<Camera>();
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    // Plays nothing: it keeps the clips it was asked to play, in order.
    public class AudioSource : Behaviour
    {
        public readonly List<AudioClip> played = new();

        public void PlayOneShot(AudioClip clip) => played.Add(clip);
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> flags = new();

        public void SetBool(string name, bool value) => flags[name] = value;
        public bool GetBool(string name) => flags.TryGetValue(name, out bool value) && value;
    }

    // A box: its size and its offset from the transform's position are scaled by localScale and
    // turned by the transform's z angle.
    public class Collider2D : Component
    {
        public Vector3 size = new Vector3(1, 1, 0);
        public Vector3 offset;

        // The corners of the turned box in the world.
        IEnumerable<Vector3> Corners()
        {
            double angle = transform.rotation.eulerAngles.z * Math.PI / 180, cos = Math.Cos(angle), sin = Math.Sin(angle);
            for (int corner = 0; corner < 4; corner++)
            {
                double x = (offset.x + (corner % 2 - 0.5f) * size.x) * transform.localScale.x;
                double y = (offset.y + (corner / 2 - 0.5f) * size.y) * transform.localScale.y;
                yield return transform.position + new Vector3((float)(x * cos - y * sin), (float)(x * sin + y * cos), 0);
            }
        }

        // Two boxes touch where their bounds overlap on both axes.
        internal bool Touches(Collider2D other)
        {
            List<Vector3> a = Corners().ToList(), b = other.Corners().ToList();
            return Overlap(a, b, c => c.x) && Overlap(a, b, c => c.y);
        }

        static bool Overlap(List<Vector3> a, List<Vector3> b, Func<Vector3, float> axis)
            => a.Min(axis) < b.Max(axis) && b.Min(axis) < a.Max(axis);
    }

    public class WaitForFixedUpdate { }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Input
    {
        public static bool GetMouseButtonDown(int button) => Engine.buttonDown == button;
    }

    public static class Random
    {
        static readonly System.Random random = new();

        // The upper bound is left out.
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    // Not Unity API: the frame loop that Unity runs, for the example and the tests. Tick() plays one
    // frame of 0.02 s, which is also one physics step.
    public static class Engine
    {
        const float deltaTime = 0.02f;
        internal static readonly List<GameObject> scene = new();
        internal static int buttonDown = -1;
        static readonly List<(IEnumerator routine, double due)> routines = new();
        static HashSet<(Collider2D, Collider2D)> touching = new();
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
        public static void Click(int button) => clicked = button;

        public static void Tick()
        {
            time += deltaTime;
            buttonDown = clicked;
            clicked = -1;
            foreach (MonoBehaviour script in Scripts().Where(s => !s.started).ToList())
            {
                script.started = true;
                Send(script, "Start");
            }

            List<Collider2D> colliders = scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>()).ToList();
            HashSet<(Collider2D, Collider2D)> now = new();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.Touches(b) && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        Scripts().Where(s => s.gameObject == a.gameObject || s.gameObject == b.gameObject).ToList()
                            .ForEach(s => Send(s, "OnTriggerEnter2D", s.gameObject == a.gameObject ? b : a));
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

            Scripts().ToList().ForEach(s => Send(s, "Update"));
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

        static IEnumerable<MonoBehaviour> Scripts()
            => scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(s => s.enabled);

        // Messages reach private methods by name, as Unity's do; a script without one is passed over.
        static void Send(MonoBehaviour script, string message, params object[] args)
        {
            MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
}
