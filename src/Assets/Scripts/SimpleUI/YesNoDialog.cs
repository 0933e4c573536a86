/*
 * Shows a reusable dialog with a title, text and up to two buttons. Show fills one shared instance
 * and rebinds its buttons on every call. Each button closes the dialog first and then runs its
 * optional action. DestroyCurrent removes the dialog without running any action.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.YesNoDialog
{
    /// <summary>
    /// Диалог с заголовком, текстом и одной или двумя кнопками. Кнопка закрывает диалог и вызывает своё действие.
    /// </summary>
    public class YesNoDialog : PopUp
    {
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Button _button1;
        [SerializeField] private TextMeshProUGUI _button1Text;
        [SerializeField] private Button _button2;
        [SerializeField] private TextMeshProUGUI _button2Text;

        /// <summary>
        /// Passing only button1 gives a one-button dialog, because button2 defaults to null and is
        /// hidden.
        /// </summary>
        public static void Show(string title, string text, string button1, Action onButton1 = null, string button2 = null, Action onButton2 = null)
        {
            // The dialog comes from GetOrCreate, so repeated calls refill one instance.
            var dialog = SimpleUI.Instance.GetOrCreate<YesNoDialog>();
            dialog._title.text = title;
            dialog._text.text = text;
            dialog.SetupButton(dialog._button1, dialog._button1Text, button1, onButton1);
            dialog.SetupButton(dialog._button2, dialog._button2Text, button2, onButton2);
            dialog.ShowWindow();
            SimpleUI.Instance.Show<YesNoDialog>();
        }

        /// <summary>
        /// Убирает текущий диалог, не вызывая действий его кнопок.
        /// </summary>
        public static void DestroyCurrent()
        {
            SimpleUI.Instance.Destroy<YesNoDialog>();
        }

        private void SetupButton(Button button, TextMeshProUGUI label, string caption, Action onClick)
        {
            // A null caption hides the button; an empty string still shows it.
            button.gameObject.SetActive(caption != null);
            label.text = caption;
            // Drops the callbacks from the previous Show, so a reused dialog never fires an
            // earlier action.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                // The window closes before the action runs; a null action only closes it.
                DisableWindow();
                if (onClick != null)
                {
                    onClick();
                }
            });
        }
    }
}
