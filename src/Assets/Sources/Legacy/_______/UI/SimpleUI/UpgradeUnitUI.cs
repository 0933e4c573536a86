/*
 * Fills the upgrade panel from a BuildItem; with null it shows the localized not-selected text.
 */
using ConcreteSharedLogic.src.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    /// <summary>
    /// Панель улучшения постройки: иконка и название следующего уровня выбранной постройки.
    /// </summary>
    public class UpgradeUnitUI : MonoBehaviour
    {
        [SerializeField] private Image _mainIcon;
        [SerializeField] private TextMeshProUGUI _textLabel;

        public void Init(BuildItem item)
        {
            _mainIcon.sprite = item?.LoadIcon();
            // For null the sprite is null and the color transparent, so the Image draws nothing
            // while staying enabled.
            _mainIcon.color = item != null ? Color.white : Color.clear;
            _textLabel.text = GameLocalization.Localize(item != null ? item.GetNameKey() : "upgrade_object_not_selected_key");
        }
    }
}
