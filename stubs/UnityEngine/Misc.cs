// Stand-in for part of the Unity engine: time, input fed by the console, debug log, application,
// JSON, resources, scenes, camera, lights and renderers (printed by `show`, never drawn) and
// audio (each sound that would be heard prints one line).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>(), _tapped = new HashSet<KeyCode>();
        internal static float scroll;
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scroll : 0f; }

        internal static void Press(KeyCode key, bool tap)
        {
            if (_held.Add(key)) _down.Add(key);
            if (tap) _tapped.Add(key);
        }
        internal static void Release(KeyCode key) { if (_held.Remove(key)) _up.Add(key); }

        /// <summary>Ends last frame's presses: taps are released, the wheel stops.</summary>
        internal static void NextFrame()
        {
            _down.Clear(); _up.Clear(); scroll = 0;
            foreach (var k in _tapped) Release(k);
            _tapped.Clear();
        }
        internal static void Clear() { NextFrame(); _held.Clear(); _up.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.output.WriteLine(message); }
        public static void LogWarning(object message) { Engine.output.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Engine.output.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        /// <summary>A folder of this user's; the environment variable UNITY_PERSISTENT_DATA_PATH may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static void Quit() { Engine.quit = true; }
    }

    /// <summary>Public fields (and [SerializeField] ones) of a [Serializable] class; enums as numbers.</summary>
    public static class JsonUtility
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static IEnumerable<FieldInfo> Serialized(Type t)
        {
            return t.GetFields(Fields).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        public static string ToJson(object obj)
        {
            var json = new JsonObject();
            foreach (var f in Serialized(obj.GetType()))
                json[f.Name] = JsonSerializer.SerializeToNode(f.GetValue(obj), f.FieldType);
            return json.ToJsonString();
        }

        public static T FromJson<T>(string json)
        {
            var obj = (T)Activator.CreateInstance(typeof(T), true);
            var node = JsonNode.Parse(json).AsObject();
            foreach (var f in Serialized(typeof(T)))
                if (node.ContainsKey(f.Name)) f.SetValue(obj, node[f.Name].Deserialize(f.FieldType));
            return obj;
        }
    }

    public static class Resources
    {
        public static Object Load(string path) { Engine.Prefab p; return Engine.prefabs.TryGetValue(path, out p) ? p.template : null; }
        public static Object Load(string path, Type systemTypeInstance) { return Load(path); }
    }

    public sealed class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        internal Material _material;
        public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public Color color = Color.white;
    }

    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public DepthTextureMode depthTextureMode;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.objects)
                    if (go && go.activeInHierarchy && go.tag == "MainCamera") { var c = go.GetComponent<Camera>(); if (c) return c; }
                return null;
            }
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }

        /// <summary>A ray from the camera through a screen pixel (60° vertical field of view).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float x = (pos.x / Screen.width * 2 - 1) * tan * Screen.width / Screen.height;
            float y = (pos.y / Screen.height * 2 - 1) * tan;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }
    }

    public class ParticleSystem : Component { }

    public class AudioClip : Object { }

    public class AudioListener : Behaviour { }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute, bypassListenerEffects;
        public float volume = 1;
        bool _paused;

        static void Hear(AudioClip clip) { if (clip != null) Engine.output.WriteLine("Sound: " + clip.name); }

        public void Play() { _paused = false; if (!mute) Hear(clip); }
        public void Pause() { _paused = true; }
        public void UnPause() { _paused = false; }
        public void PlayOneShot(AudioClip clip) { if (!mute && !_paused) Hear(clip); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { Hear(clip); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct Scene { public string name { get; internal set; } }
    public static class SceneManager
    {
        public static UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
    }
}

namespace UnityEngine
{
    public static class PlayerPrefs { }
}
