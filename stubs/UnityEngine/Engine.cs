// Stand-in for the game engine's host loop: the scene, one frame (Engine.Step), level loads,
// messages and the copy that Instantiate makes; also Time, Application, Debug, PlayerPrefs,
// QualitySettings and Screen. Plain versions of what the game's scripts and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> scene = new List<GameObject>();
        static List<Object> doomed = new List<Object>();
        static List<GameObject> prefabs = new List<GameObject>();
        static Dictionary<int, Action> levels = new Dictionary<int, Action>();
        static int levelToLoad = -1;
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        // The example registers the builder of a level; LoadLevel runs it on an empty scene.
        public static void RegisterLevel(int index, Action build) { levels[index] = build; }

        public static void LoadLevel(int index)
        {
            Clear();
            levels[index]();
        }

        static void Clear()
        {
            foreach (GameObject go in scene.ToArray())
                Kill(go);
            scene.Clear();
            doomed.Clear();
            prefabs.Clear();
            Physics.Clear();
            NetworkView.Clear();
        }

        internal static void RequestLevel(int index) { levelToLoad = index; }

        public static GameObject[] Objects() { return scene.ToArray(); }

        // A prefab is out of the scene: not found, not updated, only copied.
        public static void MakePrefab(GameObject root)
        {
            prefabs.Add(root);
            OutOfScene(root);
        }

        static void OutOfScene(GameObject go)
        {
            scene.Remove(go);
            foreach (Transform child in go.transform.children)
                OutOfScene(child.gameObject);
        }

        internal static GameObject Prefab(string name)
        {
            return prefabs.Find(p => p.name == name);
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.now += Time.deltaTime;
            Input.BeginFrame();
            Network.Receive();
            for (int i = 0; i < scene.Count; i++)
                foreach (MonoBehaviour b in Behaviours(scene[i]))
                    if (b.enabled && !b.started && b.gameObject.activeInHierarchy)
                    {
                        b.started = true;
                        Call(b, "Start", null);
                    }
            // FixedUpdate runs exactly once per Step in this stub, unlike Unity, which may run it
            // zero or several times per frame to keep to the fixed timestep.
            Broadcast("FixedUpdate");
            Physics.Step();
            Broadcast("Update");
            RunTimers();
            GUI.BeginPass();
            Broadcast("OnGUI");
            GUI.EndPass();
            foreach (Object o in doomed)
                Kill(o);
            doomed.Clear();
            if (levelToLoad >= 0)
            {
                int level = levelToLoad;
                levelToLoad = -1;
                LoadLevel(level);
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject go)
        {
            return go.components.OfType<MonoBehaviour>().ToArray();
        }

        static void Broadcast(string message)
        {
            foreach (GameObject go in scene.ToArray())
                foreach (MonoBehaviour b in Behaviours(go))
                    if (b.enabled && b.started && !b.destroyed && go.activeInHierarchy)
                        Call(b, message, null);
        }

        // Messages to every behaviour in the scene, such as a network event.
        internal static void BroadcastAll(string message)
        {
            foreach (GameObject go in scene.ToArray())
                Send(go, message, null);
        }

        static void RunTimers()
        {
            foreach (GameObject go in scene.ToArray())
                foreach (MonoBehaviour b in Behaviours(go))
                {
                    if (b.destroyed || !go.activeInHierarchy)
                        continue;
                    foreach (MonoBehaviour.Invocation i in b.invokes.ToArray())
                        while (b.invokes.Contains(i) && i.next <= Time.time + 1e-4f)
                        {
                            if (i.rate <= 0)
                                b.invokes.Remove(i);
                            i.next += i.rate;
                            Call(b, i.name, null);
                        }
                    foreach (MonoBehaviour.Routine r in b.routines.ToArray())
                        if (b.routines.Contains(r) && Due(r))
                            Advance(b, r);
                }
        }

        static bool Due(MonoBehaviour.Routine r)
        {
            if (r.wait is WaitForSeconds)
                return Time.time >= r.resumeAt - 1e-4f;
            if (r.wait is WWW)
                return ((WWW)r.wait).isDone;
            return r.frame < Time.frameCount;
        }

        internal static void Advance(MonoBehaviour b, MonoBehaviour.Routine r)
        {
            r.frame = Time.frameCount;
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                b.routines.Remove(r);
                return;
            }
            r.wait = r.body.Current;
            if (r.wait is WaitForSeconds)
                r.resumeAt = Time.time + ((WaitForSeconds)r.wait).seconds;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m))
                return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return methods[key] = m;
        }

        // Calls the method of that name if the behaviour has one; messages reach disabled
        // behaviours too, as in the engine.
        internal static bool Call(MonoBehaviour b, string name, object[] args)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null)
                return false;
            int count = m.GetParameters().Length;
            if (args == null || args.Length != count)
                args = count == 0 ? null : new object[count];
            try
            {
                m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static bool Send(GameObject go, string message, object value)
        {
            bool received = false;
            foreach (MonoBehaviour b in Behaviours(go))
                received |= Call(b, message, new object[] { value });
            return received;
        }

        internal static void Destroy(Object o)
        {
            if (o)
                doomed.Add(o);
        }

        static void Kill(Object o)
        {
            GameObject go = o as GameObject;
            if (o.destroyed)
                return;
            if (ReferenceEquals(go, null))
            {
                Component c = (Component)o;
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            foreach (Transform child in go.transform.children.ToArray())
                Kill(child.gameObject);
            if (go.transform.parent != null)
                go.transform.parent.children.Remove(go.transform);
            foreach (Component c in go.components)
                c.destroyed = true;
            go.destroyed = true;
            scene.Remove(go);
        }

        // Instantiate: the whole hierarchy, with references inside it pointing at the copies.
        internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(source, null, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform))
                    Serialization.CopyFields((Component)pair.Key, (Component)pair.Value, map);
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.SetActive(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
                if (!(c is Transform))
                {
                    Component n = (Component)Activator.CreateInstance(c.GetType());
                    go.Attach(n);
                    map[c] = n;
                }
            foreach (Transform child in source.transform.children)
                CopyHierarchy(child.gameObject, go.transform, map);
            return go;
        }

        // Back to an empty world, for a test.
        public static void Reset()
        {
            Network.Disconnect();
            Clear();
            levelToLoad = -1;
            Time.now = 0;
            Time.frameCount = 0;
            Input.Reset();
            GUI.Reset();
        }
    }

    static class Serialization
    {
        // As the engine's inspector leaves them: public lists, arrays, strings and styles are
        // never null.
        internal static void FillDefaults(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type t = f.FieldType;
                if (f.GetValue(c) != null)
                    continue;
                if (t == typeof(string))
                    f.SetValue(c, "");
                else if (t.IsArray)
                    f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || t == typeof(GUIStyle))
                    f.SetValue(c, Activator.CreateInstance(t));
            }
        }

        /// <summary>
        /// Only public instance fields are copied here. Unity's Instantiate copies serialized
        /// fields, which includes private ones marked SerializeField.
        /// </summary>
        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                f.SetValue(to, Map(f.GetValue(from), map));
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            Object copy;
            if (!ReferenceEquals(o, null) && map.TryGetValue(o, out copy))
                return copy;
            // Each copy gets a new Material in this stub, whereas Unity's Instantiate leaves
            // renderer materials pointing at the same shared material assets.
            if (value is Material)
                return new Material((Material)value);
            Array array = value as Array;
            if (array != null)
            {
                Array a = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    a.SetValue(Map(array.GetValue(i), map), i);
                return a;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object e in (IList)value)
                    list.Add(Map(e, map));
                return list;
            }
            return value;
        }
    }

    public static class Time
    {
        internal static double now;

        /// <summary>
        /// The frame time is a fixed 1/60 s in this stub, unlike Unity, which measures each frame's
        /// real length; Time.time therefore counts frames, not wall-clock seconds.
        /// </summary>
        public static float deltaTime { get { return 1f / 60; } }
        /// <summary>
        /// The stub fixes this at 1/60 and offers no setter. Unity's default is 0.02 and can be
        /// changed.
        /// </summary>
        public static float fixedDeltaTime { get { return 1f / 60; } }
        public static float time { get { return (float)now; } }
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        public static void LoadLevel(int index) { Engine.RequestLevel(index); }

        /// <summary>
        /// The URL is only printed here. Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogException(Exception e) { Console.Error.WriteLine(e); }
    }

    // Kept in a file: PLAYERPREFS names it, else playerprefs.txt in the working folder.
    public static class PlayerPrefs
    {
        static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt"; }
        }

        static Dictionary<string, string> Load()
        {
            Dictionary<string, string> prefs = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                        prefs[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            return prefs;
        }

        static void Save(Dictionary<string, string> prefs)
        {
            // Every set or delete writes the whole file at once, whereas Unity keeps changes in
            // memory until PlayerPrefs.Save or quit.
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static bool HasKey(string key) { return Load().ContainsKey(key); }

        public static string GetString(string key)
        {
            string value;
            return Load().TryGetValue(key, out value) ? value : "";
        }

        public static int GetInt(string key)
        {
            int value;
            return int.TryParse(GetString(key), out value) ? value : 0;
        }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            // Newlines are turned into spaces here to keep one entry per line. Unity keeps a
            // string's newlines.
            prefs[key] = value.Replace("\n", " ");
            Save(prefs);
        }

        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

        public static void DeleteKey(string key)
        {
            Dictionary<string, string> prefs = Load();
            prefs.Remove(key);
            Save(prefs);
        }
    }

    public static class QualitySettings
    {
        public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int level = 3;

        public static void SetQualityLevel(int index) { level = index; }

        public static int GetQualityLevel() { return level; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1280 by 720 here, held in writable fields. Unity reports the real
        /// window size through read-only properties.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }
}
