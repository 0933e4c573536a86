/*
 * Passive view for one list entry: callers set its icon, id and count and read back the id and
 * toggle, and it holds no logic of its own.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class FurnUnitUI : MonoBehaviour
    {
        private string _id;
        [SerializeField] private Image _mainIcon;
        [SerializeField] private Toggle _toggle;
        [SerializeField] private TextMeshProUGUI _textMeshPro;

        public void SetCount(int count)
        {
            // Counts of 1 or less leave the label blank, so 1 shows nothing and 3 shows "3".
            _textMeshPro.text = count <= 1 ? string.Empty : count.ToString();
        }

        public void SetID(string id)
        {
            _id = id;
        }

        public void SetActive(bool state)
        {
            gameObject.SetActive(state);
        }
        
        public string GetID()
        {
            return _id;
        }

        public void Init(Sprite mainIcon)
        {
            _mainIcon.sprite = mainIcon;
        }

        public Toggle GetToggle()
        {
            return _toggle;
        }
    }
}
