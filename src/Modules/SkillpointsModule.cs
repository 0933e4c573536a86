/*
 * Stores the player's skill point balance in a SafeInt. It awards one point on each
 * ExperienceModule level-up, lets a command spend points, and raises OnPointsUpdate after each
 * change.
 */
using System;
using MessagePack;
using ConcreteSharedLogic.Modules;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{

    [MessagePackObject]
    public sealed class SkillpointsState
    {
        [Key(0)]
        public SafeInt Value;
    }

    public class SkillpointsModule : ModuleBase<SkillpointsState>
    {
        public event Action OnPointsUpdate = () => {};

        public SkillpointsModule(SharedLogicCore sharedLogic) : base(sharedLogic) { }

        /// <summary>
        /// The balance is capped at 999999, so 999998 plus 5 ends at 999999.
        /// </summary>
        internal void AddPoints(uint value)
        {
            State.Value.Value += (int)value;
            if (State.Value.Value > 999999)
                State.Value.Value = 999999;
            OnPointsUpdate();
        }
        /// <summary>
        /// Throws before changing anything when the balance is below count, so this path never
        /// drives the balance negative.
        /// </summary>
        [SharedLogicCommand]
        internal void Consume(uint count)
        {
            if(State.Value.Value < count)
                throw new ArgumentException("not enough points for consume");
            State.Value.Value -= (int)count;
            OnPointsUpdate();
        }

        public uint GetPoints() => (uint)State.Value.Value;

        protected override void AfterSetState()
        {
            base.AfterSetState();
            SharedLogic.Get<ExperienceModule>().OnLevelUp += () => AddPoints(1);
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new SkillpointsState() { Value = new SafeInt() };
            State.Value.Value = 0;
        }
    }
}
