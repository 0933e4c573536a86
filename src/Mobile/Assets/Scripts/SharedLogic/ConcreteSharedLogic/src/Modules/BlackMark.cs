/*
 * Tracks a byte count of marks, stored in a SafeByte, as module state. Marks are added with an
 * overflow guard and spent only when enough remain, and the default state holds one mark.
 */
using MessagePack;
using SharedLogic.Core;
using ConcreteSharedLogic.Modules;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]

    public class BlackMarkModuleState
    {
        [Key(0)]
        public SafeByte AmountOfMarks;
    }
    public class BlackMarkModule : ModuleBase<BlackMarkModuleState>
    {
        public BlackMarkModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {

        }

        public byte GetMarksAmount()
        {
            return State.AmountOfMarks.Value;
        }

        internal void AddMark(byte amount)
        {
            // The sum is computed as an int, and the add happens only if it stays below 255: 250 +
            // 4 gives 254, while 250 + 5 is ignored silently.
            if (State.AmountOfMarks.Value + amount < byte.MaxValue)
                State.AmountOfMarks.Value += amount;
        }

        internal bool SpendMarks(byte amount)
        {
            var m = State.AmountOfMarks.Value;
            // If amount exceeds the balance, it returns false and leaves the count unchanged;
            // spending exactly the balance leaves 0.
            if (m >= amount)
            {
                State.AmountOfMarks.Value -= amount;
                return true;
            }
            return false;
        }

        protected override void MakeDefaultStateProtected()
        {
            // The SafeByte is created here because the state class does not initialize it.
            State = new BlackMarkModuleState
            {
                AmountOfMarks = new SafeByte()
            };
            State.AmountOfMarks.Value = 1; //def Value
        }
    }
}
