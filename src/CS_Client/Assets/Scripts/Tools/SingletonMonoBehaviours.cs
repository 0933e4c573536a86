using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Реестр всех синглтонов SingletonMonoBehaviour.
/// </summary>
public static class SingletonMonoBehaviours
{
    internal static readonly Dictionary<Type, MonoBehaviour> Instances = new Dictionary<Type, MonoBehaviour>();

    /// <summary>
    /// Уничтожает все синглтоны; следующий Instance создаст их заново.
    /// </summary>
    public static void DestroyAll()
    {
        foreach (var instance in Instances.Values.ToList())
        {
            if (instance != null)
            {
                Object.Destroy(instance.gameObject);
            }
        }

        Instances.Clear();
    }
}
