/*
 * Maps each serialized IslandPath's NameKey to its Time when Start runs; GetTime returns that
 * time, or 0 for an unknown key or before Start. A repeated NameKey makes Dictionary.Add throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Area : MonoBehaviour
{
    [SerializeField]
    List<IslandPath> _islandPaths;

    private Dictionary<string, float> _activePaths = new Dictionary<string, float>();

    private void Start()
    {
        foreach(var island in _islandPaths)
        {
            _activePaths.Add(island.NameKey, island.Time);
        }
    }

    public float GetTime(string key)
    {
        if (_activePaths.ContainsKey(key))
        {
            return _activePaths[key];
        }
        else
        {
            return 0;
        }
    }

    [Serializable]
    public class IslandPath{
        public string NameKey;
        public float Time;
    }
}
