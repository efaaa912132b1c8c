// Stand-in for the Unity engine's player loop, scenes, prefabs and console; the members the
// example needs to play the editor's part (register scenes and prefabs, run or step frames, feed
// console commands) are this stand-in's own.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class Prefab { public Func<GameObject> build; public GameObject template; }

        public const float FrameTime = 1f / 60f;
        public static TextWriter output = Console.Out;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool buildingTemplate, quit;
        internal static int frame;
        internal static float realtime;
        internal static string activeScene = "";
        static int _building;
        static readonly List<Component> _pending = new List<Component>();
        static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> _destroys = new List<KeyValuePair<Object, float>>();
        static readonly HashSet<Object> _dying = new HashSet<Object>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static string _firstScene, _sceneRequest;
        static Action _afterLoad;
        internal static readonly Dictionary<string, Prefab> prefabs = new Dictionary<string, Prefab>();
        static readonly Queue<string> _commands = new Queue<string>();
        static float _waitUntil;
        static readonly ConcurrentQueue<Action> _mainThread = new ConcurrentQueue<Action>();

        public static void RegisterScene(string name, Action build)
        {
            if (_firstScene == null) _firstScene = name;
            _scenes[name] = build;
        }

        public static GameObject RegisterPrefab(string path, Func<GameObject> build)
        {
            buildingTemplate = true;
            try
            {
                var prefab = new Prefab { build = build, template = build() };
                prefab.template._prefab = prefab;
                prefabs[path] = prefab;
                return prefab.template;
            }
            finally { buildingTemplate = false; }
        }

        public static void AddLayer(int index, string name) { LayerMask.names[index] = name; }

        /// <summary>Loads the first registered scene.</summary>
        public static void Start() { LoadScene(_firstScene, null); }

        /// <summary>Runs frames at the pace of the clock, one console command a frame, until quit or the end of the input.</summary>
        public static void Run(TextReader input)
        {
            bool ended = false;
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) lock (_commands) _commands.Enqueue(line);
                ended = true;
            }) { IsBackground = true };
            reader.Start();
            Start();
            var clock = System.Diagnostics.Stopwatch.StartNew();
            double next = 0;
            while (!quit)
            {
                bool idle;
                lock (_commands) idle = _commands.Count == 0 && realtime >= _waitUntil;
                if (idle && ended) break;
                Step();
                next += FrameTime;
                double ahead = next - clock.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
                else if (ahead < -0.5) next = clock.Elapsed.TotalSeconds;
            }
            DestroyAll();
            output.Flush();
        }

        /// <summary>For tests: runs a console command, stepping frames until it is done.</summary>
        public static void Command(string line)
        {
            lock (_commands) _commands.Enqueue(line);
            do Step(); while (!quit && (_commands.Count > 0 || realtime < _waitUntil));
        }

        /// <summary>For tests: ends everything that runs and forgets scenes and prefabs.</summary>
        public static void Reset()
        {
            DestroyAll();
            Networking.NetworkManager.ResetAll();
            _scenes.Clear(); prefabs.Clear(); _firstScene = _sceneRequest = null;
            _commands.Clear(); _coroutines.Clear(); _destroys.Clear(); _pending.Clear(); _behaviours.Clear();
            Input.Clear(); GUI.Clear();
            quit = false; frame = 0; realtime = _waitUntil = 0; _building = 0;
            Time.time = 0; Time.timeScale = 1; Time.deltaTime = 0;
            SceneManager.sceneLoaded = null;
        }

        internal static void Post(Action action) { _mainThread.Enqueue(action); }

        public static void Step(int frames = 1)
        {
            for (int f = 0; f < frames && !quit; f++) Frame();
        }

        static void Frame()
        {
            frame++;
            realtime += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.NextFrame();
            if (realtime >= _waitUntil)
            {
                string line = null;
                lock (_commands) if (_commands.Count > 0) line = _commands.Dequeue();
                if (line != null) RunCommand(line);
            }
            Action action;
            while (_mainThread.TryDequeue(out action)) Guard(action);
            foreach (var b in _behaviours.ToArray())
                if (!b._started && Live(b)) { b._started = true; Send(b, "Start"); }
            if (Time.timeScale > 0) Physics.Simulate(Time.deltaTime);
            foreach (var b in _behaviours.ToArray()) if (b._started && Live(b)) Send(b, "Update");
            foreach (var c in _coroutines.ToArray()) if (!c.stopped && Ready(c)) Advance(c);
            _coroutines.RemoveAll(c => c.stopped);
            foreach (var b in _behaviours.ToArray()) if (b._started && Live(b)) Send(b, "LateUpdate");
            GUI.BeginFrame();
            foreach (var b in _behaviours.ToArray()) if (b._started && Live(b)) Send(b, "OnGUI");
            GUI.EndFrame();
            foreach (var d in _destroys.ToArray())
                if (d.Value <= Time.time) { _destroys.Remove(d); DestroyNow(d.Key); }
            if (_sceneRequest != null) { string s = _sceneRequest; _sceneRequest = null; DoLoadScene(s); }
        }

        static bool Live(Behaviour b) { return b && b.enabled && b._awoken && b.gameObject.activeInHierarchy; }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError((e is TargetInvocationException ? e.InnerException : e).ToString()); }
        }

        // ----- scenes -----
        /// <summary>Loads at the end of this frame (at once before the first), then runs <paramref name="after"/>.</summary>
        internal static void LoadScene(string name, Action after)
        {
            _sceneRequest = name;
            _afterLoad = after;
            if (frame == 0) { _sceneRequest = null; DoLoadScene(name); }
        }

        static void DoLoadScene(string name)
        {
            Action build;
            if (!_scenes.TryGetValue(name, out build)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
            foreach (var go in objects.ToArray())
                if (go && go.transform.parent == null && !go._keep) DestroyNow(go);
            _destroys.RemoveAll(d => !d.Key);
            activeScene = name;
            Build(() => { build(); return null; });
            if (SceneManager.sceneLoaded != null) SceneManager.sceneLoaded(new Scene { name = name }, LoadSceneMode.Single);
            Action after = _afterLoad;
            _afterLoad = null;
            if (after != null) Guard(after);
        }

        static GameObject Build(Func<GameObject> build)
        {
            _building++;
            GameObject go;
            try { go = build(); }
            finally { _building--; }
            if (_building == 0)
            {
                var pending = _pending.ToArray();
                _pending.Clear();
                foreach (var c in pending) if (c && c.gameObject.activeInHierarchy) Awaken(c);
            }
            return go;
        }

        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, bool place)
        {
            if (original._prefab == null) throw new ArgumentException("Instantiate: '" + original.name + "' is not a registered prefab");
            return Build(() =>
            {
                GameObject go = original._prefab.build();
                if (place) { go.transform.position = position; go.transform.rotation = rotation; }
                return go;
            });
        }

        // ----- components and messages -----
        internal static void Added(Component c)
        {
            if (c.gameObject._template) return;
            if (c is Behaviour) _behaviours.Add((Behaviour)c);
            if (_building > 0) _pending.Add(c);
            else if (c.gameObject.activeInHierarchy) Awaken(c);
        }

        static void Awaken(Component c)
        {
            var b = c as Behaviour;
            if (b == null || b._awoken) return;
            b._awoken = true;
            Send(b, "Awake");
            if (b && b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.GetComponentsInChildren<Behaviour>())
                if (!c._awoken) Awaken(c);
                else if (c.enabled) Send(c, "OnEnable");
        }

        internal static void Deactivate(GameObject go)
        {
            var all = new List<Behaviour>();
            Collect(go, all);
            foreach (var b in all)
            {
                StopCoroutines(co => co.owner == b);
                if (b._awoken && b.enabled) Send(b, "OnDisable");
            }
        }

        static void Collect(GameObject go, List<Behaviour> list)
        {
            list.AddRange(go._components.OfType<Behaviour>());
            foreach (Transform t in go.transform._children) Collect(t.gameObject, list);
        }

        static readonly Dictionary<Tuple<Type, string>, MethodInfo> _methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

        /// <summary>Calls a message by name at any access level; false when the object has none.</summary>
        internal static bool Send(Component c, string message, params object[] args)
        {
            var key = Tuple.Create(c.GetType(), message);
            MethodInfo m;
            if (!_methods.TryGetValue(key, out m))
            {
                for (Type t = c.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == message && mi.GetParameters().Length <= args.Length);
                _methods[key] = m;
            }
            if (m == null) return false;
            var call = args.Take(m.GetParameters().Length).ToArray();
            Guard(() => m.Invoke(c, call));
            return true;
        }

        // ----- coroutines -----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var c in _coroutines) if (match(c)) c.stopped = true;
        }

        /// <summary>A coroutine resumes in a later frame than the one it yielded in.</summary>
        static bool Ready(Coroutine c)
        {
            if (!c.owner) { c.stopped = true; return false; }
            if (frame < c.resumeFrame) return false;
            object w = c.waitingFor;
            if (w is WaitForSeconds) return Time.time >= c.resumeTime;
            if (w is WaitForSecondsRealtime) return realtime >= c.resumeTime;
            if (w is WaitWhile) return !((WaitWhile)w).predicate();
            if (w is Coroutine) return ((Coroutine)w).stopped;
            return true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.stopped)
            {
                IEnumerator top = c.stack.Peek();
                bool more = false;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
                if (c.stopped) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.stopped = true; return; }
                    continue;
                }
                object y = top.Current;
                c.waitingFor = y;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                if (y is WaitWhile && !((WaitWhile)y).predicate()) continue;
                if (y is WaitForSeconds) c.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
                if (y is WaitForSecondsRealtime) c.resumeTime = realtime + ((WaitForSecondsRealtime)y).seconds;
                c.resumeFrame = frame + 1;
                return;
            }
        }

        // ----- destroying -----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is GameObject && ((GameObject)obj)._template || obj is Component && ((Component)obj).gameObject._template) return;
            _destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (!obj || !_dying.Add(obj)) return;
            try
            {
                var go = obj as GameObject;
                if (go != null)
                {
                    foreach (Transform child in go.transform._children.ToArray()) DestroyNow(child.gameObject);
                    foreach (var c in go._components.ToArray()) DestroyNow(c);
                    if (go.transform.parent != null) go.transform.parent._children.Remove(go.transform);
                    objects.Remove(go);
                }
                else
                {
                    var c = (Component)obj;
                    var b = c as Behaviour;
                    if (b != null && b._awoken)
                    {
                        if (b.enabled && c.gameObject.activeInHierarchy) Send(b, "OnDisable");
                        Send(b, "OnDestroy");
                    }
                    StopCoroutines(co => co.owner == c);
                    c.gameObject._components.Remove(c);
                    if (b != null) _behaviours.Remove(b);
                }
                obj._destroyed = true;
            }
            finally { _dying.Remove(obj); }
        }

        static void DestroyAll()
        {
            foreach (var go in objects.ToArray()) if (go && go.transform.parent == null) DestroyNow(go);
        }

        // ----- console -----
        static void RunCommand(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            string rest = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                switch (words[0])
                {
                    case "key": Input.Press(ParseKey(rest), false); break;
                    case "release": Input.Release(ParseKey(rest)); break;
                    case "tap": Input.Press(ParseKey(rest), true); break;
                    case "mouse":
                        string[] xy = rest.Split(' ');
                        Input.mousePosition = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
                        break;
                    case "scroll": Input.scroll = float.Parse(rest, CultureInfo.InvariantCulture); break;
                    case "click": UI.Button.Click(rest); break;
                    case "type":
                        string[] nt = rest.Split(new[] { ' ' }, 2);
                        UI.InputField.Type(nt[0], nt.Length > 1 ? nt[1] : "");
                        break;
                    case "toggle": UI.Toggle.Flip(rest); break;
                    case "wait": _waitUntil = realtime + float.Parse(rest, CultureInfo.InvariantCulture); break;
                    case "show": Show(); break;
                    case "quit": Application.Quit(); break;
                    default: Debug.LogError("unknown command '" + words[0] + "'"); break;
                }
            }
            catch (FormatException) { Debug.LogError("bad value in '" + line + "'"); }
        }

        static KeyCode ParseKey(string name)
        {
            KeyCode k;
            if (!Enum.TryParse(name, out k)) throw new FormatException();
            return k;
        }

        /// <summary>The renderer's stand-in: what each active object shows, then the IMGUI controls of the last frame.</summary>
        static void Show()
        {
            output.WriteLine("--- scene " + activeScene + ", time " + Time.time.ToString("F2", CultureInfo.InvariantCulture) + (Time.timeScale == 0 ? " (paused)" : ""));
            foreach (var go in objects.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                var t = go.transform;
                string s = go.name + " " + t.position + (t.lossyScale != Vector3.one ? " scale " + t.lossyScale : "");
                foreach (var c in go._components)
                {
                    string what = Shows(c);
                    if (what != null) s += " | " + what;
                }
                output.WriteLine(s);
            }
            foreach (string control in GUI.lastFrame) output.WriteLine("GUI " + control);
        }

        static string Shows(Component c)
        {
            if (c is UI.Text) return "Text \"" + ((UI.Text)c).text + "\"";
            if (c is UI.Slider) return "Slider " + F(((UI.Slider)c).value) + "/" + F(((UI.Slider)c).maxValue);
            if (c is UI.Image) return "Image alpha " + F(((UI.Image)c).color.a) + (((UI.Image)c).enabled ? "" : " (disabled)");
            if (c is UI.Toggle) return "Toggle " + (((UI.Toggle)c).isOn ? "on" : "off");
            if (c is UI.InputField) return "InputField \"" + ((UI.InputField)c).text + "\"";
            if (c is UI.Button) return "Button" + (((UI.Button)c).enabled ? "" : " (disabled)");
            if (c is Light) return "Light " + F(((Light)c).intensity) + " " + ((Light)c).color;
            if (c is Renderer && ((Renderer)c).enabled && ((Renderer)c)._material != null) return "colour " + ((Renderer)c)._material.color;
            return null;
        }

        static string F(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
    }
}
