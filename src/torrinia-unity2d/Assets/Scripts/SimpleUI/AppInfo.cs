/*
 * Shows, once on start, "V." followed by the application version and then the device model in
 * parentheses, with no space between them.
 */
using SimpleUI.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class AppInfo : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;

        private void Start()
        {
            _text.text = ($"V.{Application.version}") + $"({SystemInfo.deviceModel})";
        }

    }
}
