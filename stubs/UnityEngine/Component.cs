// Engine stand-in: UnityEngine.Component, Behaviour and MonoBehaviour (coroutines, Invoke), driven by Engine.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each component's owner and lifecycle flags, forwards every lookup to the owning
    /// GameObject, and hands enable changes, coroutines and Invoke calls to Engine.
    /// </summary>
    public class Component : Object
    {
        private GameObject _gameObject;

        internal bool Awoken;
        internal bool Started;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?.transform;

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        internal void Attach(GameObject owner)
        {
            _gameObject = owner;
        }

        internal override string GetName()
        {
            return _gameObject?.name;
        }

        internal override void SetName(string value)
        {
            _gameObject.name = value;
        }

        public bool CompareTag(string value)
        {
            return _gameObject.CompareTag(value);
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }

                _enabled = value;
                if (gameObject == null || !gameObject.activeInHierarchy || !Awoken)
                {
                    return;
                }

                if (value)
                {
                    Engine.Enable(this);
                }
                else
                {
                    Engine.Disable(this);
                }
            }
        }

        internal void SetEnabledQuiet(bool value)
        {
            _enabled = value;
        }

        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Only the IEnumerator overload exists; Unity can also start a coroutine from a method
        /// name.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }

            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }

            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutines(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        /// <summary>
        /// Cancels every Invoke of this script; Unity also has an overload that cancels a single
        /// method name.
        /// </summary>
        public void CancelInvoke()
        {
            Engine.CancelInvokes(this);
        }
    }
}
