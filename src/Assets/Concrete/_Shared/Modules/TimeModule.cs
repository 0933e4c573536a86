/*
 * Keeps a persisted start timestamp and reports the time elapsed since it, in the units of
 * SharedTime.GetTimestamp. GetStartTime fills a zero StartTime with the current time on first
 * read, so even a query can change state; Reset restarts the count from now.
 */
using MessagePack;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;




namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject(false)]
    public class TimeStorage
    {
        [Key(0)]
        public long StartTime;
    }

    public class TimeModule : ModuleBase<TimeStorage>
    {
        public TimeModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        internal long GetTimeSinceStart()
        {
            long startTime = GetStartTime();
            long currentTime = SharedTime.GetTimestamp();
            
            return currentTime - startTime;
        }

        internal long GetStartTime()
        {
            long stateTime = State.StartTime;
            
            // Zero marks an unset start; the first read stores the current time, so
            // GetTimeSinceStart then returns about 0.
            if (stateTime == 0)
                State.StartTime = SharedTime.GetTimestamp();

            return State.StartTime;
        }
        
        [SharedLogicCommand]
        internal void Reset()
        {
            MakeDefaultStateProtected();
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new TimeStorage()
            {
                StartTime = SharedTime.GetTimestamp()
            };
        }
    }
}
