// Engine stand-in: the part of the Unity player that runs scripts. Not a Unity API: the host calls Engine.AddScene,
// Engine.Build (objects in the prefab JSON form, as a scene file holds them), Engine.Boot, Engine.RunFrame and
// Engine.Quit; the rest calls MonoBehaviour messages, coroutines, Invoke and Destroy as Unity does, runs the physics
// step (trigger messages) after each FixedUpdate, and steps the navmesh agents and animators of each frame between
// Update and LateUpdate.
// An exception thrown in a message, a coroutine or an event is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the lists that every message path shares: live objects, awake scripts, running
    /// coroutines, pending Invoke calls and timed destroys. RunFrame drains them in a fixed order:
    /// fixed steps, Start for scripts not yet started, Update, invokes, mid-frame coroutines, the
    /// Ticking handlers, agents and animators, LateUpdate, end-of-frame coroutines, then due
    /// destroys. Activation, deactivation and destruction walk the hierarchy, sending Awake,
    /// OnEnable, OnDisable and OnDestroy. FindMessage caches each reflected lookup by type, name
    /// and argument count.
    /// </summary>
    public static class Engine
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Invocation> _invokes = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly List<Behaviour> _animated = new List<Behaviour>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _messages = new Dictionary<(Type, string, int), MethodInfo>();
        private static float _fixedTime;

        /// <summary>Work other stand-ins do at the start of a frame, before any script runs (input state).</summary>
        internal static event Action FrameStarting = () => { };

        /// <summary>Work other stand-ins do once a frame, after Update and the coroutines (tweens).</summary>
        internal static event Action Ticking = () => { };

        /// <summary>Work other stand-ins do at the end of a frame, once the destroyed objects are gone, where Unity
        /// renders (the UI layout).</summary>
        internal static event Action FrameEnding = () => { };

        /// <summary>Tells the stand-in how to build a scene's objects whenever that scene loads: scenes are not written.</summary>
        public static void AddScene(string sceneName, Action build)
        {
            SceneManager.AddBuilder(sceneName, build);
        }

        /// <summary>Builds objects written in the prefab JSON form, as a scene file holds them: the object, with its
        /// children and their serialized fields, awake and active as its "active" says.</summary>
        public static GameObject Build(string json)
        {
            var template = PrefabLoader.Load(json, "Scene");
            var built = Object.Instantiate(template);
            built.name = template.name;
            return built;
        }

        /// <summary>Starts as the Unity player does: runs the BeforeSceneLoad methods, loads the first scene,
        /// then runs the AfterSceneLoad methods of the given assemblies.</summary>
        public static void Boot(string firstScene, params Assembly[] assemblies)
        {
            RunInitializers(assemblies, RuntimeInitializeLoadType.BeforeSceneLoad);
            SceneManager.SetActive(firstScene);
            RunInitializers(assemblies, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>Runs one frame with the given deltaTime (Time.timeScale applies).</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            FrameStarting();
            SceneManager.ApplyPendingLoad();
            _fixedTime += Time.deltaTime;
            // At most five fixed steps run per frame and the remaining time carries over to the
            // next frame, where Unity instead bounds the catch-up by Time.maximumDeltaTime.
            for (var i = 0; i < 5 && _fixedTime >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f; i++)
            {
                _fixedTime -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate", true);
                Physics.Step();
            }

            // Start comes after this frame's FixedUpdate here, so a script skips FixedUpdate in
            // the frame it starts, while Unity calls Start before the first FixedUpdate.
            foreach (var behaviour in _behaviours.ToArray())
            {
                if (!behaviour.Started && Runs(behaviour))
                {
                    behaviour.Started = true;
                    Send(behaviour, "Start");
                }
            }

            Broadcast("Update", true);
            RunInvokes();
            ResumeCoroutines(false);
            Ticking();
            Animate();
            Broadcast("LateUpdate", true);
            // End-of-frame coroutines run before the due destroys below, while Unity removes
            // destroyed objects before rendering and so before WaitForEndOfFrame resumes.
            ResumeCoroutines(true);
            FlushDestroyed();
            FrameEnding();
        }

        /// <summary>Sends OnApplicationPause to every script, as Unity does when the app loses or regains focus.</summary>
        public static void Pause(bool paused)
        {
            foreach (var behaviour in _behaviours.ToArray().Where(Runs))
            {
                Send(behaviour, "OnApplicationPause", paused);
            }
        }

        /// <summary>Sends OnApplicationQuit to every script and destroys every object, as Unity does when the player quits.
        /// The scenes given by AddScene are forgotten with them: a host that starts again adds them again.</summary>
        public static void Quit()
        {
            foreach (var behaviour in _behaviours.ToArray().Where(b => b.gameObject.activeInHierarchy))
            {
                Send(behaviour, "OnApplicationQuit");
            }

            // What an OnDestroy creates while the player quits (a singleton asked for again) goes too.
            for (var pass = 0; pass < 5 && _objects.Count > 0; pass++)
            {
                foreach (var go in _objects.ToArray().Where(go => go.transform.parent == null))
                {
                    DestroyNow(go);
                }
            }

            _destroyQueue.Clear();
            SceneManager.ClearBuilders();
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return _objects.ToArray();
        }

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        private static bool Runs(Behaviour behaviour)
        {
            return !behaviour.IsDestroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        private static void Broadcast(string message, bool startedOnly)
        {
            foreach (var behaviour in _behaviours.ToArray())
            {
                if (Runs(behaviour) && (!startedOnly || behaviour.Started))
                {
                    Send(behaviour, message);
                }
            }
        }

        /// <summary>The AI and animation steps of a frame, after Update and before LateUpdate as in Unity: the navmesh agents
        /// walk, then the animators play.</summary>
        private static void Animate()
        {
            _animated.RemoveAll(b => b.IsDestroyed);
            foreach (var agent in _animated.OfType<AI.NavMeshAgent>().Where(Runs).ToArray())
            {
                agent.Step(Time.deltaTime);
            }

            foreach (var animator in _animated.OfType<Animator>().Where(Runs).ToArray())
            {
                animator.Step(Time.deltaTime);
            }
        }

        private static void RunInitializers(Assembly[] assemblies, RuntimeInitializeLoadType loadType)
        {
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()))
            {
                foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attribute != null && attribute.loadType == loadType)
                    {
                        Call(() => method.Invoke(null, null));
                    }
                }
            }
        }

        internal static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Invokes every handler of an event on its own, logging what one throws.</summary>
        internal static void Raise(Delegate handlers, params object[] args)
        {
            if (handlers == null)
            {
                return;
            }

            foreach (var handler in handlers.GetInvocationList())
            {
                Call(() => handler.DynamicInvoke(args));
            }
        }

        private static MethodInfo FindMessage(Type type, string message, int parameters)
        {
            if (_messages.TryGetValue((type, message, parameters), out var method))
            {
                return method;
            }

            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == parameters);
                if (method != null)
                {
                    break;
                }
            }

            _messages[(type, message, parameters)] = method;
            return method;
        }

        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var method = FindMessage(behaviour.GetType(), message, args.Length);
            if (method == null)
            {
                return;
            }

            Call(() =>
            {
                var result = method.Invoke(behaviour, args);
                // Any message returning IEnumerator runs as a coroutine here, Update included;
                // Unity runs Start that way but rejects Update as a coroutine.
                if (result is IEnumerator routine && behaviour.gameObject.activeInHierarchy)
                {
                    StartCoroutine(behaviour, routine);
                }
            });
        }

        /// <summary>Sends a message to the running scripts of an object, as Unity sends OnAnimatorIK, or, for an animation
        /// event, to its disabled scripts too, as Unity does: to a method of that name taking the argument (converted to the
        /// parameter's type), or taking none. False when no script has such a method.</summary>
        internal static bool SendToScripts(GameObject go, string message, object argument, bool disabledToo = false)
        {
            var received = false;
            foreach (var behaviour in go.GetComponents<MonoBehaviour>().Where(b => disabledToo ? !b.IsDestroyed && go.activeInHierarchy : Runs(b)))
            {
                var method = FindMessage(behaviour.GetType(), message, 1) ?? FindMessage(behaviour.GetType(), message, 0);
                if (method == null)
                {
                    continue;
                }

                received = true;
                var parameters = method.GetParameters();
                var type = parameters.Length == 0 ? null : parameters[0].ParameterType;
                Call(() => method.Invoke(behaviour, type == null ? new object[0]
                    : argument == null ? new[] { type.IsValueType ? Activator.CreateInstance(type) : null }
                    : new[] { Convert.ChangeType(argument, type, System.Globalization.CultureInfo.InvariantCulture) }));
            }

            return received;
        }

        internal static void SendToObject(MonoBehaviour behaviour, string methodName)
        {
            var method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method == null)
            {
                Debug.LogError($"Trying to Invoke method: {behaviour.GetType().Name}.{methodName} couldn't be called.");
                return;
            }

            Call(() => method.Invoke(behaviour, null));
        }

        internal static void AddRequiredComponents(GameObject go, Type type)
        {
            foreach (var required in type.GetCustomAttributes<RequireComponent>(true))
            {
                var needed = required.m_Type0;
                if (needed != null && typeof(Component).IsAssignableFrom(needed) && !needed.IsAbstract && go.GetComponent(needed) == null)
                {
                    go.AddComponent(needed);
                }
            }
        }

        /// <summary>A component on an object active in the hierarchy gets Awake, then OnEnable when it is enabled.</summary>
        internal static void Awaken(Component component)
        {
            if (component.Awoken || component.IsDestroyed)
            {
                return;
            }

            component.Awoken = true;
            if (component is Animator || component is AI.NavMeshAgent)
            {
                _animated.Add((Behaviour)component);
            }

            if (component is MonoBehaviour behaviour)
            {
                if (!_behaviours.Contains(behaviour))
                {
                    _behaviours.Add(behaviour);
                }

                Send(behaviour, "Awake");
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour.IsDestroyed)
                {
                    Send(behaviour, "OnEnable");
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (var component in go.Components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }

                if (!component.Awoken)
                {
                    Awaken(component);
                }
                else if (component is MonoBehaviour behaviour && behaviour.enabled && !behaviour.IsDestroyed)
                {
                    Send(behaviour, "OnEnable");
                }
            }

            foreach (var child in go.transform.Children.ToArray())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var child in go.transform.Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }

            foreach (var component in go.Components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.Awoken && !behaviour.IsDestroyed)
                {
                    StopCoroutines(behaviour, null);
                    if (behaviour.enabled)
                    {
                        Send(behaviour, "OnDisable");
                    }
                }
            }
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            var isActive = go.activeInHierarchy;
            if (!wasActive && isActive)
            {
                Activate(go);
            }
            else if (wasActive && !isActive)
            {
                Deactivate(go);
            }
        }

        internal static void Enable(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour mono)
            {
                Send(mono, "OnEnable");
            }
        }

        internal static void Disable(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour mono)
            {
                Send(mono, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void FlushDestroyed()
        {
            var due = _destroyQueue.Where(pair => pair.Value <= Time.time).ToList();
            foreach (var pair in due)
            {
                _destroyQueue.Remove(pair);
                DestroyNow(pair.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }

            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy)
                    {
                        Deactivate(go);
                    }

                    SendDestroy(go);
                    go.transform.Detach();
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                case Component component:
                    if (component is MonoBehaviour behaviour && behaviour.Awoken)
                    {
                        StopCoroutines(behaviour, null);
                        CancelInvokes(behaviour);
                        if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                        {
                            Send(behaviour, "OnDisable");
                        }

                        Send(behaviour, "OnDestroy");
                        _behaviours.Remove(behaviour);
                    }

                    component.gameObject.Components.Remove(component);
                    component.IsDestroyed = true;
                    break;
                default:
                    obj.IsDestroyed = true;
                    break;
            }
        }

        private static void SendDestroy(GameObject go)
        {
            foreach (var child in go.transform.Children.ToArray())
            {
                SendDestroy(child.gameObject);
            }

            foreach (var component in go.Components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    StopCoroutines(behaviour, null);
                    CancelInvokes(behaviour);
                    if (behaviour.Awoken)
                    {
                        Send(behaviour, "OnDestroy");
                    }

                    _behaviours.Remove(behaviour);
                }

                component.IsDestroyed = true;
            }

            go.IsDestroyed = true;
            _objects.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var coroutine in _coroutines.Where(c => c.Owner == owner && (routine == null || c.Root == routine)).ToArray())
            {
                coroutine.Stop();
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in _coroutines.ToArray())
            {
                if (!coroutine.Done && coroutine.IsReady(endOfFrame))
                {
                    Step(coroutine);
                }
            }

            _coroutines.RemoveAll(c => c.Done);
        }

        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.Done)
            {
                var top = coroutine.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.Stop();
                    return;
                }

                if (!moved)
                {
                    coroutine.Stack.Pop();
                    if (coroutine.Stack.Count == 0)
                    {
                        coroutine.Stop();
                    }

                    continue;
                }

                var yielded = top.Current;
                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
                {
                    coroutine.Stack.Push(nested);
                    continue;
                }

                coroutine.Wait(yielded);
                return;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float repeatRate)
        {
            _invokes.Add(new Invocation { Owner = owner, Method = methodName, Due = Time.time + delay, Repeat = repeatRate });
        }

        internal static void CancelInvokes(MonoBehaviour owner)
        {
            _invokes.RemoveAll(i => i.Owner == owner);
        }

        private static void RunInvokes()
        {
            foreach (var invocation in _invokes.ToArray())
            {
                if (invocation.Owner.IsDestroyed)
                {
                    _invokes.Remove(invocation);
                    continue;
                }

                if (invocation.Due > Time.time)
                {
                    continue;
                }

                if (invocation.Repeat > 0f)
                {
                    invocation.Due += invocation.Repeat;
                }
                else
                {
                    _invokes.Remove(invocation);
                }

                SendToObject(invocation.Owner, invocation.Method);
            }
        }

        private sealed class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }
    }
}
