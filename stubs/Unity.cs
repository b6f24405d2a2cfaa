// Plain stand-in for the Unity engine, the game's host: only the members the scripts in src/ use, and Host,
// which plays Unity's player loop for example/ and tests/. No rendering and no physics solver: the host moves
// bodies by their velocity and reports contacts itself with SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class Object
    {
        /// <summary>
        /// Marks only a GameObject, and does it at once. Unity destroys at the end of the frame and
        /// also removes a component passed to it, which this stub ignores.
        /// </summary>
        public static void Destroy(Object o) { if (o is GameObject g) g.destroyed = true; }
        public static T FindObjectOfType<T>() where T : Object => Host.components.OfType<T>().FirstOrDefault(c => (c as Component).gameObject.live);
    }

    public class GameObject : Object
    {
        public bool activeSelf = true, destroyed;
        public Transform transform;
        List<Component> components = new();
        public GameObject(bool ui = false) { transform = ui ? AddComponent<RectTransform>() : AddComponent<Transform>(); }
        public bool live => activeSelf && !destroyed && (transform.parent?.gameObject.live ?? true);
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Host.components.Add(c);
            return c;
        }
        /// <summary>
        /// A method that no component has is skipped without a word. Unity's default SendMessage
        /// logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string method, object value = null) { foreach (var c in components.ToList()) c.Call(method, value); }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal object Call(string method, object value = null)
        {
            var m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m?.Invoke(this, m.GetParameters().Length > 0 ? new[] { value } : null);
        }
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public void StartCoroutine(IEnumerator routine) => Host.Start(this, routine, null);
        public void StartCoroutine(string method, object value = null) => Host.Start(this, (IEnumerator)Call(method, value), method);
        public void StopCoroutine(string method) => Host.routines.RemoveAll(r => r.owner == this && r.name == method);
    }

    public class Transform : Component { public Vector3 position; public Transform parent; }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta, anchoredPosition;
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public static float Angle(Vector2 a, Vector2 b)
        {
            var d = a.magnitude * b.magnitude;
            return d < 1e-15f ? 0 : MathF.Acos(Math.Clamp((a.x * b.x + a.y * b.y) / d, -1f, 1f)) * 180 / MathF.PI;
        }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    /// <summary>
    /// A fixed 0.02 s per frame. Unity's deltaTime varies with the frame rate.
    /// </summary>
    public static class Time { public static float deltaTime = 0.02f, time; }

    public static class Input
    {
        internal static bool held, wasHeld;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
    }

    public static class Screen { public static int width, height; }

    public static class Application
    {
        public static string identifier, openedURL;
        public static int targetFrameRate = -1;
        /// <summary>
        /// Only logs and sets Host.quit. The host keeps running frames until its caller checks the
        /// flag.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Host.quit = true; }
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); openedURL = url; }
    }

    public static class Debug { public static void Log(object message) => Console.WriteLine(message); }

    public static class PlayerPrefs
    {
        public static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        internal static Dictionary<string, string> values;
        static Dictionary<string, string> Values => values ??= File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value; File.WriteAllText(file, JsonSerializer.Serialize(Values)); }
        /// <summary>
        /// Parses any stored string. Unity keeps int and string values apart, so there, GetInt on a
        /// key holding a string gives the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue) => int.TryParse(GetString(key, null), out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    // Fetches at once, so a coroutine that yields it goes on in the next frame.
    public class WWW
    {
        static HttpClient client;
        public string error, text;
        public Texture2D texture;
        public WWW(string url)
        {
            try
            {
                var response = (client ??= new HttpClient()).GetAsync(url).Result;
                var data = response.Content.ReadAsByteArrayAsync().Result;
                text = Encoding.UTF8.GetString(data);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                else if (data.Length > 24 && Encoding.ASCII.GetString(data, 1, 3) == "PNG")
                    texture = new Texture2D { width = Big(data, 16), height = Big(data, 20) };
            }
            catch (Exception e) { error = e.GetBaseException().Message; }
        }
        static int Big(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
    }

    public class Texture2D { public int width, height; }

    public class Sprite
    {
        public Rect rect;
        /// <summary>
        /// Keeps only the rect. The texture and pivot are dropped.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
    }

    public class Camera : Behaviour
    {
        public float orthographicSize;
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>
        /// Returns the first live Camera. Unity's returns the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        /// <summary>
        /// Takes no mass into account: the velocity changes as Unity's would for a body of mass 1,
        /// and at once rather than at the physics step.
        /// </summary>
        public void AddForce(Vector2 force) => velocity += force * Time.deltaTime;
    }

    public struct ContactPoint2D { public Vector2 normal; }

    public class Collision2D
    {
        public Vector2 relativeVelocity;
        public Rigidbody2D otherRigidbody;
        public ContactPoint2D[] contacts;
    }

    public class Collider2D : Behaviour { }
    public class TrailRenderer : Behaviour { }

    public class WaitForSeconds { public float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
    public class WaitForEndOfFrame { }

    // The host's side of the player loop: the scene's components in the order they were created, and coroutines.
    public static class Host
    {
        internal class Routine { public MonoBehaviour owner; public string name; public Stack<IEnumerator> stack = new(); public object wait; public int frame; }
        internal static List<Component> components = new();
        internal static List<Routine> routines = new();
        public static bool quit;
        static int frame;

        // A new run of the host: no scene, time 0, PlayerPrefs read again from the file.
        public static void Reset()
        {
            components.Clear();
            routines.Clear();
            quit = Input.held = Input.wasHeld = false;
            Time.time = frame = 0;
            PlayerPrefs.values = null;
        }

        // Called once the scene's objects are built and their inspector fields set.
        public static void Load() { foreach (var b in Behaviours(false).Where(b => !b.awoken)) { b.awoken = true; b.Call("Awake"); } }

        public static void Frame(bool held = false)
        {
            Input.wasHeld = Input.held;
            Input.held = held;
            Time.time += Time.deltaTime;
            frame++;
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                if (b.Call("Start") is IEnumerator e) Start(b, e, null);
            }
            // FixedUpdate runs exactly once per frame. Unity runs it zero or more times per frame,
            // at its fixed step.
            Send("FixedUpdate");
            foreach (var r in components.OfType<Rigidbody2D>().Where(r => r.gameObject.live))
                r.transform.position += (Vector3)(r.velocity * Time.deltaTime);
            Send("Update");
            Resume(r => r.wait is float t ? Time.time >= t : r.wait is not WaitForEndOfFrame && r.frame < frame);
            Send("LateUpdate");
            Resume(r => r.wait is WaitForEndOfFrame);
        }

        static List<MonoBehaviour> Behaviours(bool enabledOnly = true) =>
            components.OfType<MonoBehaviour>().Where(b => b.gameObject.live && (b.enabled || !enabledOnly)).ToList();

        static void Send(string method) { foreach (var b in Behaviours()) if (b.gameObject.live && b.enabled) b.Call(method); }

        internal static void Start(MonoBehaviour owner, IEnumerator e, string name)
        {
            var r = new Routine { owner = owner, name = name };
            r.stack.Push(e);
            routines.Add(r);
            Step(r);
        }

        static void Resume(Func<Routine, bool> due)
        {
            foreach (var r in routines.ToList())
                if (routines.Contains(r) && r.owner.gameObject.live && due(r)) Step(r);
            routines.RemoveAll(r => !r.owner.gameObject.live);
        }

        static void Step(Routine r)
        {
            while (r.stack.Count > 0)
            {
                var e = r.stack.Peek();
                if (!e.MoveNext()) { r.stack.Pop(); continue; }
                if (e.Current is IEnumerator nested) { r.stack.Push(nested); continue; }
                r.wait = e.Current is WaitForSeconds w ? Time.time + w.seconds : e.Current;
                r.frame = frame;
                return;
            }
            routines.Remove(r);
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        List<Action> listeners = new();
        public void AddListener(Action call) => listeners.Add(call);
        public void Invoke() { foreach (var call in listeners.ToList()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour { public Sprite sprite; public float fillAmount; }
    public class Text : Behaviour { public string text; }
    public class RawImage : Behaviour { public Texture2D texture; }
    public class Button : Behaviour { public Events.UnityEvent onClick = new(); }
}
