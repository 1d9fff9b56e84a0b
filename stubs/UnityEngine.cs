// Stand-in for the Unity engine (UnityEngine): a plain host that lets the game's scripts run
// outside Unity, with only what they call, plus the player's part (a GameObject and its frames)
// that the example and the tests share. It is not the engine.
using System.Collections;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Every component added to a GameObject, for FindObjectOfType.
        /// </summary>
        internal static List<Object> live = new List<Object>();

        public static T FindObjectOfType<T>() where T : Object
        {
            return live.OfType<T>().FirstOrDefault();
        }
    }

    public class MonoBehaviour : Object
    {
        internal GameObject owner;

        /// <summary>
        /// Runs the coroutine up to its first yield at once; the owner's frames resume it.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            if (coroutine.Step())
            {
                owner.coroutines.Add(coroutine);
            }
        }
    }

    internal class Coroutine
    {
        internal IEnumerator routine;

        /// <summary>
        /// Game seconds left before the coroutine resumes.
        /// </summary>
        internal float wait;

        internal bool Step()
        {
            if (!routine.MoveNext())
            {
                return false;
            }
            wait = routine.Current is WaitForSeconds seconds ? seconds.seconds : 0f;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// The player's part: components are added here (Awake as each is added) and frames run them.
    /// </summary>
    public class GameObject : Object
    {
        private List<MonoBehaviour> components = new List<MonoBehaviour>();

        private int started;

        internal List<Coroutine> coroutines = new List<Coroutine>();

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            component.owner = this;
            components.Add(component);
            live.Add(component);
            Send(component, "Awake", null);
            return component;
        }

        /// <summary>
        /// Calls the method of that name on every component that has one, as Unity's messages do.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour component in components.ToArray())
            {
                Send(component, methodName, value);
            }
        }

        /// <summary>
        /// One frame that lasts the given real seconds: Start for each new component, Update, then the
        /// coroutines whose wait is over. Returns false once Application.Quit has ended the frames.
        /// </summary>
        public bool Frame(float seconds)
        {
            foreach (Coroutine coroutine in coroutines)
            {
                coroutine.wait -= seconds * Time.timeScale;
            }
            while (started < components.Count)
            {
                Send(components[started++], "Start", null);
            }
            SendMessage("Update");
            Input.keysUp.Clear();
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.wait <= 0f && !coroutine.Step())
                {
                    coroutines.Remove(coroutine);
                }
            }
            if (Application.quitting)
            {
                SendMessage("OnApplicationQuit");
                return false;
            }
            return true;
        }

        private static void Send(MonoBehaviour component, string methodName, object value)
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
                method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads the asset of that name shipped in the game's Resources folder: a JSON file whose
        /// m_Script names the ScriptableObject class and whose other members are its fields.
        /// </summary>
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            using JsonDocument asset = JsonDocument.Parse(File.ReadAllText(file));
            string script = asset.RootElement.GetProperty("m_Script").GetString();
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(script)).First(found => found != null);
            Object instance = (Object)Activator.CreateInstance(type, true);
            JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
            foreach (JsonProperty property in asset.RootElement.EnumerateObject())
            {
                FieldInfo field = type.GetField(property.Name);
                if (field != null)
                {
                    field.SetValue(instance, property.Value.Deserialize(field.FieldType, options));
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// The player's saved preferences; Save writes them to a file beside the program, which the
    /// next process reads back.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");

        private static Dictionary<string, int> values = File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(path))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer,
    }

    public static class Application
    {
        /// <summary>
        /// Set by the host: the player's platform.
        /// </summary>
        public static RuntimePlatform platform;

        internal static bool quitting;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitting = true;
        }
    }

    public enum KeyCode
    {
        Escape,
    }

    public static class Input
    {
        /// <summary>
        /// Keys released in this frame, set by the host; cleared after Update.
        /// </summary>
        public static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        public static bool GetKeyUp(KeyCode key)
        {
            return keysUp.Contains(key);
        }
    }

    public class Texture2D : Object
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    public class ExecuteInEditModeAttribute : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
    }
}
