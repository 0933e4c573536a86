/*
 * Test module whose state records every result returned by the Sum command. GetSums hands out a
 * copy of that list.
 */
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using SharedLogic;
using SharedLogic.Core;

namespace ConcreteSharedLogic.Modules
{
    public class ExampleModule2 : ModuleBase<ExampleState>
    {
        public ExampleModule2(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        [SharedLogicCommand]
        internal int Sum(int a, int b)
        {
            var result = a + b;
            State.CalculatedSums.Add(result);
            return a + b;
        }

        public List<int> GetSums()
        {
            return State.CalculatedSums.ToList();
        }

        /// <summary>
        /// Sum appends to CalculatedSums without a null check, so the default state must create the
        /// list.
        /// </summary>
        protected override void MakeDefaultStateProtected()
        {
            State = new ExampleState()
            {
                CalculatedSums = new List<int>()
            };
        }
    }

    [MessagePackObject()]
    public class Experience
    {
        [Key(0)]
        public SafeFloat XP;
    }
}
