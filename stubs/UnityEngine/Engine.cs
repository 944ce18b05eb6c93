// Stand-in for the game engine (UnityEngine), which is not here: its frame loop, coroutines,
// time, input and application. StandIn.Engine is not an engine member: it is the host's part,
// which advances the one world by a time step, presses keys, pauses, quits and resets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> destroyNow = new List<Object>();
        private static readonly List<KeyValuePair<float, Object>> destroyLater = new List<KeyValuePair<float, Object>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
        private static string levelToLoad;
        private static float levelLoadsAt;

        /// <summary>Builds a level's objects when it is loaded, as its scene would.</summary>
        public static Action<string> LevelLoaded;

        /// <summary>How long, in seconds of game time, LoadLevelAsync takes.</summary>
        public static float LoadingSeconds = 1f;

        public static bool HasQuit { get; internal set; }
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> ClipsPlayed = new List<string>();

        internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed).ToList(); }

        /// <summary>A prefab: kept out of the scene, it gets no messages until a clone of it is made.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            var prefab = new GameObject(name, true);
            foreach (var type in components) prefab.AddComponent(type);
            return prefab;
        }

        public static bool IsPrefab(GameObject go) { return go.prefab; }

        /// <summary>Ends the world and starts an empty one at the given level.</summary>
        public static void Reset(string level)
        {
            // Requests that the old world sent end with it.
            System.Threading.SpinWait.SpinUntil(() => WWW.inFlight == 0, 10000);
            foreach (var go in Live().Where(g => g.transform.parent == null)) DestroyNow(go);
            // What the teardown itself made ends too.
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            objects.Clear();
            destroyNow.Clear();
            destroyLater.Clear();
            keysNext.Clear();
            keysDown.Clear();
            levelToLoad = null;
            LevelLoaded = null;
            HasQuit = false;
            OpenedUrls.Clear();
            ClipsPlayed.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
            Application.loadedLevelName = level;
            PlayerPrefs.Reload();
        }

        /// <summary>The key counts as pressed during the next frame.</summary>
        public static void Press(KeyCode key) { keysNext.Add(key); }

        public static void Pause(bool paused) { SendAll("OnApplicationPause", paused); }

        internal static void SendAll(string message, object value)
        {
            foreach (var go in Live().Where(g => g.activeInHierarchy)) go.SendMessage(message, value);
        }

        /// <summary>Runs frames of the given step for the given time.</summary>
        public static void Run(float seconds, float step = 0.02f)
        {
            for (var t = 0f; t < seconds - 1e-4f; t += step) Step(step);
        }

        /// <summary>One frame: Start of new scripts, physics, Update, coroutines, destroys, level loads.</summary>
        public static void Step(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            keysDown.Clear();
            keysDown.UnionWith(keysNext);
            keysNext.Clear();

            bool started;
            do
            {
                started = false;
                foreach (var mb in Scripts().Where(m => !m.started && m.enabled))
                {
                    if (mb.destroyed || !mb.go.activeInHierarchy) continue;
                    mb.started = started = true;
                    Send(mb, "Start");
                }
            } while (started);

            // Physics.Step runs exactly once per frame here, whereas Unity runs its fixed physics
            // steps at a fixed interval, so a Unity frame can have none of them or several.
            Physics.Step();

            foreach (var mb in Scripts().Where(m => m.started))
            {
                if (!mb.destroyed && mb.enabled && mb.go.activeInHierarchy) Send(mb, "Update");
            }

            // Coroutines started while these run wait for the next frame.
            foreach (var pair in Scripts().SelectMany(m => m.routines.Select(r => new KeyValuePair<MonoBehaviour, Coroutine>(m, r))).ToList())
            {
                var mb = pair.Key;
                if (mb.destroyed || !mb.go.activeInHierarchy || !mb.routines.Contains(pair.Value)) continue;
                if (Advance(pair.Value, true)) mb.routines.Remove(pair.Value);
            }

            foreach (var due in destroyLater.Where(d => d.Key <= Time.time).ToList())
            {
                destroyLater.Remove(due);
                destroyNow.Add(due.Value);
            }
            foreach (var obj in destroyNow.ToList()) DestroyNow(obj);
            destroyNow.Clear();

            if (levelToLoad != null && Time.time >= levelLoadsAt) LoadNow();
            keysDown.Clear();
        }

        private static List<MonoBehaviour> Scripts()
        {
            return Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = type.FullName + ":" + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            // Messages are found by name through the class hierarchy, private ones included.
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            }
            methods[key] = found;
            return found;
        }

        internal static void Send(MonoBehaviour mb, string message, object value = null)
        {
            var method = FindMethod(mb.GetType(), message);
            if (method == null || mb.destroyed) return;
            try
            {
                var result = method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { value });
                var routine = result as IEnumerator;
                if (routine != null) StartRoutine(mb, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { routine = routine, name = name };
            // It runs at once up to its first yield, as in the engine.
            if (!Advance(coroutine, false)) owner.routines.Add(coroutine);
            return coroutine;
        }

        private static bool Advance(Coroutine c, bool wait)
        {
            if (wait)
            {
                if (c.current is WaitForSeconds && Time.time < c.resumeAt) return false;
                var www = c.current as WWW;
                if (www != null && !www.isDone) return false;
                var other = c.current as Coroutine;
                if (other != null && !other.done) return false;
            }
            try
            {
                if (!c.routine.MoveNext()) return c.done = true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return c.done = true;
            }
            c.current = c.routine.Current;
            var seconds = c.current as WaitForSeconds;
            if (seconds != null) c.resumeAt = Time.time + seconds.seconds;
            return false;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (!obj) return;
            if (delay > 0) destroyLater.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
            else destroyNow.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj) return;
            var component = obj as Component;
            if (component != null && !(component is Transform))
            {
                var mb = component as MonoBehaviour;
                if (mb != null) Finish(new[] { mb }, component.go.Running);
                component.destroyed = true;
                component.go.components.Remove(component);
                return;
            }
            // A Transform passed in here destroys its whole GameObject, whereas Unity refuses to
            // destroy a Transform component and logs an error instead.
            var go = obj as GameObject ?? component.go;
            var tree = go.Tree().ToList();
            var running = tree.Where(g => g.Running).ToList();
            foreach (var g in tree) Finish(g.components.OfType<MonoBehaviour>().ToArray(), running.Contains(g));
            foreach (var g in tree)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            objects.RemoveAll(g => g.destroyed);
        }

        private static void Finish(MonoBehaviour[] scripts, bool running)
        {
            foreach (var mb in scripts)
            {
                mb.routines.Clear();
                if (running && mb.awoken && mb.enabled) Send(mb, "OnDisable");
            }
            foreach (var mb in scripts)
            {
                if (mb.awoken) Send(mb, "OnDestroy");
            }
        }

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? ((Component)original).go;
            var map = new Dictionary<Object, Object>();
            var clone = Clone(source, null, map);
            clone.name = source.name + "(Clone)";
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            foreach (var go in clone.Tree().Where(g => g.Running).ToList()) go.Activate();
            return original is GameObject ? clone : map[original];
        }

        private static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false) { tag = source.tag, isStatic = source.isStatic, self = source.self };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.parentTransform = parent;
            if (parent != null) parent.children.Add(go.transform);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children) Clone(child.go, go.transform, map);
            return go;
        }

        // Copies what the engine would serialise: the public fields of the game's scripts and the
        // state of the engine's and plug-ins' own components, with references into the cloned
        // hierarchy pointing at the clone.
        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            var behaviour = source as Behaviour;
            if (behaviour != null) ((Behaviour)target).enabled = behaviour.enabled;
            for (var t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                var standIn = t.Assembly == typeof(Engine).Assembly || t.Assembly.GetName().Name == "Plugins";
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity serialises public fields and private ones marked [SerializeField], and
                    // it skips [NonSerialized] fields and types it cannot serialise, such as
                    // dictionaries. Here every public, non-readonly field of a game script is
                    // copied, and its private fields never are. Objects of plain classes are
                    // shared between the source and the clone, whereas Unity gives the clone its
                    // own copy of a serialisable class.
                    if (standIn || (field.IsPublic && !field.IsInitOnly)) field.SetValue(target, Remap(field.GetValue(source), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            var obj = value as Object;
            Object mapped;
            if (obj != null) return map.TryGetValue(obj, out mapped) ? mapped : value;
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList || value is IDictionary)
            {
                var copy = Activator.CreateInstance(value.GetType());
                if (value is IList)
                {
                    foreach (var item in (IList)value) ((IList)copy).Add(Remap(item, map));
                }
                else
                {
                    foreach (DictionaryEntry entry in (IDictionary)value) ((IDictionary)copy).Add(entry.Key, Remap(entry.Value, map));
                }
                return copy;
            }
            return value;
        }

        internal static void LoadLevel(string name, float delay)
        {
            levelToLoad = name;
            levelLoadsAt = Time.time + delay;
        }

        // Every object not kept by DontDestroyOnLoad ends with the level; the host builds the next.
        private static void LoadNow()
        {
            var name = levelToLoad;
            levelToLoad = null;
            foreach (var go in Live().Where(g => g.transform.parent == null && !g.kept)) DestroyNow(go);
            Application.loadedLevelName = name;
            if (LevelLoaded != null) LevelLoaded(name);
        }
    }
}

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal string name;
        internal object current;
        internal float resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// This AsyncOperation has no isDone or progress, and Advance does not wait on it. A coroutine
    /// that yields it therefore resumes on the next frame, whereas in Unity it resumes once the
    /// load has finished.
    /// </summary>
    public sealed class AsyncOperation : YieldInstruction { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    /// <summary>
    /// Only Escape is defined, and its value is 0, whereas Unity's KeyCode.Escape is 27.
    /// </summary>
    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return StandIn.Engine.keysDown.Contains(key); }
    }

    /// <summary>
    /// The numeric values differ from Unity's: there English is 10, not 0.
    /// </summary>
    public enum SystemLanguage { English, German, French, Spanish, Italian, Portuguese, Unknown }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";

        /// <summary>
        /// This is always true, whereas Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        // Follows the machine's user interface culture.
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en": return SystemLanguage.English;
                    case "de": return SystemLanguage.German;
                    case "fr": return SystemLanguage.French;
                    case "es": return SystemLanguage.Spanish;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    // Any other user interface language, such as Dutch or Chinese, gives Unknown
                    // here, where Unity would name it.
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        // The level is changed at the end of the frame.
        public static void LoadLevel(string name) { StandIn.Engine.LoadLevel(name, 0); }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            StandIn.Engine.LoadLevel(name, StandIn.Engine.LoadingSeconds);
            return new AsyncOperation();
        }

        public static void Quit()
        {
            // The message goes out during this call, and quitting is only recorded in HasQuit.
            // Nothing stops the host from stepping further frames, whereas Unity ends the player.
            StandIn.Engine.SendAll("OnApplicationQuit", null);
            StandIn.Engine.HasQuit = true;
        }

        public static void OpenURL(string url)
        {
            // Nothing is opened: the URL is only logged and recorded, whereas Unity hands it to
            // the system's browser or handler.
            Debug.Log("Opening " + url);
            StandIn.Engine.OpenedUrls.Add(url);
        }
    }
}
