using System;

/// <summary>
/// Сохраняемое состояние уведомления о событии: запланировано ли оно и когда срабатывает (unix-время, с).
/// </summary>
public class EventNotification
{
    public bool IsSended;
    public long SendTime;

    /// <summary>
    /// Уведомление этого типа сработало (или сработает) меньше чем coolDown назад.
    /// </summary>
    public bool InCoolDown(TimeSpan coolDown)
    {
        return SendTime > 0 && Now() < SendTime + (long)coolDown.TotalSeconds;
    }

    public void SetSended(int seconds)
    {
        IsSended = true;
        SendTime = Now() + seconds;
    }

    /// <summary>
    /// Отмена: если уведомление ещё не сработало, оно не считается отправленным.
    /// </summary>
    public void SetCanceled()
    {
        IsSended = false;
        if (SendTime > Now())
        {
            SendTime = 0;
        }
    }

    private static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
