using System;
using ConcreteSharedLogic.src;
using SharedLogic.SharedLogic.src.Core;

namespace Tests.Energy
{
    /// <summary>
    /// The game's clock, set through its own server time sync (SharedTime.SyncTime) with the local mode off: while it
    /// lives, SharedTime answers Now plus the real milliseconds since the clock was made. It makes UnitySharedLogic first,
    /// whose Awake turns the local mode on; meanwhile a save goes the online way (to no server).
    /// </summary>
    public sealed class SyncedClock : IDisposable
    {
        private readonly bool _useLocalState;
        /// <summary>
        /// Both are read in field initializers, before UnitySharedLogic is touched, so Dispose can
        /// put back the state from before this clock.
        /// </summary>
        private readonly bool _synced = SharedTime.Synced;
        /// <summary>
        /// All syncs use this same base tick, so Advance moves the answered time by exactly the
        /// milliseconds given.
        /// </summary>
        private readonly long _ticks = SharedTime.GetTicks();

        public SyncedClock(long now = 1_500_000_000_000)
        {
            // UnitySharedLogic's Awake turns the local mode on. Making it first lets the next
            // lines turn the mode off for good, instead of Awake undoing them later.
            _ = UnitySharedLogic.Instance;
            _useLocalState = UnitySharedLogic.UseLocalState;
            UnitySharedLogic.UseLocalState = false;
            Set(now);
        }

        public long Now { get; private set; }

        public void Advance(long milliseconds)
        {
            Set(Now + milliseconds);
        }

        private void Set(long now)
        {
            Now = now;
            // The server time is passed as 8 bytes of .NET ticks, 10,000 per ms. For example,
            // 1,500,000,000,000 ms becomes 15,000,000,000,000,000 ticks.
            SharedTime.SyncTime(BitConverter.GetBytes(now * TimeSpan.TicksPerMillisecond), _ticks);
        }

        public void Dispose()
        {
            // Only the mode and the synced flag are restored; the synced time itself is left as
            // last set.
            UnitySharedLogic.UseLocalState = _useLocalState;
            SharedTime.Synced = _synced;
        }
    }
}
