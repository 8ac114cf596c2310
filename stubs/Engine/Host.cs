// Stand-in of the engine's player loop: what the host (example/, tests/) uses to drive the scripts.
// Runs frames (Start, Update, coroutines, end of frame, destruction), loads scenes from builders the
// host registers, keeps the log and the recorded outside calls. Not part of the engine's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using MaterialUI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EngineHost
{
    public static class Host
    {
        public const float DeltaTime = 0.05f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static string sceneToLoad;

        public static int FrameCount { get; private set; }
        public static float Time { get; private set; }

        /// <summary>Logged lines: exceptions in callbacks, Debug.Log, and recorded calls.</summary>
        public static event Action<string> Output;

        /// <summary>Calls that leave the app: OpenURL, the share sheet, Quit.</summary>
        public static readonly List<string> Recorded = new List<string>();

        public static int PendingRequests { get { return WWW.Pending; } }

        public static IEnumerable<GameObject> Roots { get { return objects.Where(o => o.transform.parent == null).ToList(); } }

        internal static void Log(string line) { Output?.Invoke(line); }

        internal static void Record(string call)
        {
            Recorded.Add(call);
            Log(call);
        }

        // ------------------------------------------------------------------ scenes

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        internal static void RequestScene(string name) { sceneToLoad = name; }

        /// <summary>Destroys every object and dialog, then builds the scene registered under the name.</summary>
        public static void LoadScene(string name)
        {
            foreach (var root in Roots) DestroyNow(root);
            doomed.Clear();
            routines.Clear();
            DialogManager.open.Clear();
            sceneToLoad = null;
            scenes[name]();
        }

        // ------------------------------------------------------------------ frames

        public static void RunFrame()
        {
            FrameCount++;
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
                if (mb.live && !mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
                if (mb.live && mb.started) Send(mb, "Update");

            foreach (var r in routines.ToArray())
                if (!r.done && (r.waitingFor == null && r.frame < FrameCount || r.waitingFor is WaitForSeconds && Time >= r.until))
                    Step(r);
            foreach (var r in routines.ToArray())
                if (!r.done && r.waitingFor is WaitForEndOfFrame) Step(r);
            routines.RemoveAll(r => r.done);

            foreach (var o in doomed.ToArray()) DestroyNow(o);
            doomed.Clear();
            Input.down = Input.up = false;
            Time += DeltaTime;
            if (sceneToLoad != null) LoadScene(sceneToLoad);
        }

        /// <summary>Runs frames until the condition holds; false when the real-time limit passes first.</summary>
        public static bool RunUntil(Func<bool> condition, double seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                RunFrame();
                if (WWW.Pending > 0) Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Runs frames until no request has been started or waited on, nor a scene load, for quietSeconds of game time.</summary>
        public static bool RunUntilIdle(float quietSeconds = 3, double seconds = 30)
        {
            int quiet = 0, created = WWW.Created;
            return RunUntil(() =>
            {
                quiet = WWW.Pending > 0 || WWW.Created != created || sceneToLoad != null ? 0 : quiet + 1;
                created = WWW.Created;
                return quiet * DeltaTime > quietSeconds;
            }, seconds);
        }

        /// <summary>Sets the mouse for the next frame: a press or release is seen by that frame's Update.</summary>
        public static void Mouse(bool pressed, float y)
        {
            Input.position = new Vector3(0, y, 0);
            if (pressed && !Input.held) Input.down = true;
            if (!pressed && Input.held) Input.up = true;
            Input.held = pressed;
        }

        // ------------------------------------------------------------------ messages and activation

        static void Send(MonoBehaviour target, string message)
        {
            MethodInfo method;
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out method))
            {
                for (var t = target.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            if (method == null) return;
            try { method.Invoke(target, null); }
            catch (TargetInvocationException e) { LogException(e.InnerException, target.GetType().Name + "." + message); }
        }

        public static void LogException(Exception e, string where)
        {
            Log(string.Format("{0}: {1} in {2}", e.GetType().Name, e.Message, where));
        }

        /// <summary>Sends OnEnable / OnDisable to the scripts in the subtree whose active state changed.</summary>
        internal static void Refresh(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed || mb.live == active) continue;
                mb.live = active;
                if (active) Send(mb, "OnEnable");
                else
                {
                    StopCoroutines(mb);
                    Send(mb, "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        // ------------------------------------------------------------------ coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Coroutine { owner = owner };
            if (!owner.gameObject.activeInHierarchy)
            {
                Log("Coroutine couldn't be started because " + owner.gameObject.name + " is inactive");
                return r;
            }
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r;
        }

        static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var r in routines) if (r.owner == owner) r.done = true;
        }

        /// <summary>Runs the coroutine to its next wait; a yielded IEnumerator (a routine or a WWW) runs first.</summary>
        static void Step(Coroutine r)
        {
            while (true)
            {
                var top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    LogException(e, "a coroutine of " + r.owner.GetType().Name);
                    r.done = true;
                    return;
                }
                if (r.done) return;
                if (!more)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) { r.done = true; return; }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator)
                {
                    r.stack.Push((IEnumerator)current);
                    continue;
                }
                r.frame = FrameCount;
                r.waitingFor = current is WaitForEndOfFrame || current is WaitForSeconds ? current : null;
                if (current is WaitForSeconds) r.until = Time + ((WaitForSeconds)current).seconds;
                return;
            }
        }

        // ------------------------------------------------------------------ instantiate and destroy

        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToList()) Remap(c, map);
            Refresh(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
            go.transform.Link(parent);
            var from = (RectTransform)source.transform;
            var to = (RectTransform)go.transform;
            to.anchoredPosition = from.anchoredPosition;
            to.sizeDelta = from.sizeDelta;
            to.localScale = from.localScale;
            map[source] = go;
            map[from] = to;
            foreach (var c in source.components.Skip(1))
            {
                var copy = c.Copy();
                copy.destroyed = false;
                var mb = copy as MonoBehaviour;
                if (mb != null) mb.started = mb.live = false;
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>References to parts of the original point at the clone's own parts.</summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(c);
                    Object mapped;
                    if (value is Object && map.TryGetValue((Object)value, out mapped)) field.SetValue(c, mapped);
                    else if (value is Array && typeof(Object).IsAssignableFrom(field.FieldType.GetElementType()))
                    {
                        var array = (Array)((Array)value).Clone();
                        for (int i = 0; i < array.Length; i++)
                            if (array.GetValue(i) is Object && map.TryGetValue((Object)array.GetValue(i), out mapped)) array.SetValue(mapped, i);
                        field.SetValue(c, array);
                    }
                }
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null) doomed.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            var component = obj as Component;
            if (go != null)
            {
                go.activeSelf = false;
                Refresh(go);
                go.transform.Link(null);
                Forget(go);
            }
            else if (component != null)
            {
                var mb = component as MonoBehaviour;
                if (mb != null && mb.live)
                {
                    mb.live = false;
                    StopCoroutines(mb);
                    Send(mb, "OnDisable");
                }
                component.gameObject.components.Remove(component);
                components.Remove(component);
            }
            obj.destroyed = true;
        }

        static void Forget(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (var c in go.components)
            {
                c.destroyed = true;
                components.Remove(c);
            }
            foreach (var child in go.transform.children) Forget(child.gameObject);
        }
    }
}
