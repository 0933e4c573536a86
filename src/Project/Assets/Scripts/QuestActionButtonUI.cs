/*
 * Empty MonoBehaviour with no fields and no-op Start and Update methods.
 */
using ConcreteSharedLogic.Modules;
using Core.Settings;
using DarkTonic.MasterAudio;
using SimpleUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestActionButtonUI : MonoBehaviour
{

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
