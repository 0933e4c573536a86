using UnityEngine;

namespace GALMEZA.Plugins.Splunk
{
    /// <summary>
    /// Фасад удалённого логирования (Splunk). Сервис за ним не подключён: сессия открывается только в логе.
    /// </summary>
    public static class SplunkController
    {
        public static bool IsSessionStarted { get; private set; }

        public static void Init()
        {
            IsSessionStarted = true;
            Debug.Log("Splunk session started");
        }
    }
}
