// Stand-in for the Unity engine's player loop (UnityEngine): the host (example/, tests) loads a
// scene built in code, steps frames, feeds input and unloads it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Time advances by a fixed 1/60 s per frame, unlike Unity, whose frame time varies. Each frame
    /// first calls Start on enabled, woken components that have not started. Then it runs as many
    /// FixedUpdate steps as simulated time allows, with a trigger check after each step. After that
    /// come Update, any Invoke calls now due, and any coroutines now due, in that order.
    /// </summary>
    public static class Host
    {
        internal class Pending
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due;
        }

        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        internal static bool loaded;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool touchHeld;
        internal static Vector3 touchPosition;

        private static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        private static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static float fixedTime;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Builds the scene, then wakes every active component, as a scene load does.</summary>
        public static void Load(Action build)
        {
            Unload();
            build();
            loaded = true;
            foreach (GameObject root in roots.ToArray())
            {
                Awaken(root);
            }
        }

        /// <summary>Destroys the scene: OnDestroy on every component that woke.</summary>
        public static void Unload()
        {
            foreach (Component c in Components(false))
            {
                if (c.awoken && c is MonoBehaviour)
                {
                    Call(c, "OnDestroy", null);
                }
            }
            roots.Clear();
            coroutines.Clear();
            invokes.Clear();
            overlaps.Clear();
            keysDown.Clear();
            keysPressed.Clear();
            touchHeld = false;
            loaded = false;
            QuitRequested = false;
            Time.time = 0;
            fixedTime = 0;
        }

        public static void PressKey(KeyCode key)
        {
            keysPressed.Add(key);
        }

        /// <summary>A touch held down at a screen position until TouchUp.</summary>
        public static void TouchDown(Vector2 screenPosition)
        {
            touchHeld = true;
            touchPosition = screenPosition;
        }

        public static void TouchUp()
        {
            touchHeld = false;
        }

        public static void Run(float seconds)
        {
            Step((int)Math.Round(seconds / FrameTime));
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Frame();
            }
        }

        private static void Frame()
        {
            keysDown.Clear();
            keysDown.UnionWith(keysPressed);
            keysPressed.Clear();
            Time.time += FrameTime;

            foreach (Component c in Components(true))
            {
                if (!c.started && c.gameObject.activeInHierarchy)
                {
                    c.started = true;
                    Call(c, "Start", null);
                }
            }

            Time.deltaTime = Time.fixedDeltaTime;
            while (fixedTime + Time.fixedDeltaTime <= Time.time + 0.0001f)
            {
                fixedTime += Time.fixedDeltaTime;
                foreach (Component c in Components(true))
                {
                    if (c.gameObject.activeInHierarchy)
                    {
                        Call(c, "FixedUpdate", null);
                    }
                }
                CheckTriggers();
            }
            Time.deltaTime = FrameTime;

            foreach (Component c in Components(true))
            {
                if (c.gameObject.activeInHierarchy)
                {
                    Call(c, "Update", null);
                }
            }

            foreach (Pending p in invokes.ToArray())
            {
                if (p.due <= Time.time + 0.0001f && invokes.Remove(p))
                {
                    Call(p.owner, p.method, null);
                }
            }

            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.resumeAt <= Time.time + 0.0001f && coroutines.Contains(c))
                {
                    coroutines.Remove(c);
                    Advance(c);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            Advance(c);
            return c;
        }

        private static void Advance(Coroutine c)
        {
            if (c.routine.MoveNext())
            {
                WaitForSeconds wait = c.routine.Current as WaitForSeconds;
                // Any yielded value other than WaitForSeconds resumes on the next frame, since
                // half a frame is always passed by then. In Unity, yielding a nested coroutine
                // instead waits for that coroutine to finish.
                c.resumeAt = Time.time + (wait != null ? wait.seconds : FrameTime / 2);
                coroutines.Add(c);
            }
        }

        internal static void StopInactiveCoroutines()
        {
            coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
        }

        /// <summary>Awake for each component under the object that is active and has not woken.</summary>
        internal static void Awaken(GameObject go)
        {
            if (!loaded || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                c.OnActivated();
                if (!c.awoken && go.activeInHierarchy)
                {
                    c.awoken = true;
                    Call(c, "Awake", null);
                }
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.active)
                {
                    Awaken(child.gameObject);
                }
            }
        }

        /// <summary>Every component of the scene, parents before children.</summary>
        internal static List<Component> Components(bool enabledBehavioursOnly = false)
        {
            List<Component> list = new List<Component>();
            foreach (GameObject root in roots.ToArray())
            {
                Collect(root, list, enabledBehavioursOnly);
            }
            return list;
        }

        private static void Collect(GameObject go, List<Component> list, bool enabledBehavioursOnly)
        {
            foreach (Component c in go.components)
            {
                if (!enabledBehavioursOnly || (c is MonoBehaviour mb && mb.enabled && c.awoken))
                {
                    list.Add(c);
                }
            }
            foreach (Transform child in go.transform)
            {
                Collect(child.gameObject, list, enabledBehavioursOnly);
            }
        }

        /// <summary>
        /// A collider whose object or a parent has a Rigidbody is tested against every other active
        /// collider; a pair that starts to overlap gets OnTriggerEnter on both sides.
        /// </summary>
        private static void CheckTriggers()
        {
            // Only sphere colliders are tested, and only OnTriggerEnter is sent. Unity also
            // handles other collider shapes and sends OnTriggerStay and OnTriggerExit.
            List<SphereCollider> colliders = new List<SphereCollider>();
            foreach (Component c in Components())
            {
                if (c is SphereCollider sc && sc.enabled && c.gameObject.activeInHierarchy)
                {
                    colliders.Add(sc);
                }
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            foreach (SphereCollider a in colliders)
            {
                if (a.GetComponentInParent<Rigidbody>() == null)
                {
                    continue;
                }
                foreach (SphereCollider b in colliders)
                {
                    if (a == b || now.Contains((b, a)))
                    {
                        continue;
                    }
                    // Two spheres overlap when their centres are closer than the sum of their
                    // radii. Unity also scales the radius with the object and needs one of the two
                    // colliders to be a trigger; neither applies here.
                    if (Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius)
                    {
                        now.Add((a, b));
                        if (!overlaps.Contains((a, b)) && !overlaps.Contains((b, a)))
                        {
                            entered.Add((a, b));
                        }
                    }
                }
            }
            overlaps = now;
            foreach ((Collider a, Collider b) in entered)
            {
                if (a.gameObject.activeInHierarchy)
                {
                    a.gameObject.SendMessage("OnTriggerEnter", b);
                }
                if (b.gameObject.activeInHierarchy)
                {
                    b.gameObject.SendMessage("OnTriggerEnter", a);
                }
            }
        }

        /// <summary>Calls a script's method by name, private ones too, as the engine's messages do.</summary>
        internal static void Call(Component target, string method, object value)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; t != null && info == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == method && m.GetParameters().Length <= 1)
                        {
                            info = m;
                        }
                    }
                }
                methods[(type, method)] = info;
            }
            if (info == null)
            {
                return;
            }
            try
            {
                info.Invoke(target, info.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                // The script's exception is rethrown with its own stack trace, so it stops Step at
                // once. Unity instead logs an exception from a script callback and goes on with
                // the frame.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
