// Stand-in for the Unity engine (UnityEngine): its value types, settings, assets, audio, input,
// scenes and the Android bridge, only as far as the game's scripts call them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => default;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => default;
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        // As in Unity, vectors less than 1e-5 apart count as equal.
        public static bool operator ==(Vector3 a, Vector3 b) => Distance(a, b) < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public override string ToString() => $"({x:0.#}, {y:0.#}, {z:0.#})";

        public static float Distance(Vector3 a, Vector3 b)
        {
            var d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    // Rotation is not modelled: every rotation is the identity.
    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    public static class Time
    {
        public static float deltaTime => Host.deltaTime;
        public static float time => Host.frame * Host.deltaTime;
    }

    // Fed by the host; a press or release is seen for one frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        internal static bool down, up;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    // Loads from the Resources folder that the build copies beside the program; null when no such file.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object, new()
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            return Directory.Exists(dir) && Directory.GetFiles(dir, path + ".*").Length > 0 ? new T { name = path } : null;
        }
    }

    public static class Application
    {
        public static int loadedLevel => Host.sceneNames.IndexOf(Host.scene);
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(Host.sceneNames[index]);
        public static void Quit() => Host.running = false;
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    // There is no sound device: the source only keeps its clip, volume and whether it plays.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void PlayOneShot(AudioClip oneShot) => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    // There is no Android device: calls are only recorded, and no login answer comes by itself.
    public class AndroidJavaObject
    {
        public static readonly List<string> calls = new List<string>();
        public void Call(string methodName, params object[] args) => calls.Add(methodName);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject();
    }
}

namespace UnityEngine.SceneManagement
{
    // As in Unity, the scene changes at the end of the frame.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.nextScene = sceneName;
    }
}
