// Engine stand-in: UnityEngine.SceneManagement. Loading a scene makes it the active scene: the objects not kept by
// DontDestroyOnLoad are destroyed, the host's builder for the scene (Engine.AddScene) builds its objects, then
// activeSceneChanged and sceneLoaded fire. No scene file is read.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }

        public bool IsValid()
        {
            return name != null;
        }
    }

    public static class SceneManager
    {
        private static Scene _active;
        private static string _pending;
        private static AsyncOperation _pendingOperation;
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return _active;
        }

        /// <summary>The scene loads at the start of the next frame, as in Unity.</summary>
        public static void LoadScene(string sceneName)
        {
            _pending = sceneName;
            _pendingOperation = null;
        }

        /// <summary>The load progresses over frames up to 0.9 and finishes once allowSceneActivation is set.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            _pending = sceneName;
            _pendingOperation = operation;
            return operation;
        }

        /// <summary>What the host builds when a scene loads: the stand-in has no scene files.</summary>
        internal static void AddBuilder(string sceneName, Action build)
        {
            _builders[sceneName] = build;
        }

        internal static void ClearBuilders()
        {
            _builders.Clear();
        }

        internal static void SetActive(string sceneName)
        {
            _active = new Scene { name = sceneName };
            // A scene name with no builder still becomes the active scene, left empty, in this
            // stub; Unity instead logs an error and loads nothing for a scene not in the build.
            if (_builders.TryGetValue(sceneName, out var build))
            {
                Engine.Call(build);
            }
        }

        internal static void ApplyPendingLoad()
        {
            if (_pending == null)
            {
                return;
            }

            if (_pendingOperation != null)
            {
                _pendingOperation.progress = Mathf.Min(0.9f, _pendingOperation.progress + 0.3f);
                if (_pendingOperation.progress < 0.9f || !_pendingOperation.allowSceneActivation)
                {
                    return;
                }
            }

            var sceneName = _pending;
            var operation = _pendingOperation;
            _pending = null;
            _pendingOperation = null;
            foreach (var go in Engine.LiveObjects().Where(go => go.transform.parent == null && !go.KeptOnLoad))
            {
                Engine.DestroyNow(go);
            }

            var previous = _active;
            SetActive(sceneName);
            Debug.Log($"Scene {sceneName} is active");
            Engine.Raise(activeSceneChanged, previous, _active);
            Engine.Raise(sceneLoaded, _active, LoadSceneMode.Single);
            if (operation != null)
            {
                operation.progress = 1f;
                operation.isDone = true;
            }
        }
    }
}
