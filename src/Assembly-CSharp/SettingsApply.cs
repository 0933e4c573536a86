/*
 * Replaces every click listener on the nearest parent Button with SettingsController.ApplySettings
 * at Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Settings;
public class SettingsApply : MonoBehaviour
{
    private Button _applyButton;

    private void Start()
    {
        GetComponentInParent<Button>().onClick.RemoveAllListeners();
        GetComponentInParent<Button>().onClick.AddListener(SettingsController.ApplySettings);
    }
}
