// Stand-in for the engine's (Unity 4) player loop, plus a small host API of its own (Engine) that
// the start and the tests use: register level builders, load a level, run frames, reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FixedStep = 0.02f;
        static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static List<GameObject> objects = new List<GameObject>();
        static List<Object> toDestroy = new List<Object>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static int pendingLevel = -1;
        static bool building;
        static float fixedTime;
        internal static bool inFixedUpdate;
        internal static float frameDelta;
        internal static double realTime;

        /// <summary>Where Debug.Log, OpenURL and Quit print; everything printed is kept in Printed too.</summary>
        public static TextWriter Out = Console.Out;
        public static List<string> Printed = new List<string>();
        /// <summary>Script exceptions are printed and the frame goes on, as in the engine; tests may ask for them to be thrown.</summary>
        public static bool ThrowExceptions;
        public static bool QuitRequested;
        public static int LoadedLevel = -1;

        public static void Print(string line)
        {
            Printed.Add(line);
            Out.WriteLine(line);
        }

        public static void RegisterLevel(int index, Action build) { levels[index] = build; }

        /// <summary>Back to a fresh start of the program: no objects, no statics of the scripts, the saved prefs read anew.</summary>
        public static void Reset(string prefsPath)
        {
            objects = new List<GameObject>();
            toDestroy = new List<Object>();
            coroutines = new List<Coroutine>();
            pendingLevel = -1;
            LoadedLevel = -1;
            building = false;
            fixedTime = 0;
            realTime = 0;
            frameDelta = 0;
            QuitRequested = false;
            Printed.Clear();
            Time.timeScale = 1f;
            Input.Clear();
            AudioListener.pause = false;
            AudioListener.volume = 1f;
            Physics.Clear();
            PlayerPrefs.Open(prefsPath);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || assembly.FullName.StartsWith("System") || assembly.FullName.StartsWith("Microsoft")) continue;
                Type[] types;
                try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t == null || !typeof(Object).IsAssignableFrom(t) || t.Namespace == "UnityEngine" || t.ContainsGenericParameters) continue;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
                    // The runtime runs a static constructor once; a new start runs it again.
                    if (t.TypeInitializer != null) unsafe { ((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())(); }
                }
            }
        }

        /// <summary>Loads a level now: what the engine does at the end of the frame that asked for it.</summary>
        public static void LoadLevel(int index)
        {
            Action build;
            if (!levels.TryGetValue(index, out build)) throw new ArgumentException("no level " + index);
            pendingLevel = -1;
            ProcessDestroys();
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go, false);
            coroutines.RemoveAll(c => c.owner.destroyed);
            int first = objects.Count;
            building = true;
            try { build(); }
            finally { building = false; }
            LoadedLevel = index;
            List<GameObject> built = objects.GetRange(first, objects.Count - first);
            foreach (GameObject go in built)
                if (go.transform.parent == null && go.activeInHierarchy) Activate(go);
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy) SendMessage(go, "OnLevelWasLoaded", index);
        }

        internal static void RequestLevel(int index) { pendingLevel = index; }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) RunFrame();
        }

        /// <summary>One frame of 0.02 s: Start, the fixed steps with physics, Update, coroutines, LateUpdate, OnGUI.</summary>
        public static void RunFrame()
        {
            if (pendingLevel >= 0) LoadLevel(pendingLevel);
            float dt = 0.02f;
            realTime += dt;
            frameDelta = dt * Time.timeScale;
            Input.BeginFrame();
            foreach (Component c in Behaviours())
            {
                if (!c.started && c.awoken && IsLive(c))
                {
                    c.started = true;
                    Call(c, "Start", null);
                }
            }
            fixedTime += frameDelta;
            while (fixedTime >= FixedStep - 1e-5f)
            {
                fixedTime -= FixedStep;
                inFixedUpdate = true;
                try { Broadcast("FixedUpdate"); }
                finally { inFixedUpdate = false; }
                Physics.Step(FixedStep);
            }
            Broadcast("Update");
            StepCoroutines();
            Broadcast("LateUpdate");
            // Unity calls OnGUI several times a frame, once for layout, once for repaint and once
            // for each input event; here it runs once per frame.
            Broadcast("OnGUI");
            foreach (Component c in Behaviours())
                if (c is AudioSource && IsLive(c)) ((AudioSource)c).Advance(dt);
            Input.EndFrame();
            ProcessDestroys();
            if (pendingLevel >= 0) LoadLevel(pendingLevel);
        }

        static bool IsLive(Component c)
        {
            return !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled);
        }

        static List<Component> Behaviours()
        {
            List<Component> all = new List<Component>();
            foreach (GameObject go in objects)
                if (go.activeInHierarchy) all.AddRange(go.components);
            return all;
        }

        static void Broadcast(string message)
        {
            foreach (Component c in Behaviours())
                if (c.started && IsLive(c)) Call(c, message, null);
        }

        static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
            }
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a message by name on one component, with or without its one parameter.</summary>
        internal static bool Call(Component c, string message, object arg)
        {
            MethodInfo m = Find(c.GetType(), message);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = new object[0];
            if (ps.Length == 1)
            {
                Type p = ps[0].ParameterType;
                args = new object[] { arg != null && p.IsInstanceOfType(arg) ? arg : (arg is IConvertible && p.IsPrimitive ? Convert.ChangeType(arg, p) : (p.IsValueType ? Activator.CreateInstance(p) : null)) };
            }
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e)
            {
                Print("Exception in " + c.GetType().Name + "." + message + ": " + e.InnerException);
                if (ThrowExceptions) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        internal static bool SendMessage(GameObject go, string message, object arg)
        {
            if (!go.activeInHierarchy) return false;
            bool found = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) found |= Call(c, message, arg);
            return found;
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            return c;
        }

        internal static void Wake(Component c)
        {
            if (building || c.awoken || !c.gameObject.activeInHierarchy) return;
            c.awoken = true;
            Call(c, "Awake", null);
            if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled)) Call(c, "OnEnable", null);
        }

        internal static void Activate(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!c.awoken) Wake(c);
                else if (c is Behaviour && ((Behaviour)c).enabled && go.activeInHierarchy) Call(c, "OnEnable", null);
            }
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c.awoken && c is Behaviour && ((Behaviour)c).enabled) Call(c, "OnDisable", null);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void Destroy(Object obj)
        {
            if ((object)obj == null || obj.destroyed || obj.pendingDestroy) return;
            obj.pendingDestroy = true;
            toDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (toDestroy.Count > 0)
            {
                Object obj = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (obj is GameObject) DestroyNow((GameObject)obj, true);
                else if (obj is Component && !obj.destroyed) DestroyComponent((Component)obj);
            }
        }

        static void DestroyComponent(Component c)
        {
            // As in DestroyNow, no OnDisable comes before OnDestroy, although Unity sends
            // OnDisable first to an enabled behaviour on an active object.
            if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy", null);
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        static void DestroyNow(GameObject go, bool detach)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject, false);
            // When an active object is destroyed, Unity sends OnDisable to its enabled behaviours
            // before OnDestroy; this sends only OnDestroy.
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy", null);
                c.destroyed = true;
            }
            go.destroyed = true;
            if (detach && go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            objects.Remove(go);
        }

        internal static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component ? ((Component)obj).gameObject : (GameObject)obj;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.keepOnLoad = true;
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) return go;
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        /// <summary>The host's look-up: the first active object of that name, else the first inactive one.</summary>
        public static GameObject FindAny(string name)
        {
            return Find(name) ?? objects.Find(go => go.name == name);
        }

        public static List<GameObject> Roots()
        {
            return objects.FindAll(go => go.transform.parent == null);
        }

        internal static GameObject Find(string name)
        {
            // This needs the whole name to match. Unity's GameObject.Find also accepts a path of
            // names separated by slashes.
            foreach (GameObject go in objects)
                if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }

        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasBuilding = building;
            building = true;
            GameObject copy;
            try
            {
                copy = CloneTree(source, null, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            finally { building = wasBuilding; }
            Transform t = copy.transform;
            t.localPosition = position;
            t.localRotation = rotation;
            t.localScale = source.transform.localScale;
            copy.name = source.name + "(Clone)";
            if (copy.activeInHierarchy) Activate(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActiveQuietly(source.activeSelf);
            Transform t = copy.transform;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
            }
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (Component c in source.components)
                if (!(c is Transform)) map[c] = CreateComponent(copy, c.GetType());
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, t, map);
            return copy;
        }

        /// <summary>Copies what the engine would serialize: public and [SerializeField] fields (all fields of the stand-ins), references into the copied hierarchy pointing at the copies.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool ownAssembly = false;
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                ownAssembly = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!f.IsPublic && !ownAssembly && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            Array array = value as Array;
            // Only arrays get a copy of their own. Any other reference, such as a List<T> or a
            // serializable class, stays shared between the original and the clone, whereas Unity's
            // serialization gives the clone its own copy.
            if (array == null) return value;
            Array copy = (Array)array.Clone();
            if (typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
            return copy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine, owner = owner };
            if (Step(c)) coroutines.Add(c);
            return c;
        }

        static bool Step(Coroutine c)
        {
            try { return c.routine.MoveNext(); }
            catch (Exception e)
            {
                Print("Exception in coroutine of " + c.owner.GetType().Name + ": " + e);
                if (ThrowExceptions) throw;
                return false;
            }
        }

        static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                WWW www = c.routine.Current as WWW;
                // A coroutine waiting on a WWW waits for its answer (bounded), so that runs repeat.
                if (www != null && !www.isDone) www.Wait();
                if (www != null && !www.isDone) continue;
                // Whatever was yielded, each step waits one frame. WaitForSeconds,
                // WaitForFixedUpdate or a nested coroutine do not delay it as they do in Unity.
                if (!Step(c)) coroutines.Remove(c);
            }
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get { return Engine.inFixedUpdate ? Engine.FixedStep : Engine.frameDelta; } }
    }

    public static class Application
    {
        public static int loadedLevel { get { return Engine.LoadedLevel; } }
        /// <summary>The level is loaded at the end of the frame.</summary>
        public static void LoadLevel(int index) { Engine.RequestLevel(index); }
        public static void Quit()
        {
            Engine.Print("[Application.Quit]");
            Engine.QuitRequested = true;
        }
        public static void OpenURL(string url) { Engine.Print("[OpenURL] " + url); }
    }

    public static class Debug
    {
        public static bool isDebugBuild;
        public static void Log(object message) { Engine.Print("[Debug.Log] " + message); }
        public static void LogWarning(object message) { Engine.Print("[Debug.LogWarning] " + message); }
        public static void LogError(object message) { Engine.Print("[Debug.LogError] " + message); }
        /// <summary>No renderer: nothing is drawn.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Screen
    {
        /// <summary>
        /// These are writable fields with fixed starting values here; in Unity they are read-only
        /// properties giving the window's size.
        /// </summary>
        public static int width = 1024;
        public static int height = 768;
    }

    public static class GUI
    {
        /// <summary>True while the left button is held with the pointer inside the Rect (GUI space: y from the top).</summary>
        public static bool RepeatButton(Rect position, string text)
        {
            // Unity's RepeatButton also needs the press to have begun on the button, and it draws
            // the text. Here any held left button over the Rect counts, and the text is ignored.
            Vector3 m = Input.mousePosition;
            return Input.GetMouseButton(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
        }
    }
}
