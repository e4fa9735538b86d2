// Stand-in for the Unity engine (UnityEngine): Application, Input, Debug, Resources, the Android
// locale bridge, Physics2D and the inspector attributes. No device is behind them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "2D_Endless_Exploration");

        public static int targetFrameRate { get; set; }

        public static event Action quitting;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // This stub lets the path be set, unlike Unity, where persistentDataPath is read-only.
            set { dataPath = value; }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only these nine languages are mapped and every other culture gives Unknown,
                // unlike Unity, which reports many more languages.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en": return SystemLanguage.English;
                    case "de": return SystemLanguage.German;
                    case "fr": return SystemLanguage.French;
                    case "es": return SystemLanguage.Spanish;
                    case "it": return SystemLanguage.Italian;
                    case "ru": return SystemLanguage.Russian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "sk": return SystemLanguage.Slovak;
                    case "cs": return SystemLanguage.Czech;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static void Quit()
        {
            // This stub only raises quitting, unlike a Unity player build, where Quit also ends
            // the application.
            quitting?.Invoke();
        }
    }

    public enum SystemLanguage
    {
        Czech, English, French, German, Italian, Portuguese, Russian, Slovak, Spanish, Unknown
    }

    // The device's java.util.Locale: getDefault().toString() gives the current culture as Java writes it.
    public class AndroidJavaObject
    {
        private readonly object target;

        public AndroidJavaObject(object target)
        {
            this.target = target;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            // Any method other than toString gives null here, unlike Unity, which calls the Java
            // method.
            object result = methodName == "toString" ? ((CultureInfo)target).Name.Replace('-', '_') : null;
            return (T)result;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object result = methodName == "getDefault" ? new AndroidJavaObject(CultureInfo.CurrentUICulture) : null;
            return (T)result;
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, LeftShift, LeftControl,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    // A key or mouse button the host presses is down for the next frame only; there is no touch screen.
    public static class Input
    {
        private static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static HashSet<int> pendingButtons = new HashSet<int>();
        private static HashSet<int> buttons = new HashSet<int>();

        public static int touchCount
        {
            get { return 0; }
        }

        public static void Press(KeyCode key)
        {
            pendingKeys.Add(key);
        }

        public static void PressMouseButton(int button)
        {
            pendingButtons.Add(button);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return buttons.Contains(button);
        }

        internal static void nextFrame()
        {
            keys = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();
            buttons = pendingButtons;
            pendingButtons = new HashSet<int>();
        }

        internal static void clear()
        {
            pendingKeys.Clear();
            keys.Clear();
            pendingButtons.Clear();
            buttons.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    // Prefabs are registered by the host; text assets are read from Resources/<path>.txt beside the program.
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

        public static void Register(string path, Object asset)
        {
            registry[path] = asset;
        }

        public static Object Load(string path)
        {
            registry.TryGetValue(path, out Object asset);
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
                return File.Exists(file) ? (T)(Object)new TextAsset(File.ReadAllText(file)) : null;
            }
            return Load(path) as T;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation is finished at once in this stub, while Unity unloads assets
            // asynchronously.
            return new AsyncOperation { isDone = true };
        }
    }

    // No physics is simulated: the flag is kept for the scripts that switch it.
    public static class Physics2D
    {
        public static bool autoSimulation { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute()
        {
        }

        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
