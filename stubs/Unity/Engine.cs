// Stand-in for the Unity engine (not Unity itself): GameObjects and their components,
// the frame loop with its coroutines, Application, SystemInfo, Debug and JsonUtility.
// Only the members that src/ calls, plus FrameLoop and the setters that let the host play Unity's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Component
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class GameObject
    {
        internal readonly List<Component> components = new List<Component>();

        public string name;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name = "GameObject") { this.name = name; }

        /// <summary>
        /// Unlike Unity, adding a component calls no Awake or OnEnable here; FrameLoop later calls
        /// only Start, and never Update.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Only flips the flag; Unity would also stop the coroutines of the object's behaviours on
        /// deactivation.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }
    }

    public class MonoBehaviour : Component
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            coroutines.Add(coroutine);
            coroutine.Step(); // Unity runs a coroutine up to its first yield at once
            return coroutine;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        DateTime waitUntil;

        internal Coroutine(IEnumerator routine) { stack.Push(routine); }

        internal bool Finished => stack.Count == 0;

        // Resumes the coroutine when what it waits for is over, up to its next yield
        internal void Step()
        {
            if (waitingFor is WaitForSeconds && DateTime.UtcNow < waitUntil) return;
            if (waitingFor is AsyncOperation operation && !operation.isDone) return;
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext()) { stack.Pop(); continue; }
                    if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                    waitingFor = top.Current;
                    // Wall-clock wait, whereas Unity's WaitForSeconds follows scaled game time.
                    if (waitingFor is WaitForSeconds wait) waitUntil = DateTime.UtcNow.AddSeconds(wait.seconds);
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                stack.Clear();
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        readonly Func<bool> done;
        internal AsyncOperation(Func<bool> done) { this.done = done; }
        public bool isDone => done();
    }

    /// <summary>Not Unity's API: the host's side of the engine. Calls each MonoBehaviour's Start once,
    /// then advances the coroutines frame by frame until Application.Quit.</summary>
    public class FrameLoop
    {
        readonly GameObject[] objects;

        public FrameLoop(params GameObject[] objects)
        {
            this.objects = objects;
            Application.quitCalled = false;
        }

        // One frame; false once Application.Quit has been called
        public bool Frame()
        {
            foreach (var behaviour in objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    try { behaviour.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(behaviour, null); }
                    catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
                }
                foreach (var coroutine in behaviour.coroutines.ToArray()) coroutine.Step();
                behaviour.coroutines.RemoveAll(c => c.Finished);
            }
            System.Threading.Thread.Sleep(10);
            return !Application.quitCalled;
        }

        // Frames until the condition holds, Application.Quit or the timeout; tells whether the condition holds
        public bool RunUntil(Func<bool> condition, double seconds = 20)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && Frame() && DateTime.UtcNow < end) { }
            return condition();
        }
    }

    public static class Application
    {
        static string persistent, data;

        public static string companyName { get; set; } = "DefaultCompany";
        public static string productName { get; set; } = "Kairos_Launcher";
        public static bool quitCalled { get; internal set; } // not Unity's: tells the host that Quit was called

        // As Unity lays it out on Linux: ~/.config/unity3d/<company>/<product>
        public static string persistentDataPath
        {
            get => persistent ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", companyName, productName);
            set => persistent = value;
        }

        // As Unity lays it out: <player>_Data beside the player, <bundle>/Contents on macOS (the bundle as the MacOS build names it)
        public static string dataPath
        {
            get => data ?? (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX
                ? System.IO.Path.Combine(AppContext.BaseDirectory, "Kairos_Launcher_MacOS.app", "Contents")
                : System.IO.Path.Combine(AppContext.BaseDirectory, productName + "_Data"));
            set => data = value;
        }

        /// <summary>
        /// Unity ends the player here; this only raises the flag.
        /// </summary>
        public static void Quit() { quitCalled = true; }
    }

    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class SystemInfo
    {
        // UNITY_OS_FAMILY=MacOSX|Windows|Linux makes the stand-in report another OS than this machine's
        public static OperatingSystemFamily operatingSystemFamily =>
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_OS_FAMILY"), out OperatingSystemFamily family) ? family
            : RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? OperatingSystemFamily.Windows
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? OperatingSystemFamily.MacOSX
            : RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? OperatingSystemFamily.Linux
            : OperatingSystemFamily.Other;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft reads dictionaries and properties, which Unity's JsonUtility does not.
        /// </summary>
        public static T FromJson<T>(string json) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
    }

    public readonly record struct Color(float r, float g, float b, float a)
    {
        public static Color green => new Color(0, 1, 0, 1);
        public static Color red => new Color(1, 0, 0, 1);
    }

    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}
