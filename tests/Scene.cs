using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a new process would: no saved data, every static of the game and the
/// stand-ins at its initial value, and what they print captured.
/// </summary>
public abstract class Scene
{
    private StringWriter log = new StringWriter();

    protected GameObject scene;

    protected Scene()
    {
        File.Delete(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json"));
        NewProcess();
        Console.SetOut(log);
        Application.platform = RuntimePlatform.Android;
    }

    /// <summary>
    /// Sets every static field of the game and the stand-ins back to its initial value, running
    /// each static initializer again, as a new process does; saved data stays on disk.
    /// </summary>
    protected static unsafe void NewProcess()
    {
        foreach (Type type in typeof(AdsManager).Assembly.GetTypes().Concat(typeof(GameObject).Assembly.GetTypes()))
        {
            if (type.ContainsGenericParameters)
            {
                continue;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsLiteral && !field.IsInitOnly)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
            if (type.TypeInitializer != null)
            {
                ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
            }
        }
    }

    /// <summary>
    /// The game's first scene, as the example builds it, with its first frame run.
    /// </summary>
    protected void Start(params Action<GameObject>[] before)
    {
        scene = new GameObject();
        foreach (Action<GameObject> add in before)
        {
            add(scene);
        }
        scene.AddComponent<UIManager>();
        scene.AddComponent<AppEventHandler>();
        scene.AddComponent<AdsManager>();
        scene.Frame(1f);
    }

    /// <summary>
    /// Runs frames until a line that begins with the text is printed; returns its frame, counting
    /// the scene's first as 1, or 0 when none is printed within the given frames.
    /// </summary>
    protected int FrameOf(string text, int frames)
    {
        for (int frame = 1; frame <= frames; frame++)
        {
            if (Count(text) > 0)
            {
                return frame;
            }
            scene.Frame(1f);
        }
        return 0;
    }

    /// <summary>
    /// How many printed lines begin with the text.
    /// </summary>
    protected int Count(string text)
    {
        return log.ToString().Split(Environment.NewLine).Count(printed => printed.StartsWith(text));
    }

    protected void ClearLog()
    {
        log.GetStringBuilder().Clear();
    }
}
