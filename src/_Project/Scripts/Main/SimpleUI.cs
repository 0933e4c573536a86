using System;
using System.Collections.Generic;
using UnityEngine;

namespace SimpleUI
{
    public class SimpleUI : SingletonMonoBehaviour<SimpleUI>
    {
        private readonly Dictionary<Type, Component> _views = new Dictionary<Type, Component>();

        [SerializeField] private Canvas _canvas;
        
        public event Action<Type> OnSetAsLastSibling = t => { };

        /// <summary>
        ///     Preload (if needed) and return UI instance
        /// </summary>
        /// <typeparam name="T">Type of UI we need.</typeparam>
        public T GetOrCreate<T>() where T : Component
        {
            Preload<T>();
            return Get<T>();
        }

        /// <summary>
        ///     Return UI instance without preload.
        /// </summary>
        /// <typeparam name="T">Type of UI we need.</typeparam>
        public T Get<T>() where T : Component
        {
            return _views.ContainsKey(typeof(T)) ? _views[typeof(T)] as T : null;
        }

        public Canvas GetCanvas()
        {
            return _canvas;
        }

        /// <summary>
        ///     Preload UI and set it to the canvas transform as child
        /// </summary>
        /// <typeparam name="T">Type of UI we need.</typeparam>
        public void Preload<T>() where T : Component
        {
            if (_views.ContainsKey(typeof(T)))
            {
                if (_views[typeof(T)] == null)
                    _views.Remove(typeof(T));
                else
                    return;
            }

            var loadUI = Resources.Load("UI/" + typeof(T).Name);
            if (loadUI == null)
                throw new Exception("try to load null UI/" + typeof(T).Name);
            var ui = Instantiate(loadUI, _canvas.transform, false) as GameObject;
            if (ui == null)
                throw new Exception("try to instaniate null UI/" + typeof(T).Name);
            ui.SetActive(false);

            _views.Add(typeof(T), ui.GetComponent<T>());
        }

        /// <summary>
        ///     Show UI and set it on top.
        /// </summary>
        /// <typeparam name="T">Type of UI we need to show.</typeparam>
        public void Show<T>() where T : Component
        {
            Preload<T>();
            var rectTransform = Get<T>();
            rectTransform.transform.SetAsLastSibling();
            var gObj = Get<T>();
            gObj.gameObject.SetActive(true);
            OnSetAsLastSibling(typeof(T));
        }

        /// <summary>
        ///     Hide UI.
        /// </summary>
        /// <typeparam name="T">Type of UI we need to hide.</typeparam>
        public void Hide<T>() where T : Component
        {
            var component = Get<T>();
            if (component != null) component.gameObject.SetActive(false);
        }

        /// <summary>
        ///     Destroy UI.
        /// </summary>
        /// <typeparam name="T">Type of UI we need to destroy.</typeparam>

        public void Destroy<T>() where T : Component
        {
            var component = Get<T>();
            if (component != null)
            {
                Destroy(component.gameObject);
                _views.Remove(typeof(T));
            }
        }

        /// <summary>
        ///     Close all active screens.
        /// </summary>
        public void CloseAll()
        {
            foreach (var view in _views)
            {
                view.Value.gameObject.SetActive(false);
            }
        }

        /// <summary>
        ///     return true if gameobject is active and has high transform.GetSiblingIndex.
        /// </summary>
        public bool IsLastActiveSibling<T>() where T : Component
        {
            if (!_views.ContainsKey(typeof(T)))
                return false;
            var view = _views[typeof(T)] as T;
            if (!view.gameObject.activeInHierarchy)
                return false;
            var index = view.transform.GetSiblingIndex();
            foreach (var v in _views)
            {
                if (!v.Value.gameObject.activeInHierarchy || v.Value.transform.GetSiblingIndex() <= index)
                    continue;
                return false;
            }

            return true;
        }

        public bool IsActiveAny()
        {
            foreach (var view in _views)
            {
                if (view.Value.gameObject.activeInHierarchy)
                    return true;
            }

            return false;
        }
    }
}
