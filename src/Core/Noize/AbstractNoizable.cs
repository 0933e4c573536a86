/*
 * Base for components that react to noise. Each instance sits in the shared static NoizablesCache
 * list only while it is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Noize
{
public  abstract class AbstractNoizable : MonoBehaviour, INoizable
{
    public static List<AbstractNoizable> NoizablesCache = new List<AbstractNoizable>();

    protected virtual void OnEnable()
    {
        NoizablesCache.Add(this);
    }

    protected virtual void OnDisable()
    {
        NoizablesCache.Remove(this);
    }

    public abstract void Listen();
}
}
