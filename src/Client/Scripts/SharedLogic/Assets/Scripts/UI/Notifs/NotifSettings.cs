using UnityEngine;

namespace UI
{
    /// <summary>
    /// Внутриигровое уведомление: текст, иконка и тип (тип выбирает, какой INotifController его покажет).
    /// </summary>
    public class NotifSettings
    {
        public string Text { get; }
        public Sprite Icon { get; }
        public NotifType Type { get; }

        public NotifSettings(string text, Sprite icon = null, NotifType type = NotifType.Default)
        {
            Text = text;
            Icon = icon;
            Type = type;
        }
    }
}
