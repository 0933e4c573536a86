/*
 * Reloads the currently loaded level when RestartScene is called.
 */
using Core.Character.AI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Restarter : MonoBehaviour
{
    public void RestartScene()
    {
        Application.LoadLevel(Application.loadedLevel);
    }
}
