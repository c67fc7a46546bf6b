// Stand-in for UnityEngine's runtime services and plain components: Time, Input (mouse set by the
// host), Camera (screen and world units are one), Screen, Application, PlayerPrefs (in memory, or
// kept in a file the host names), Debug, WaitForSeconds, assets (TextAsset, Sprite, AudioClip) as
// named placeholders, renderers, Animator (keeps its parameters, plays nothing), AudioSource,
// BoxCollider2D with Physics2D.OverlapPoint, LayerMask and Social (no signed-in player: every
// ReportScore fails).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static float deltaTime { get; set; }
    }

    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];

        /// <summary>Host side: presses or releases a button; the next frame sees the change.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !held[button]) down[button] = true;
            if (!pressed && held[button]) up[button] = true;
            held[button] = pressed;
        }

        internal static void EndFrame()
        {
            Array.Clear(down);
            Array.Clear(up);
        }

        internal static void Reset()
        {
            EndFrame();
            Array.Clear(held);
            mousePosition = Vector3.zero;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main { get; } = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Screen
    {
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }

    public static class Application
    {
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        internal static void DeleteAll() => values.Clear();

        // The file Save writes, named by the start program through Load; none keeps the values in
        // memory only.
        static string file;

        /// <summary>Reads the values kept in path, if it exists; Save writes them back there.</summary>
        public static void Load(string path)
        {
            file = path;
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)))
            {
                values[p.Key] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
            }
        }

        public static void Save()
        {
            if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        internal string text { get; }
        public override string ToString() => text;
    }

    /// <summary>Art placeholder: a named sprite with no pixels.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    /// <summary>Sound placeholder: a named clip with no samples.</summary>
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public bool loop;

        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Plays no clips: keeps the last value set for each parameter, which the host's
    /// listing shows.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public IReadOnlyDictionary<string, object> Values => values;

        public void SetBool(string name, bool value) => values[name] = value;
        public void SetInteger(string name, int value) => values[name] = value;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Contains(Vector2 point)
        {
            Vector3 c = transform.position, s = transform.lossyScale;
            return Math.Abs(point.x - c.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(point.y - c.y) <= Math.Abs(size.y * s.y) / 2;
        }
    }

    public static class Physics2D
    {
        /// <summary>The collider on one of the mask's layers at the point; where several are, the
        /// one drawn last (latest in the hierarchy).</summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            Collider2D hit = null;
            foreach (Collider2D c in PlayerLoop.Collect<Collider2D>())
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c is BoxCollider2D box && box.Contains(point)) hit = c;
            }
            return hit;
        }
    }

    /// <summary>Layer names get numbers as they are first asked for; "Default" is 0.</summary>
    public static class LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };

        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }

        public static string LayerToName(int layer) => layer < names.Count ? names[layer] : "";
    }

    /// <summary>The leaderboard service with no signed-in player: every report fails.</summary>
    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback) => callback(false);
    }
}
