// Part of the stand-in for the Unity engine: the player loop and the seams that the host program drives (WaitForSecondsRealtime waits on unscaled time, for the modals that wait while the time scale is zero).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What Unity itself does: keeps the objects, calls the scripts' messages, runs coroutines,
    /// loads the scenes that the host registered and builds its prefabs.
    /// </summary>
    public static class EngineHost
    {
        static readonly object logLock = new object();
        static TextWriter log = Console.Out;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static string pendingScene;
        static int deferLifecycle;
        internal static int buildingAsset;

        /// <summary>The scene loaded last.</summary>
        public static string ActiveScene { get; private set; }

        #region Set-up

        /// <summary>Forgets every object, scene and prefab; sets the data folder and where log lines go.</summary>
        public static void Init(string persistentDataPath, TextWriter logWriter)
        {
            foreach (GameObject go in objects.ToList())
            {
                go.destroyed = true;
            }
            objects.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            prefabBuilders.Clear();
            prefabs.Clear();
            Resources.placeholders.Clear();
            GUI.BeginPass();
            GUI.EndPass();
            pendingScene = null;
            ActiveScene = null;
            deferLifecycle = 0;
            buildingAsset = 0;
            Time.time = Time.unscaledTime = Time.deltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Directory.CreateDirectory(persistentDataPath);
            Application.persistentDataPath = persistentDataPath;
            log = logWriter;
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>The prefab is built once, on its first Resources.Load, as a template outside any scene.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path.Replace('\\', '/')] = build; }

        /// <summary>Calls every static method marked [RuntimeInitializeOnLoadMethod].</summary>
        public static void RunStartupMethods(params Assembly[] assemblies)
        {
            // Only runs when the host calls it, for every static method with the attribute in the
            // given assemblies. Unity instead calls such methods by itself at load, at the point
            // that the attribute's load type picks.
            foreach (Type type in assemblies.SelectMany(a => a.GetTypes()))
            {
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                    {
                        Call(() => m.Invoke(null, null));
                    }
                }
            }
        }

        internal static void WriteLog(string line)
        {
            lock (logLock)
            {
                log.WriteLine(line);
                log.Flush();
            }
        }

        #endregion

        #region Scenes and prefabs

        /// <summary>Loads a scene now: unloads all but DontDestroyOnLoad objects, then builds the named scene.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError(string.Format("Scene '{0}' couldn't be loaded because it has not been added to the build settings.", name));
                return;
            }
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.dontDestroyOnLoad).ToList())
            {
                DestroyNow(go);
            }
            ActiveScene = name;
            List<GameObject> before = objects.ToList();
            using (DeferLifecycle())
            {
                Call(build);
                foreach (GameObject go in objects.Except(before).Where(o => o.transform.parent == null).ToList())
                {
                    FillSceneData(go);
                }
            }
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList())
            {
                Refresh(go);
            }
        }

        internal static void RequestSceneLoad(string name) { pendingScene = name; }

        internal static bool TryGetPrefab(string path, out GameObject prefab)
        {
            if (!prefabs.TryGetValue(path, out prefab) && prefabBuilders.TryGetValue(path, out Func<GameObject> build))
            {
                prefab = BuildAsset(() =>
                {
                    GameObject root = build();
                    FillSceneData(root);
                    return root;
                });
                prefabs[path] = prefab;
            }
            return prefab != null;
        }

        /// <summary>Objects made here are assets: outside any scene, never awake.</summary>
        internal static GameObject BuildAsset(Func<GameObject> build)
        {
            buildingAsset++;
            try
            {
                return build();
            }
            finally
            {
                buildingAsset--;
            }
        }

        /// <summary>
        /// Scene data: every public or [SerializeField] field of the scripts under root whose type is a
        /// GameObject or a component from outside the game's own assembly, still empty, gets a blank
        /// child object named after the field (carrying a component of the field's type).
        /// </summary>
        public static void FillSceneData(GameObject root)
        {
            foreach (Component script in root.GetComponentsInChildren(typeof(MonoBehaviour), true).Where(c => c.GetType().Assembly != typeof(EngineHost).Assembly))
            {
                for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Type ft = f.FieldType;
                        bool engineType = ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft.Assembly != script.GetType().Assembly;
                        if (!engineType || f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || (Object)f.GetValue(script) != null)
                        {
                            continue;
                        }
                        GameObject child = new GameObject(f.Name);
                        child.transform.SetParent(script.transform, false);
                        f.SetValue(script, ft == typeof(GameObject) ? (object)child : child.AddComponentOnly(ft));
                    }
                }
            }
        }

        #endregion

        #region Objects

        internal static void Register(GameObject go)
        {
            if (!go.isAsset)
            {
                objects.Add(go);
            }
        }

        /// <summary>The live objects of the scene (and the DontDestroyOnLoad ones), in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects() { return objects.ToList(); }

        /// <summary>The enabled scripts on active objects, in creation order.</summary>
        public static List<MonoBehaviour> ActiveBehaviours()
        {
            return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(mb => mb.enabled && !mb.destroyed).ToList();
        }

        internal static IDisposable DeferLifecycle()
        {
            deferLifecycle++;
            return new Scope(() => deferLifecycle--);
        }

        sealed class Scope : IDisposable
        {
            readonly Action end;
            public Scope(Action end) { this.end = end; }
            public void Dispose() { end(); }
        }

        /// <summary>Runs Awake, OnEnable and OnDisable that activity and enabled states now call for, under go.</summary>
        internal static void Refresh(GameObject go)
        {
            if (go.isAsset || go.destroyed || deferLifecycle > 0)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (active && !mb.awoken && !mb.destroyed)
                {
                    mb.awoken = true;
                    Message(mb, "Awake", null);
                }
                bool enable = active && mb.enabledValue && !mb.destroyed && !go.destroyed;
                if (enable && !mb.enableNotified)
                {
                    mb.enableNotified = true;
                    Message(mb, "OnEnable", null);
                    if (!mb.startQueued)
                    {
                        mb.startQueued = true;
                        pendingStart.Add(mb);
                    }
                }
                else if (!enable && mb.enableNotified)
                {
                    mb.enableNotified = false;
                    Message(mb, "OnDisable", null);
                }
                if (!active)
                {
                    StopCoroutines(mb, null);
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.Skip(1).Reverse().ToList())
                {
                    DestroyNow(c);
                }
                go.transform.Unparent();
                go.destroyed = go.transform.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c && !(obj is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.enableNotified)
                    {
                        mb.enableNotified = false;
                        Message(mb, "OnDisable", null);
                    }
                    StopCoroutines(mb, null);
                    if (mb.awoken)
                    {
                        Message(mb, "OnDestroy", null);
                    }
                }
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        #endregion

        #region Messages

        /// <summary>Calls a method of the script by name (any visibility, no parameter or one); false when there is none.
        /// A method that returns IEnumerator runs as a coroutine.</summary>
        internal static bool Message(MonoBehaviour mb, string name, object value)
        {
            object result = Invoke(mb, name, value, out bool found);
            if (result is IEnumerator routine)
            {
                StartCoroutine(mb, routine, null);
            }
            return found;
        }

        internal static object Invoke(MonoBehaviour mb, string name, object value, out bool found)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, value);
            found = m != null;
            if (m == null)
            {
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static MethodInfo FindMethod(Type type, string name, object value)
        {
            string key = type.FullName + ":" + name + ":" + (value == null ? "" : value.GetType().FullName);
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name).ToArray();
                    MethodInfo zero = candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
                    MethodInfo one = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
                    found = value == null ? zero ?? one : one ?? zero;
                }
                methods[key] = found;
            }
            return found;
        }

        static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the the game object '{0}' is inactive!", owner.name));
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && (methodName == null || c.methodName == methodName)).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        /// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    c.stack.Clear();
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    if (c.stack.Count > 0)
                    {
                        c.stack.Pop();
                    }
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        coroutines.Remove(c);
                        foreach (Coroutine waiting in coroutines.Where(w => w.waitingFor == c).ToList())
                        {
                            Step(waiting);
                        }
                        return;
                    }
                    continue;
                }
                object wait = top.Current;
                if (wait is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingFor = wait;
                c.waitFrame = Time.frameCount;
                if (wait is WaitForSeconds seconds)
                {
                    c.resumeTime = Time.time + seconds.seconds;
                }
                if (wait is WaitForSecondsRealtime realtime)
                {
                    c.resumeTime = Time.unscaledTime + realtime.seconds;
                }
                return;
            }
        }

        static bool Ready(Coroutine c, bool fixedStep)
        {
            object wait = c.waitingFor;
            if (fixedStep != wait is WaitForFixedUpdate || wait is WaitForEndOfFrame || Time.frameCount <= c.waitFrame)
            {
                return false;
            }
            switch (wait)
            {
                case WaitForSeconds _: return Time.time >= c.resumeTime;
                case WaitForSecondsRealtime _: return Time.unscaledTime >= c.resumeTime;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && ready(c))
                {
                    Step(c);
                }
            }
        }

        #endregion

        #region Player loop

        /// <summary>One frame of deltaSeconds of real time.</summary>
        public static void Frame(float deltaSeconds)
        {
            Input.BeginFrame();
            Time.frameCount++;
            Time.unscaledTime += deltaSeconds;
            // Unlike Unity, deltaTime is not capped by a maximum delta time. For example, a step
            // of 2 seconds at time scale 0.5 gives a deltaTime of 1.
            Time.deltaTime = deltaSeconds * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour mb in pendingStart.ToList())
            {
                pendingStart.Remove(mb);
                if (!mb.destroyed && mb.isActiveAndEnabled)
                {
                    Message(mb, "Start", null);
                }
                else
                {
                    mb.startQueued = false;
                }
            }

            // FixedUpdate and the WaitForFixedUpdate coroutines run exactly once per Frame,
            // whatever deltaSeconds is. Unity runs them zero or more times per frame, at a fixed
            // timestep.
            SendToAll("FixedUpdate");
            RunCoroutines(c => Ready(c, true));
            SendToAll("Update");
            RunCoroutines(c => Ready(c, false));
            SendToAll("LateUpdate");
            // Trigger messages are sent here, after LateUpdate. Unity sends them in its physics
            // step, which comes before Update.
            Physics.StepTriggers();

            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }

            GUI.BeginPass();
            // OnGUI is sent once per frame, as a single pass that GuiLines reads back. Unity may
            // call OnGUI several times per frame, once for layout, once for repaint and once per
            // input event.
            SendToAll("OnGUI");
            GUI.EndPass();

            // Unlike the earlier passes, this one also resumes coroutines that yielded
            // WaitForEndOfFrame during this same frame, because the test is frameCount >=
            // waitFrame. For example, a coroutine that yields it during Update in frame 5 resumes
            // here, still in frame 5.
            RunCoroutines(c => c.waitingFor is WaitForEndOfFrame && Time.frameCount >= c.waitFrame);

            foreach (KeyValuePair<Object, float> entry in destroyQueue.Where(e => e.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(entry);
                DestroyNow(entry.Key);
            }
        }

        /// <summary>Sends a message to every enabled script on an active object whose Start has run.</summary>
        static void SendToAll(string name)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours())
            {
                if (!mb.destroyed && mb.isActiveAndEnabled && !pendingStart.Contains(mb) && FindMethod(mb.GetType(), name, null) != null)
                {
                    Message(mb, name, null);
                }
            }
        }

        /// <summary>The last OnGUI pass in text form, one line per label, box, button and text field.</summary>
        public static List<string> GuiLines()
        {
            int field = 0;
            return GUI.lastPass.Select(item =>
            {
                switch (item.kind)
                {
                    case GUI.Kind.Button: return "[" + item.text + "]";
                    case GUI.Kind.TextField: return string.Format("field {0}: {1}", ++field, item.text);
                    case GUI.Kind.PasswordField: return string.Format("field {0}: {1}", ++field, new string('*', item.text.Length));
                    default: return item.text;
                }
            }).Where(line => line.Length > 0).ToList();
        }

        /// <summary>Whether the last OnGUI pass drew a button with this text.</summary>
        public static bool GuiHasButton(string text) { return GUI.lastPass.Any(item => item.kind == GUI.Kind.Button && item.text == text); }

        /// <summary>That button returns true on the next OnGUI pass.</summary>
        public static void GuiClick(string text) { GUI.pendingClick = text; }

        /// <summary>The n-th text field (1-based, in call order) returns this text on the next OnGUI pass.</summary>
        public static void GuiType(int n, string text) { GUI.pendingText[n] = text; }

        /// <summary>As Unity does on quitting: OnApplicationQuit to the scripts, then every object is destroyed and the PlayerPrefs are written.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in ActiveBehaviours())
            {
                Message(mb, "OnApplicationQuit", null);
            }
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            PlayerPrefs.Save();
        }

        #endregion
    }
}
