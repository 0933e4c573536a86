/*
 * Finds a Building in the scene at Start and keeps it.
 */
using Core.Building;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Buildbutton : MonoBehaviour
{
    Building _builder;

    void Start()
    {
        _builder = FindObjectOfType<Building>();
    }
}
