/*
 * Schedules local push notifications while the app is in the background and cancels them when it
 * returns, with delays read from PushConfig definitions and live timers from shared-logic modules.
 * Setup must run first. It resolves config values, fetches the modules now or once shared logic
 * finishes initialising, and clears anything left from an earlier session. On pause, seven
 * first-day notifications are scheduled once per install, guarded by the StartPush player pref,
 * and event notifications are scheduled from the current energy, travel and shop timers. Event
 * notifications go through per-type EventNotifications records, which apply a cooldown and
 * remember whether one is pending.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NotifyController : SingletonMonoBehaviour<NotifyController>
{
    private const string FOOD_EVENT_SHOP_RES_ID = "ShopAppChestFood";
    /// <summary>
    /// Shop entry whose remaining time drives the FoodChest notification; resolved once in Setup.
    /// </summary>
    private ShopResource _foodEventShopRes;
    private EnergyModule _energyModule;
    private RaftTravelModule _raftTravelModule;
    private SharedLogic.ConcreteSharedLogic.src.Modules.ShopModule _shopModule;
    /// <summary>
    /// Only a default: Setup overwrites it with the config Offset, and SendAllEventNotifs
    /// multiplies it by 1000 before comparing it with timestamps.
    /// </summary>
    private long TIME_SINCE_START_TO_SHOW_EVENT_NOTIF = 5184;

    public void Setup()
    {
        // First throws if no shop resource has this id, so Setup fails instead of leaving the
        // field null.
        _foodEventShopRes = (Definitions.GetAll<ShopResource>()).First(x => x.id == FOOD_EVENT_SHOP_RES_ID);
        var pushConfigs = Definitions.GetAll<SharedLogic.ConcreteSharedLogic.src.Items.PushConfig>();
        TIME_SINCE_START_TO_SHOW_EVENT_NOTIF = pushConfigs.First(c => c.Id == "TIME_SINCE_START_TO_SHOW_EVENT_NOTIF").Offset;

        // Modules can only be fetched after shared logic is initialised; otherwise Init waits for
        // the initialisation event.
        if (SingletonMonoBehaviour<UnitySharedLogic>.Instance.IsInitialized)
        {
            Init();
        }
        else
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.OnSlInitialized += OnSlInitializedHandler;
        }

        // Runs at startup, when the app is in the foreground, so notifications scheduled before
        // the last close are removed.
        CancelFirstDayNotifs();
        CancelAllEventNotifs();
    }

    /// <summary>
    /// Unity calls this with true when the app is backgrounded and false on resume, so
    /// notifications exist only while the app is away.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SendFirstDayNotifs();
            SendAllEventNotifs();
        }
        else
        {
            CancelFirstDayNotifs();
            CancelAllEventNotifs();
        }

    }


    private void Init()
    {
        _energyModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EnergyModule>();
        _raftTravelModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>();
        _shopModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.ShopModule>();
    }

    private void CancelFirstDayNotifs()
    {

        // A zero flag means SendFirstDayNotifs has never run, so there is nothing to cancel; once
        // it is set, every resume cancels IDs 1–7.
        if (PlayerPrefs.GetInt("StartPush", 0) == 0)
            return;

        PushNotificationManager.IPush.CancelNotif(1);
        PushNotificationManager.IPush.CancelNotif(2);
        PushNotificationManager.IPush.CancelNotif(3);
        PushNotificationManager.IPush.CancelNotif(4);
        PushNotificationManager.IPush.CancelNotif(5);
        PushNotificationManager.IPush.CancelNotif(6);
        PushNotificationManager.IPush.CancelNotif(7);
    }

    private void SendFirstDayNotifs()
    {
        // The flag set below stops any later pause from scheduling this series again.
        if (PlayerPrefs.GetInt("StartPush", 0) != 0)
            return;


        var pushConfigs = Definitions.GetAll<SharedLogic.ConcreteSharedLogic.src.Items.PushConfig>();
        var time = 0L;

        // The flag is set before scheduling, so a missing config Id that throws below still marks
        // the series as done.
        PlayerPrefs.SetInt("StartPush", 1);
        // IDs 1–7 must match the ones cancelled in CancelFirstDayNotifs; each delay is the Offset
        // of the matching PushConfig.
        var id = 1;
        time = pushConfigs.First(c => c.Id == "push_firstday_15min").Offset;
        var title = GameLocalization.Localize("push_firstday_15min_title");
        var desc = GameLocalization.Localize("push_firstday_15min_desc");
        PushNotificationManager.IPush.SendNotif(id, time, title, desc, Color.red);

        id = 2;
        time = pushConfigs.First(c => c.Id == "push_firstday_30min").Offset;
        title = GameLocalization.Localize("push_firstday_30min_title");
        desc = GameLocalization.Localize("push_firstday_30min_desc");
        PushNotificationManager.IPush.SendNotif(id, time, title, desc, Color.red);

        id = 3;
        time = pushConfigs.First(c => c.Id == "push_firstday_45min").Offset;
        title = GameLocalization.Localize("push_firstday_45min_title");
        desc = GameLocalization.Localize("push_firstday_45min_desc");

        PushNotificationManager.IPush.SendNotif(id, time, title, desc, Color.red);

        id = 4;
        time = pushConfigs.First(c => c.Id == "push_firstday_60min").Offset;
        title = GameLocalization.Localize("push_firstday_60min_title");
        desc = GameLocalization.Localize("push_firstday_60min_desc");

        PushNotificationManager.IPush.SendNotif(id, time, title, desc, Color.red);

        id = 5;
        time = pushConfigs.First(c => c.Id == "push_firstday_90min").Offset;
        title = GameLocalization.Localize("push_firstday_90min_title");
        desc = GameLocalization.Localize("push_firstday_90min_desc");

        PushNotificationManager.IPush.SendNotif(id, time, title, desc, Color.red);

        id = 6;
        time = pushConfigs.First(c => c.Id == "push_firstday_120min").Offset;
        title = GameLocalization.Localize("push_firstday_120min_title");
        desc = GameLocalization.Localize("push_firstday_120min_desc");

        PushNotificationManager.IPush.SendNotif(id, time, title, desc, Color.red);

        id = 7;
        time = pushConfigs.First(c => c.Id == "push_firstday_180min").Offset;
        title = GameLocalization.Localize("push_firstday_180min_title");
        desc = GameLocalization.Localize("push_firstday_180min_desc");

        PushNotificationManager.IPush.SendNotif(id, time, title, desc, Color.red);
    }

    private void OnSlInitializedHandler()
    {
        // Unsubscribing first means Init runs only once, even if the event fires again.
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.OnSlInitialized -= OnSlInitializedHandler;
        Init();
    }

    private void SendAllEventNotifs()
    {
        // If shared logic is not initialised or time is not synced, no event notification is
        // scheduled on this pause.
        if (!SingletonMonoBehaviour<UnitySharedLogic>.Instance.IsInitialized)
            return;

        if (!SharedTime.Synced)
            return;

        var timeModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TimeModule>();

        // Example: a start time of 1,000,000 and an offset of 60 give 1,060,000, so events are
        // sent only once the synced timestamp reaches that value.
        if (timeModule.GetStartTime() + TIME_SINCE_START_TO_SHOW_EVENT_NOTIF * 1000 <= SharedTime.GetTimestamp())
        {
            // The cast truncates the value; zero or less means energy is already full, so nothing
            // is scheduled.
            var t = (int)_energyModule.GetTimeToRefreshAllEnergy();
            if (t > 0)
            {
                SendEventNotif(EventNotificationType.EnergyRecovery, t);
            }

            // Fast travel is skipped, and the remaining travel time is converted from milliseconds
            // to seconds before it is used as the delay.
            if (_raftTravelModule.GetIsTravel() && !_raftTravelModule.GetIsFastTravel())
            {
                var timeInS = SharedTime.FromMSToSec(_raftTravelModule.GetRemainedTravelTimeInMS());
                if (timeInS > 0)
                {
                    SendEventNotif(EventNotificationType.EndTravel, (int)timeInS);
                }
            }

            // A positive time left on the food shop entry becomes the delay of the FoodChest
            // notification.
            var cd = _shopModule.GetTimeLeft(_foodEventShopRes);
            if (cd > 0)
            {
                SendEventNotif(EventNotificationType.FoodChest, (int)cd);
            }
        }
    }

    private void CancelAllEventNotifs()
    {
        CancelEventNotif(EventNotificationType.EnergyRecovery);
        CancelEventNotif(EventNotificationType.EndTravel);
        CancelEventNotif(EventNotificationType.FoodChest);
    }

    private int GetEventNotifID(EventNotificationType type)
    {
        // Example: enum value 2 gives ID 102, which keeps event IDs apart from the first-day IDs
        // 1–7.
        return 100 + (int)type;
    }

    public void SendEventNotif(EventNotificationType type, int time)
    {
        // The stored record decides the outcome: while it is in cooldown the call is dropped;
        // otherwise it is marked sent with this delay and saved before the push is scheduled.
        var notif = EventNotifications.Get(type);
        var cd = EventNotifications.GetCoolDown(type);
        if (notif.InCoolDown(cd))
            return;

        notif.SetSended(time);
        EventNotifications.Save(notif, type);
        PushNotificationManager.IPush.SendNotif(GetEventNotifID(type), time, EventNotifications.GetTitle(type), EventNotifications.GetDesc(type), Color.red);
    }

    public void CancelEventNotif(EventNotificationType type)
    {
        var notif = EventNotifications.Get(type);
        // Only records marked as sent are cancelled, so repeated cancels neither rewrite saved
        // state nor call the push API.
        if (notif.IsSended)
        {
            notif.SetCanceled();
            EventNotifications.Save(notif, type);
            PushNotificationManager.IPush.CancelNotif(GetEventNotifID(type));
        }
    }
}
