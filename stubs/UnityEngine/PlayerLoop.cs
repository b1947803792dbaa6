// Stand-in for Unity's engine (UnityEngine): the player loop (messages, activation, coroutines, deferred
// destroys), Time, and EngineHost, the entry the host program calls to run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the host (start program, tests) calls: the engine's world is static.</summary>
    public static class EngineHost
    {
        /// <summary>Destroys every live object at once and resets Time and Input, for a new scene.</summary>
        public static void NewScene() => Engine.NewScene();

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt) => Engine.Step(dt);

        /// <summary>Runs frames of dt until that much game time has passed.</summary>
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            int frames = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Step(dt);
            }
        }

        /// <summary>Input.GetKeyDown(key) is true during the next frame only.</summary>
        public static void PressKey(KeyCode key) => Input.Press(key);
    }

    public static class Time
    {
        internal static double frameTime, fixedTime;
        internal static float frameDelta;
        internal static bool inFixed;

        /// <summary>Time at the start of the frame (Time.fixedTime in FixedUpdate).</summary>
        public static float time => (float)(inFixed ? fixedTime : frameTime);
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool inFrame, atEndOfFrame;

        internal static void Step(float dt)
        {
            Time.frameCount++;
            Time.frameDelta = dt;
            Time.frameTime += dt;
            inFrame = true;
            atEndOfFrame = false;
            Input.BeginFrame();
            RunStarts();
            // Fixed steps catch up with frame time without limit here; Unity caps the time they
            // may cover in one frame by Time.maximumDeltaTime.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.frameTime + 1e-6)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixed = true;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixed = false;
            }
            RunStarts();
            // Update is the last per-frame message here; Unity also sends LateUpdate to enabled
            // scripts after Update and its coroutines.
            Broadcast("Update");
            RunCoroutines();
            atEndOfFrame = true;
            RunCoroutines();
            DoDestroys();
            Input.EndFrame();
            inFrame = false;
        }

        internal static void NewScene()
        {
            foreach (var go in objects)
            {
                Kill(go);
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            Physics.contacts.Clear();
            Time.frameTime = Time.fixedTime = 0;
            Time.frameDelta = 0;
            Time.frameCount = 0;
            Input.Reset();
        }

        /// <summary>The method of that name on the most derived type declaring it, of any visibility.</summary>
        static MethodInfo Find(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1)
                        {
                            method = m;
                            break;
                        }
                    }
                }
                messages[(type, name)] = method;
            }
            return method;
        }

        /// <summary>Sends a message to a MonoBehaviour or ScriptableObject; an exception is logged, as Unity does.</summary>
        internal static void Send(Object target, string name, object arg = null)
        {
            if (!(target is MonoBehaviour) && !(target is ScriptableObject))
            {
                return;
            }
            var m = Find(target.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static void Broadcast(string name)
        {
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour b && b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    Send(b, name);
                }
            }
        }

        static void RunStarts()
        {
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour b && !b.started && b.awoke && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        /// <summary>Awake, once, when the component is first active in the hierarchy (even if disabled).</summary>
        internal static void Wake(Component c)
        {
            if (!c.awoke && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.awoke = true;
                // Only Awake is sent; Unity follows it with OnEnable for an enabled script, which
                // this stub never sends.
                Send(c, "Awake");
            }
        }

        /// <summary>After an activity change: wakes what became active, stops the coroutines of what did not.</summary>
        internal static void Refresh(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                foreach (var c in go.components.ToArray())
                {
                    Wake(c);
                }
            }
            else
            {
                // Unity stops the coroutines of a deactivated object.
                foreach (var co in coroutines)
                {
                    if (co.owner.gameObject == go)
                    {
                        co.done = true;
                    }
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                co.done = true;
                return;
            }
            // Only WaitForSeconds and WaitForEndOfFrame are recognised; any other yielded value,
            // such as WaitForFixedUpdate or a nested Coroutine, resumes after the next Update
            // here, whereas Unity waits for the fixed step or for the nested coroutine to end.
            var y = co.routine.Current;
            co.frame = Time.frameCount + 1;
            co.time = y is WaitForSeconds w ? Time.time + w.seconds : 0;
            co.endOfFrame = !(y is WaitForEndOfFrame) ? -1 : inFrame && !atEndOfFrame ? Time.frameCount : Time.frameCount + 1;
        }

        /// <summary>Resumes the coroutines due now: after Update, or those waiting for the end of the frame.</summary>
        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                bool due = atEndOfFrame
                    ? co.endOfFrame >= 0 && co.endOfFrame <= Time.frameCount
                    : co.endOfFrame < 0 && co.frame <= Time.frameCount && Time.frameTime + 1e-5 >= co.time;
                if (due)
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !toDestroy.Contains(obj))
            {
                toDestroy.Add(obj);
            }
        }

        static void DoDestroys()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var o in list)
                {
                    DestroyNow(o);
                }
            }
            objects.RemoveAll(go => go.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            // No OnDisable or OnDestroy message reaches the destroyed scripts here, nor from Kill
            // in NewScene; Unity sends both.
            switch (obj)
            {
                case GameObject go:
                    Kill(go);
                    go.transform.Attach(null);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go.components)
            {
                c.destroyed = true;
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Kill(child.gameObject);
            }
            go.destroyed = true;
        }
    }
}
