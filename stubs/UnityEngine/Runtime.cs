// Stand-in for the Unity engine: the player's loop, input, settings, logging and downloads.
using System.Collections;
using System.Net;

namespace UnityEngine
{
    /// <summary>
    /// What the player does between frames; the host calls it.
    /// </summary>
    public static class PlayerLoop
    {
        static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
        internal static readonly List<Object> destroyed = new List<Object>();

        internal static void StartCoroutine(IEnumerator routine)
        {
            if (Step(routine)) coroutines.Add(routine);
        }

        static bool Step(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Resumes the coroutines (what they yielded has ended by now), destroys what Destroy
        /// was given and lets go of this frame's keys and touches.
        /// </summary>
        public static void EndOfFrame()
        {
            coroutines.RemoveAll(routine => !Step(routine));
            foreach (var g in destroyed.OfType<GameObject>()) g.DestroyNow();
            destroyed.Clear();
            Input.touches = new Touch[0];
            Input.keysDown.Clear();
        }

        /// <summary>
        /// Drops every object of the loaded scene, before another is loaded.
        /// </summary>
        public static void Unload()
        {
            coroutines.Clear();
            GameObject.all.Clear();
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// The app's version, as the player settings give it.
        /// </summary>
        public static string version = "";

        public static event Action quitting;

        /// <summary>
        /// A console has no browser or store to open the address in, so it is shown.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);

        public static void Quit() => quitting?.Invoke();
    }

    /// <summary>
    /// Kept in a file beside the program, so the values last between starts.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key) => Values.TryGetValue(key, out var value) ? value : 0;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Save() => File.WriteAllLines(path, Values.Select(pair => pair.Key + "=" + pair.Value));
    }

    /// <summary>
    /// The host sets this frame's touches and the keys that went down in it.
    /// </summary>
    public static class Input
    {
        public static bool multiTouchEnabled;
        public static Touch[] touches = new Touch[0];
        public static readonly List<KeyCode> keysDown = new List<KeyCode>();

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public struct Touch
    {
        /// <summary>
        /// In screen pixels from the bottom left.
        /// </summary>
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        Escape = 27
    }

    /// <summary>
    /// A phone's screen, upright.
    /// </summary>
    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogException(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message);
    }

    /// <summary>
    /// Downloads its url (file: or http:) when made; error is null on success.
    /// </summary>
    public class WWW
    {
        public string error;
        public string text = "";

        public WWW(string url)
        {
            try
            {
                text = new WebClient().DownloadString(url);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
