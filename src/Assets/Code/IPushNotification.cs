using UnityEngine;

/// <summary>
/// Локальные push-уведомления устройства.
/// </summary>
public interface IPushNotification
{
    void SendNotif(int id, long delaySeconds, string title, string desc, Color color);
    void CancelNotif(int id);
}
