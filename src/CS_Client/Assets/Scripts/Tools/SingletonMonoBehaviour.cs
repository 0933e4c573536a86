using UnityEngine;

/// <summary>
/// Базовый класс синглтона-компонента. Instance находит объект на сцене или создаёт его:
/// из префаба Resources "Singletones/ИмяТипа", если он есть, иначе пустой объект с компонентом.
/// Синглтон переживает загрузку сцен, повторный экземпляр со сцены уничтожается;
/// SingletonMonoBehaviours.DestroyAll() уничтожает все.
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    private const string PrefabPath = "Singletones/";

    public static bool HasInstance
    {
        get { return GetRegistered() != null; }
    }

    public static T Instance
    {
        get
        {
            var instance = GetRegistered();
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }

            if (instance == null)
            {
                instance = Create();
            }

            return instance;
        }
    }

    private static T GetRegistered()
    {
        MonoBehaviour instance;
        SingletonMonoBehaviours.Instances.TryGetValue(typeof(T), out instance);
        return instance as T;
    }

    private static T Create()
    {
        var prefab = Resources.Load<GameObject>(PrefabPath + typeof(T).Name);
        var gameObject = prefab != null ? Instantiate(prefab) : new GameObject(typeof(T).Name, typeof(T));
        gameObject.name = typeof(T).Name;
        return gameObject.GetComponent<T>();
    }

    private void Awake()
    {
        var registered = GetRegistered();
        if (registered != null && registered != this)
        {
            Destroy(gameObject);
            return;
        }

        SingletonMonoBehaviours.Instances[typeof(T)] = this;
        DontDestroyOnLoad(gameObject);
        OnAwake();
    }

    private void OnDestroy()
    {
        if (GetRegistered() == this)
        {
            SingletonMonoBehaviours.Instances.Remove(typeof(T));
        }

        OnReleaseResource();
    }

    /// <summary>
    /// Вызывается из Awake после регистрации экземпляра.
    /// </summary>
    protected virtual void OnAwake()
    {
    }

    /// <summary>
    /// Вызывается при уничтожении объекта.
    /// </summary>
    protected virtual void OnReleaseResource()
    {
    }
}
