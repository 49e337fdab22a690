// A stand-in for Unity, written for this project: the host's loop, time, input and the scripts' messages.
// Host is the side that no script calls: the example and the tests run frames, hold keys and report contacts with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();
        internal static int frames;
        internal static uint lastNetId;

        // False once Application.Quit is called
        public static bool running { get; internal set; } = true;

        // An empty scene at time zero
        public static void Reset()
        {
            scene.Clear();
            routines.Clear();
            held.Clear();
            heldBefore.Clear();
            frames = 0;
            lastNetId = 0;
            running = true;
        }

        // Keeps an object and its children out of the running scene, to be copied by Instantiate
        public static void Prefab(GameObject prefab)
        {
            foreach (GameObject g in prefab.Tree())
            {
                scene.Remove(g);
            }
        }

        // A player's object joins the game: the local player's is driven here, a remote one's by its own client
        public static void SpawnPlayer(GameObject player, bool isLocal)
        {
            NetworkServer.Spawn(player);
            player.isLocalPlayer = isLocal;
            player.hasAuthority = isLocal;
        }

        public static void Hold(KeyCode key)
        {
            held.Add(key);
        }

        public static void Release(KeyCode key)
        {
            held.Remove(key);
        }

        // Two objects touched: each one's scripts get OnCollisionEnter with the other
        public static void Contact(GameObject a, GameObject b)
        {
            foreach (MonoBehaviour script in a.components.OfType<MonoBehaviour>().ToList())
            {
                Send(script, "OnCollisionEnter", new Collision(b));
            }
            foreach (MonoBehaviour script in b.components.OfType<MonoBehaviour>().ToList())
            {
                Send(script, "OnCollisionEnter", new Collision(a));
            }
        }

        // The active components of a type in the running scene
        public static T[] Find<T>()
        {
            return scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        // One frame: Start for new scripts, FixedUpdate, the physics step, Update, then the coroutines that are due
        public static void Frame()
        {
            MonoBehaviour[] fresh;
            while ((fresh = Find<MonoBehaviour>().Where(s => !s.started).ToArray()).Length > 0)
            {
                foreach (MonoBehaviour script in fresh)
                {
                    script.started = true;
                    Send(script, "Start");
                }
            }
            foreach (MonoBehaviour script in Find<MonoBehaviour>())
            {
                Send(script, "FixedUpdate");
            }
            foreach (Rigidbody body in Find<Rigidbody>())
            {
                body.Step();
            }
            foreach (MonoBehaviour script in Find<MonoBehaviour>())
            {
                Send(script, "Update");
            }
            foreach (Routine routine in routines.ToList())
            {
                if (routine.owner == null)
                {
                    routines.Remove(routine);
                }
                else if (Time.time >= routine.resumeAt)
                {
                    Resume(routine);
                }
            }
            frames++;
            heldBefore = new HashSet<KeyCode>(held);
        }

        // Calls a script's message, private or not, by name; inactive and destroyed objects get none
        internal static void Send(Component script, string message, params object[] args)
        {
            if (script.gameObject.destroyed || !script.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!messages.TryGetValue((script.GetType(), message), out MethodInfo method))
            {
                method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[(script.GetType(), message)] = method;
            }
            method?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Resume(new Routine { owner = owner, body = routine });
        }

        static void Resume(Routine routine)
        {
            routines.Remove(routine);
            if (routine.body.MoveNext())
            {
                routine.resumeAt = Time.time + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0f);
                routines.Add(routine);
            }
        }

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
        }
    }

    public static class Time
    {
        public static float fixedDeltaTime => 0.02f;
        public static float time => Host.frames * fixedDeltaTime;
    }

    public enum KeyCode
    {
        UpArrow,
        DownArrow,
        W,
        S,
        A,
        D,
        Q,
        E,
        Space,
        Mouse0,
        Mouse1
    }

    // What the host holds this frame, against the frame before
    public static class Input
    {
        public static bool GetKey(KeyCode key) => Host.held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Host.held.Contains(key) && !Host.heldBefore.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !Host.held.Contains(key) && Host.heldBefore.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Host.running = false;
        }
    }
}
