// Stand-in for the Unity engine (not the engine itself): time, input, screen, application, log,
// cursor, camera, immediate-mode GUI, events, textures and line renderers, as Assets calls them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { None, Tab, Return, KeypadEnter }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>The host presses a key for the coming frame.</summary>
        public static void Press(KeyCode key) { held.Add(key); down.Add(key); }
        /// <summary>
        /// Held keys are cleared along with pressed ones at each frame's end, so GetKey is true for
        /// one frame only, while Unity's stays true as long as the key is down.
        /// </summary>
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        internal static void EndFrame() { held.Clear(); down.Clear(); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static string dataPath { get; set; } = ".";
        public static int targetFrameRate { get; set; }
        /// <summary>The addresses opened, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("[url] " + url);
        }

        public static void Quit() => Engine.Quit();

        internal static void Log(string message, string stackTrace, LogType type)
        {
            Console.WriteLine((type == LogType.Log ? "[log] " : "[error] ") + message);
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message?.ToString() ?? "Null", string.Empty, LogType.Log);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogError(object message) => Application.Log(message?.ToString() ?? "Null", string.Empty, LogType.Error);
        public static void LogException(Exception e) => Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace ?? string.Empty, LogType.Exception);
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        /// <summary>
        /// Does nothing, where Unity changes the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    /// <summary>A camera that maps world to screen one to one.</summary>
    public class Camera
    {
        public static Camera main { get; } = new Camera();
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    /// <summary>
    /// Immediate-mode GUI: a button reports a click that the host delivered inside its rect; a text
    /// area keeps its text so that the host can print what was drawn in the last frame.
    /// </summary>
    public static class GUI
    {
        public class Drawn { public Rect Rect; public string Text; public bool IsButton; }
        private static List<Drawn> drawing = new List<Drawn>();
        public static IReadOnlyList<Drawn> LastFrame { get; private set; } = new List<Drawn>();
        private static Vector2? click;

        public static void Click(Vector2 point) { click = point; }

        public static bool Button(Rect rect, string text)
        {
            drawing.Add(new Drawn { Rect = rect, Text = text, IsButton = true });
            if (click.HasValue && rect.Contains(click.Value)) { click = null; return true; }
            return false;
        }

        public static string TextArea(Rect rect, string text)
        {
            drawing.Add(new Drawn { Rect = rect, Text = text });
            // Always returns the text it was given, where Unity's returns what the user typed.
            return text;
        }

        internal static void BeginFrame() { drawing = new List<Drawn>(); }
        internal static void EndFrame() { LastFrame = drawing; click = null; }
    }

    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToList()) l(arg0); }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Decodes PNG or JPEG bytes (StbImageSharp) and takes on the image's size.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                // Only the size is kept, and the decoded pixels are dropped, while Unity loads
                // them into the texture.
                var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override string ToString() => $"{width}x{height}";
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are ignored, where Unity cuts the sprite from that rect around that
        /// pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
        public override string ToString() => texture?.ToString() ?? "none";
    }

    public class Material
    {
        public readonly Dictionary<string, Color> Colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color color) { Colors[name] = color; }
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    /// <summary>Keeps the positions it is given.</summary>
    public class LineRenderer : Renderer
    {
        public Vector3[] Positions = new Vector3[0];
        public int positionCount => Positions.Length;
        public void SetVertexCount(int count) { Array.Resize(ref Positions, count); }
        public void SetPosition(int index, Vector3 position) { Positions[index] = position; }
        public void SetPositions(Vector3[] positions) { Positions = (Vector3[])positions.Clone(); }
    }
}
