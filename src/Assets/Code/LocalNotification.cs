using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Локальные уведомления. Уведомления устройства не подключены: запланированные хранятся здесь и пишутся в лог.
/// </summary>
public class LocalNotification : IPushNotification
{
    private readonly Dictionary<int, string> _scheduled = new Dictionary<int, string>();

    public void SendNotif(int id, long delaySeconds, string title, string desc, Color color)
    {
        _scheduled[id] = title + ": " + desc;
        Debug.Log(string.Format("Local notification {0} in {1} s: {2}", id, delaySeconds, _scheduled[id]));
    }

    public void CancelNotif(int id)
    {
        _scheduled.Remove(id);
        Debug.Log(string.Format("Local notification {0} canceled", id));
    }
}
