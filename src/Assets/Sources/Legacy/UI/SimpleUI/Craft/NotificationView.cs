/*
 * Animates one notification from a timer: Play sets _time to 0, Update adds the frame time, and
 * UpdateView derives position and alpha from it. A new Show restarts the animation and replaces
 * the text, so only the latest notification is visible. Once all phases have passed, CancelAll
 * hides it and sets _time to -1.
 */
using TMPro;
using UI;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Craft.CraftNotifications
{
    /// <summary>
    /// Всплывающее уведомление: текст (и иконка) выезжает из MovementStartPos, проявляется, держится и гаснет
    /// по времени из NotificationViewData. Показывает уведомления UI.Notifications своего типа.
    /// </summary>
    public class NotificationView : MonoBehaviour, INotifController
    {
        [SerializeField] private NotifType _notifType;
        [SerializeField] private NotificationViewData _data;
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Image _icon;

        private NotificationViewData _current;
        private Vector3 _restPosition;
        /// <summary>
        /// -1 means idle: Update skips and ShowsAny is false.
        /// </summary>
        private float _time = -1f;

        public NotifType NotifType => _notifType;

        public bool ShowsAny => _time >= 0f;

        private void Awake()
        {
            _restPosition = transform.localPosition;
            _canvasGroup.alpha = 0f;
        }

        public bool Show(NotifSettings settings)
        {
            _icon.sprite = settings.Icon;
            _icon.enabled = settings.Icon != null;
            Play(_data, settings.Text);
            // Always true, so Notifications.Add does not log this view's notifications as not
            // shown.
            return true;
        }

        public void Show(NotificationViewData data, string text)
        {
            _icon.enabled = false;
            Play(data, text);
        }

        public void CancelAll()
        {
            _time = -1f;
            _canvasGroup.alpha = 0f;
            transform.localPosition = _restPosition;
        }

        private void Play(NotificationViewData data, string text)
        {
            _current = data;
            _text.text = text;
            _time = 0f;
            UpdateView();
        }

        private void Update()
        {
            if (_time < 0f)
                return;

            _time += Time.deltaTime;
            UpdateView();
        }

        private void UpdateView()
        {
            // Example: MovementTime 0.5 and _time 0.25 put the view halfway from MovementStartPos
            // to rest; MovementTime 0 places it at rest at once.
            var movement = _current.MovementTime > 0f ? Mathf.Clamp01(_time / _current.MovementTime) : 1f;
            transform.localPosition = Vector3.Lerp(_current.MovementStartPos, _restPosition, movement);

            // Example: ShowTime 0.2, DelayTime 2 and HideTime 0.5 fade in until 0.2, hold until
            // 2.2 and fade out until 2.7; at 2.45 alpha is 0.5.
            var hideStart = _current.ShowTime + _current.DelayTime;
            // With ShowTime 0 this branch is skipped from the first frame, so there is no division
            // by zero. HideTime 0 likewise goes straight from the hold to CancelAll.
            if (_time < _current.ShowTime)
            {
                _canvasGroup.alpha = _time / _current.ShowTime;
            }
            else if (_time < hideStart)
            {
                _canvasGroup.alpha = 1f;
            }
            else if (_time < hideStart + _current.HideTime)
            {
                _canvasGroup.alpha = 1f - (_time - hideStart) / _current.HideTime;
            }
            else
            {
                CancelAll();
            }
        }
    }
}
