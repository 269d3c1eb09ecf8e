// Stand-in for the Unity engine (UnityEngine), not Unity itself: only the members this project
// calls, plus Engine, the host's part (frames, input, scene loading) that the start and tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary> The host's frame loop: scenes by build index, input for the next frame, messages. </summary>
    public static class Engine
    {
        public static readonly List<Action> Scenes = new List<Action>();
        public static readonly List<GameObject> Objects = new List<GameObject>();
        /// <summary> Sounds and animations asked for, for the host to print. </summary>
        public static readonly List<string> Log = new List<string>();
        public static int ActiveScene = -1;
        internal static int PendingScene = -1, Frame;
        internal static bool Loading, MouseDown;
        internal static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        static readonly List<Coroutine> Routines = new List<Coroutine>();

        public static void Press(KeyCode key) => Keys.Add(key);

        public static void Click() => MouseDown = true;

        public static void Load(int index)
        {
            Objects.Clear();
            Routines.Clear();
            DG.Tweening.DOTween.Running.Clear();
            ActiveScene = index;
            PendingScene = -1;
            Loading = true;
            Scenes[index]();
            Loading = false;
            Refresh();
        }

        public static void Step()
        {
            if (PendingScene >= 0) Load(PendingScene);
            Frame++;
            Time.time += Time.deltaTime;
            var live = Objects.SelectMany(o => o.Components).Where(c => c.Live).ToList();
            foreach (var c in live.Where(c => c.Live && !c.Started))
            {
                c.Started = true;
                Send(c, "Start");
            }
            foreach (var c in live.Where(c => c.Live)) Send(c, "Update");
            foreach (var r in Routines.ToList())
                if (Routines.Contains(r) && r.Frame < Frame && Time.time >= r.WaitUntil) Run(r);
            DG.Tweening.DOTween.Update(Time.deltaTime);
            foreach (var c in live.Where(c => c.Live)) Send(c, "LateUpdate");
            Keys.Clear();
            MouseDown = false;
        }

        /// <summary> Awake and OnEnable for components that became active, coroutines stopped for the others. </summary>
        internal static void Refresh()
        {
            if (Loading) return;
            foreach (var c in Objects.ToList().SelectMany(o => o.Components.ToList()))
            {
                bool active = c.gameObject.activeInHierarchy;
                if (active && !c.Active)
                {
                    c.Active = true;
                    if (!c.Awoken)
                    {
                        c.Awoken = true;
                        Send(c, "Awake");
                    }
                    if (c.enabled) Send(c, "OnEnable");
                }
                else if (!active && c.Active)
                {
                    c.Active = false;
                    // Coroutines stop when the object goes inactive, but no OnDisable is sent
                    // here, unlike Unity.
                    Routines.RemoveAll(r => r.Owner == c);
                }
            }
        }

        internal static void Run(Coroutine r)
        {
            r.Frame = Frame;
            Routines.Remove(r);
            if (!r.Routine.MoveNext()) return;
            // Only WaitForSeconds waits; any other yielded value, a nested Coroutine included,
            // resumes next frame, while Unity waits for a yielded Coroutine to finish.
            r.WaitUntil = r.Routine.Current is WaitForSeconds w ? Time.time + w.Seconds : 0;
            Routines.Add(r);
        }

        static void Send(Behaviour c, string message)
        {
            for (var t = c.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Only a null check here; in Unity a destroyed object also converts to false.
        /// </summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            Engine.Objects.Where(o => includeInactive || o.activeInHierarchy).SelectMany(o => o.Components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Behaviour> Components = new List<Behaviour>();
        public readonly Transform transform;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            Engine.Objects.Add(this);
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Engine.Refresh();
        }

        public T AddComponent<T>() where T : Behaviour, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            Engine.Refresh();
            return component;
        }

        /// <summary>
        /// Components holds only Behaviours, so GetComponent&lt;Transform&gt;() gives null in this
        /// stub, unlike Unity, which returns the transform.
        /// </summary>
        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        Transform parentTransform;
        public readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Quaternion localRotation;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                Engine.Refresh();
            }
        }

        /// <summary> Same as position: this stand-in has no parent offsets. </summary>
        public Vector3 localPosition { get => position; set => position = value; }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 anchorMax = new Vector2(1, 1);
    }

    public class Behaviour : Component
    {
        internal bool Awoken, Active, Started;

        public bool enabled { get; set; } = true;

        internal bool Live => Active && enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { Owner = this, Routine = routine };
            Engine.Run(coroutine);
            return coroutine;
        }
    }

    public class Coroutine
    {
        internal Behaviour Owner;
        internal IEnumerator Routine;
        internal float WaitUntil;
        internal int Frame;
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 s each frame, unlike Unity, where it is the measured frame time, so runs
        /// here are repeatable.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float unscaledDeltaTime => deltaTime;
        public static float time { get; internal set; }
    }

    public enum KeyCode { Space = 32 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.Keys.Contains(key);

        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.MouseDown;
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Floor(float f) => MathF.Floor(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Random
    {
        static readonly System.Random Source = new System.Random();

        public static int Range(int min, int max) => Source.Next(min, max);
        public static float Range(float min, float max) => min + (float)Source.NextDouble() * (max - min);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t));
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
    }

    /// <summary> Keeps the Euler angles it was made from. </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color green => new Color(0, 1, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);

        public override string ToString() => $"RGBA({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})";
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Console.WriteLine(message);
    }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer }

    /// <summary> The host sets the platform; on iOS StreamingAssets is the Raw folder. </summary>
    public static class Application
    {
        public static string dataPath = Path.Combine(Environment.CurrentDirectory, "Assets");
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string streamingAssetsPath => dataPath + (platform == RuntimePlatform.IPhonePlayer ? "/Raw" : "/StreamingAssets");
    }

    /// <summary> Kept in PlayerPrefs.json in the data folder; Save writes it. </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.dataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var value) ? int.Parse(value) : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static string GetString(string key) => Values.TryGetValue(key, out var value) ? value : string.Empty;
        public static void SetString(string key, string value) => Values[key] = value;

        /// <summary>
        /// Nothing reaches the file without this call, unlike Unity, which also saves PlayerPrefs
        /// when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.dataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary> Reads the local file that its "file:/" url names. </summary>
    public class WWW : IDisposable
    {
        public readonly bool isDone = true;
        public readonly string error, text;
        public readonly byte[] bytes;

        /// <summary>
        /// The read finishes inside the constructor and isDone is always true; Unity's WWW also
        /// fetches over the network and completes later, while here every url is read as a local
        /// path after its first six characters.
        /// </summary>
        public WWW(string url)
        {
            try
            {
                bytes = File.ReadAllBytes(url.Substring("file:/".Length));
                text = Encoding.UTF8.GetString(bytes);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public void Dispose() { }
    }

    public class Animator : Behaviour
    {
        public float playbackTime;

        /// <summary>
        /// Only logs the request; this stub keeps no animator state, unlike Unity.
        /// </summary>
        public void SetTrigger(string name) => Engine.Log.Add($"{gameObject.name} trigger {name}");

        public void Play(string stateName, int layer = -1, float normalizedTime = 0) => Engine.Log.Add($"{gameObject.name} play {stateName}");
    }

    public class AudioSource : Behaviour
    {
        public void Play() => Engine.Log.Add($"{gameObject.name} sound");

        public void PlayDelayed(float delay) => Engine.Log.Add($"{gameObject.name} sound in {delay}s");
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}
