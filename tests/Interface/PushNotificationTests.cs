/*
 * Replaces the push backend with a recording Device and sets up NotifyController on it. Tests then
 * drive it through Engine.Pause and the event-notification calls, checking the ids, delays and
 * titles scheduled and the ids cancelled. PushNotificationManager.IPush is static, so every test
 * saves it first and restores it in finally. That keeps the fake from leaking into other tests
 * even when an assertion throws.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;
using Xunit;

namespace Tests.Interface
{
    public class PushNotificationTests
    {
        /// <summary>The device's side of local notifications: what was scheduled and cancelled.</summary>
        private sealed class Device : IPushNotification
        {
            public readonly List<(int Id, long Delay, string Title)> Sent = new List<(int, long, string)>();
            public readonly List<int> Cancelled = new List<int>();

            public void SendNotif(int id, long delaySeconds, string title, string desc, Color color)
            {
                Sent.Add((id, delaySeconds, title));
            }

            public void CancelNotif(int id)
            {
                Cancelled.Add(id);
            }
        }

        /// <summary>
        /// English is set so titles match literal strings. IPush is assigned before Setup, so the
        /// controller is set up while the fake is installed.
        /// </summary>
        private static Device InstallDevice()
        {
            GameLocalization.ChangeLanguage(GameLocalization.LanguageType.en);
            var device = new Device();
            PushNotificationManager.IPush = device;
            NotifyController.Instance.Setup();
            return device;
        }

        // Leaving the game schedules the first-day pushes once; coming back cancels them.
        [Fact]
        public void Pause_SchedulesTheFirstDayPushesOnce_AndResumeCancelsThem()
        {
            using (new World())
            {
                var saved = PushNotificationManager.IPush;
                try
                {
                    var device = InstallDevice();

                    // Pausing schedules seven pushes, ids 1 to 7, from 900 s (15 minutes) up to
                    // 10800 s (3 hours).
                    Engine.Pause(true);
                    Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, device.Sent.Select(s => s.Id));
                    Assert.Equal(new long[] { 900, 1800, 2700, 3600, 5400, 7200, 10800 }, device.Sent.Select(s => s.Delay));
                    Assert.Equal("The sea is waiting", device.Sent[0].Title);

                    // Resuming cancels the same seven ids, in the same order.
                    Engine.Pause(false);
                    Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, device.Cancelled);

                    device.Sent.Clear();
                    // A second pause within the same World schedules nothing, so the first-day set
                    // is sent only once.
                    Engine.Pause(true);
                    Assert.Empty(device.Sent);
                }
                finally
                {
                    PushNotificationManager.IPush = saved;
                }
            }
        }

        [Fact]
        public void EventPush_IsNotSentAgainWithinItsCoolDown_UnlessCancelledBeforeItFired()
        {
            using (new World())
            {
                var saved = PushNotificationManager.IPush;
                try
                {
                    var device = InstallDevice();

                    // The second send with the same type falls inside the cool-down and is
                    // dropped, so FoodChest's id 102 goes out once.
                    NotifyController.Instance.SendEventNotif(EventNotificationType.FoodChest, 600);
                    NotifyController.Instance.SendEventNotif(EventNotificationType.FoodChest, 600);
                    Assert.Equal(new[] { 102 }, device.Sent.Select(s => s.Id));
                    Assert.Equal(GameLocalization.Localize("push_event_foodchest_title"), device.Sent[0].Title);

                    NotifyController.Instance.CancelEventNotif(EventNotificationType.FoodChest);
                    // Cancelling twice records only one cancellation of 102.
                    NotifyController.Instance.CancelEventNotif(EventNotificationType.FoodChest);
                    Assert.Equal(new[] { 102 }, device.Cancelled);
                    // After a cancellation, the next send goes out again, bringing the count to 2.
                    NotifyController.Instance.SendEventNotif(EventNotificationType.FoodChest, 600);
                    Assert.Equal(2, device.Sent.Count);
                }
                finally
                {
                    PushNotificationManager.IPush = saved;
                }
            }
        }

        // The event pushes wait TIME_SINCE_START_TO_SHOW_EVENT_NOTIF (5184 s) after the player's first start.
        [Fact]
        public void EventPushes_WaitTheirTimeAfterTheFirstStart()
        {
            using (new World())
            {
                var saved = PushNotificationManager.IPush;
                // SharedTime.Synced is static as well, so it is saved and restored alongside
                // IPush.
                var synced = SharedTime.Synced;
                try
                {
                    var device = InstallDevice();
                    SharedTime.Synced = true;
                    var logic = UnitySharedLogic.Instance.SharedLogic;
                    logic.Get<EnergyModule>().SpendEnergy(1);

                    Engine.Pause(true);
                    Engine.Pause(false);
                    // Right after the first start, the event push with id 100 is not yet
                    // scheduled.
                    Assert.DoesNotContain(device.Sent, s => s.Id == 100);

                    // StartTime is held in milliseconds. Moving it back 5185 s puts the first
                    // start one second past the 5184 s wait, so the next pause includes id 100.
                    Fields.Get<TimeStorage>(logic.Get<TimeModule>(), "State").StartTime -= 5185 * 1000L;
                    Engine.Pause(true);
                    Assert.Contains(device.Sent, s => s.Id == 100);
                }
                finally
                {
                    SharedTime.Synced = synced;
                    PushNotificationManager.IPush = saved;
                }
            }
        }
    }
}
