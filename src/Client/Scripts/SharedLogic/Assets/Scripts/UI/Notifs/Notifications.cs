/*
 * Routes a notification to the first active INotifController whose NotifType matches, and logs the
 * type and text when none exists or Show returns false.
 */
using System.Linq;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Внутриигровые уведомления: отдаёт уведомление активному на сцене INotifController его типа.
    /// </summary>
    public static class Notifications
    {
        public static void Add(NotifSettings settings)
        {
            // The whole scene is searched on every Add.
            var controller = Object.FindObjectsOfType<MonoBehaviour>()
                .OfType<INotifController>()
                .FirstOrDefault(c => c.NotifType == settings.Type);

            if (controller == null || !controller.Show(settings))
            {
                Debug.Log(string.Format("Notification {0} not shown: {1}", settings.Type, settings.Text));
            }
        }
    }
}
