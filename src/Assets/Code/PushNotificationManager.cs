/// <summary>
/// Exposes one static IPushNotification, a LocalNotification, used by NotifyController.
/// </summary>
public class PushNotificationManager
{
    public static IPushNotification IPush = new LocalNotification();
}
