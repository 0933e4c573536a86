/*
 * Checks SharedTime and the code built on it: the device clock in local mode, the synced time
 * under SyncedClock, and the failure when time is not synced. It then checks that TimeModule's
 * play time survives a save and reload, and that DelayedActionManager runs work once both synced
 * time and frame time have moved far enough. Engine.RunFrame is given seconds of frame time, while
 * SyncedClock moves the synced time.
 */
using System;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using SimpleUI.Inventory;
using UnityEngine;
using Xunit;
using Windows = SimpleUI.SimpleUI;

namespace Tests.Energy
{
    public class TimeTests
    {
        [Fact]
        public void SharedTime_IsTheDeviceClockInLocalMode_AndTheServerTimeOnceSynced()
        {
            using (new World())
            {
                _ = UnitySharedLogic.Instance;
                // DateTime.UtcNow in milliseconds, read first so it is a lower bound for the
                // SharedTime value read next.
                var now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
                Assert.InRange(SharedTime.GetTimestamp(), now, now + 1000);

                using (new SyncedClock(1_000_000))
                {
                    Assert.InRange(SharedTime.GetTimestamp(), 1_000_000, 1_001_000);
                    // GetTimestamp(false) ignores the synced time and still gives the device
                    // clock.
                    Assert.InRange(SharedTime.GetTimestamp(false), now, now + 1000);
                    // Less than a second passes, so the timestamp of about 1 000 000 ms converts
                    // to 1000 s.
                    Assert.Equal(1_000, SharedTime.FromMSToSec(SharedTime.GetTimestamp()));
                }
            }
        }

        [Fact]
        public void UnsyncedServerTime_StopsTheSaving_AndThrows()
        {
            using (new World())
            {
                _ = UnitySharedLogic.Instance;
                // A frame lets UnitySharedLogic start before the clock takes over time.
                World.Frames(1);
                using (new SyncedClock())
                {
                    // Clearing Synced makes a timestamp request throw and turns saving off.
                    SharedTime.Synced = false;
                    Assert.Throws<Exception>(() => SharedTime.GetTimestamp());
                    Assert.False(UnitySharedLogic.Instance.CanSave);
                }
            }
        }

        [Fact]
        public void ThePlayTimeClock_CountsFromTheFirstStart_AndResetRestartsIt()
        {
            using (new World())
            using (var clock = new SyncedClock())
            {
                // A new shared logic records its start time from the synced clock.
                var logic = ConcreteSLCreater.CreateNewSharedLogic();
                var time = logic.Get<TimeModule>();
                Assert.InRange(time.GetStartTime(), clock.Now, clock.Now + 1000);

                clock.Advance(60_000);
                logic.UpdateSerializedState();
                // Rebuilding from the serialized state keeps the start time, so 60 s later it
                // reports about 60 000 ms.
                time = ConcreteSLCreater.CreateNewSharedLogic(logic.SerialisedState).Get<TimeModule>();
                Assert.InRange(time.GetTimeSinceStart(), 60_000, 61_000);

                time.Reset();
                Assert.InRange(time.GetTimeSinceStart(), 0, 1000);
            }
        }

        [Fact]
        public void TheFabriquePanel_HasTheDelayedActionManagerUpdateFabriquesEvery10s_CheckedEvery5s()
        {
            using (new World())
            using (var clock = new SyncedClock())
            {
                var logic = UnitySharedLogic.Instance.SharedLogic;
                var sawmill = logic.Get<FabriquesModule>().RegisterNew("furniture_sawmill");
                var inventoryId = logic.Get<FabriquesModule>().GetConcreteFabriqueinfo(sawmill).InventoryId;
                logic.Get<StoragesModule>().Add(inventoryId, "res_wood", 2);
                // Opening the panel once starts the periodic update, which keeps running after the
                // panel is hidden.
                Windows.Instance.GetOrCreate<InventoryView>().ShowWithFabrique(sawmill);
                World.Frames(1);
                Windows.Instance.Hide<InventoryView>();

                clock.Advance(10_000);
                // The check runs every 5 s of frame time: 4 s is too soon, and the fifth second
                // turns the 10 s of synced time into one batch of two planks.
                Engine.RunFrame(4f);
                Assert.Equal(0, logic.Get<StoragesModule>().Count(inventoryId, "res_plank"));
                Engine.RunFrame(1f);
                Assert.Equal(2, logic.Get<StoragesModule>().Count(inventoryId, "res_plank"));

                // The next 10 s of synced time and 5 s of frames give the second batch.
                clock.Advance(10_000);
                Engine.RunFrame(5f);
                Assert.Equal(4, logic.Get<StoragesModule>().Count(inventoryId, "res_plank"));
            }
        }

        [Fact]
        public void ADelayedAction_RunsOnceWhenDue()
        {
            using (new World())
            using (var clock = new SyncedClock())
            {
                var runs = 0;
                // The action is due after 10 s; 5 s of frames with no synced time passed does not
                // run it.
                DelayedActionManager.Instance.SetDelayedAction(() => runs++, 10);
                Engine.RunFrame(5f);
                Assert.Equal(0, runs);

                clock.Advance(10_000);
                Engine.RunFrame(5f);
                // A further period finds nothing left to run, so the count stays at 1.
                clock.Advance(10_000);
                Engine.RunFrame(5f);
                Assert.Equal(1, runs);
            }
        }
    }
}
