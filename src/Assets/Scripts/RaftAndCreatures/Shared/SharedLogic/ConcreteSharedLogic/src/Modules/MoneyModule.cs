/*
 * Holds the player's money balance, starting at 30, with adding and conditional spending; a failed
 * spend reports the shortfall through OnSpendMoneyFalse.
 */
using System;
using MessagePack;
using SharedLogic;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class MoneyModuleState
    {
        [Key(0)]
        public SafeLong AmountOfMoney;
    }
    public class MoneyModule : ModuleBase<MoneyModuleState>
    {
        public Action<uint> OnSpendMoneyFalse;

        public MoneyModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public long GetMoneyAmount()
        {
            return State.AmountOfMoney.Value;
        }

        internal void AddMoney(uint amount)
        {
            State.AmountOfMoney.Value += amount;
        }

        internal bool SpendMoney(uint amount)
        {
            var moneyBefore = State.AmountOfMoney.Value;

            // The long minus uint arithmetic is done in long, so the difference can go negative
            // instead of wrapping.
            if (moneyBefore - amount >= 0)
            {
                State.AmountOfMoney.Value -= amount;
                return true;
            }

            // Reports how much is missing; a balance of 30 and a cost of 50 reports 20 and leaves
            // the balance unchanged.
            OnSpendMoneyFalse?.Invoke(Convert.ToUInt32(Math.Abs(moneyBefore - amount)));
            return false;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new MoneyModuleState() {AmountOfMoney = new SafeLong()};
            State.AmountOfMoney.Value = 30;
        }
    }
}
