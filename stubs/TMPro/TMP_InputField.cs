// Stands in for TextMeshPro (TMPro): TMP_InputField keeps its text; a new text invokes onValueChanged, as in TMP.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [SerializeField]
        private string _text = string.Empty;

        [SerializeField]
        private OnChangeEvent _onValueChanged = new OnChangeEvent();

        /// <summary>Null is kept as an empty string; a new text invokes onValueChanged.</summary>
        public string text
        {
            get { return _text; }
            set
            {
                var newText = value ?? string.Empty;
                if (_text == newText)
                {
                    return;
                }

                _text = newText;
                _onValueChanged.Invoke(newText);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }
    }
}
