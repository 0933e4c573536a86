/*
 * Keeps trades as item-delivery quotas: each trade id maps an item id hash to how many of that
 * item are needed and how many have been added. RegisterTrade builds the quotas from a drop's item
 * list, AddItemsFromPlayerInvetory moves items one at a time from a player inventory stack until
 * the quota for that item is met, and IsCompleted checks every quota. OnChange notifies listeners
 * when deliveries are made or a trade is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.Core;
using SharedLogic.Extensions;
using UnityEngine;

namespace ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class TradeIteInfo
    {
        /// <summary>
        /// Stored as a byte, so RegisterTrade's cast keeps only the low 8 bits of a larger count;
        /// in an unchecked context 300 becomes 44.
        /// </summary>
        [Key(0)] public byte Needed;
        [Key(1)] public byte Added;
    }

    [MessagePackObject]
    public class TradeStateModule
    {
        /// <summary>
        /// Outer key is the trade id, inner key is the item id hash from ComputeHash.
        /// </summary>
        [Key(0)] public Dictionary<int, Dictionary<int, TradeIteInfo>> Trades;
    }

    public class ItemsTradeModule : ModuleBase<TradeStateModule>
    {
        /// <summary>
        /// Starts as an empty delegate, so the direct calls below need no null check.
        /// </summary>
        public Action OnChange = delegate { };

        public ItemsTradeModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public Dictionary<int, TradeIteInfo> GetInfo(int tradeId)
        {
            return State.Trades.ContainsKey(tradeId) ? State.Trades[tradeId] : null;
        }

        internal bool Exist(int tradeId)
        {
            return State.Trades.ContainsKey(tradeId);
        }

        internal bool IsCompleted(int tradeId)
        {
            // Throws KeyNotFoundException for an unknown trade id; a trade with no items counts as
            // completed.
            foreach (var val in State.Trades[tradeId])
            {
                if (val.Value.Added < val.Value.Needed)
                {
                    return false;
                }
            }

            return true;
        }

        internal void AddItemsFromPlayerInvetory(int tradeId, int stackIndex)
        {
            var inventory = SharedLogic.Get<PlayerInventoryModule>();
            var stack = inventory.GetAt(stackIndex);
            var info = State.Trades[tradeId];
            int itemHash = 0;
            foreach (var val in info)
            {
                if (val.Key == stack.ItemHash)
                {
                    itemHash = val.Key;
                    break;
                }
            }

            Debug.Log(itemHash);
            // 0 serves as the "no matching item" value, so an item whose hash is 0 is never
            // accepted.
            if (itemHash == 0)
            {
                return;
            }

            Debug.Log("dasdasds");
            // Stops when the stack runs out or the quota is met; for example, needed 5, added 2
            // and a stack of 10 moves 3 items.
            while (stack.Count > 0 && info[itemHash].Added < info[itemHash].Needed)
            {
                inventory.RemoveOneAt(stackIndex);
                info[itemHash].Added++;
            }

            OnChange.Invoke();
        }

        internal int RegisterTrade(string dropId)
        {
            // Picks the smallest unused id starting at 1; with ids 1, 2 and 4 taken, the new trade
            // gets 3.
            for (int i = 1; i < int.MaxValue; i++)
            {
                if (!State.Trades.ContainsKey(i))
                {
                    var drop = SharedLogic.Get<DropModule>().GetDrop(dropId);
                    State.Trades.Add(i, new Dictionary<int, TradeIteInfo>());
                    foreach (var item in drop.Items)
                    {
                        // Dictionary.Add throws ArgumentException if the drop lists the same item
                        // id twice.
                        State.Trades[i].Add(item.ID.ComputeHash(),
                            new TradeIteInfo {Needed = (byte) item.Count, Added = 0});
                    }

                    return i;
                }
            }

            throw new OverflowException("Trades");
        }

        internal void UnRegisterTrade(int tradeId)
        {
            if (State.Trades.ContainsKey(tradeId))
            {
                State.Trades.Remove(tradeId);
                // Listeners are notified only when a trade was actually removed.
                OnChange();
            }
        }


        protected override void MakeDefaultStateProtected()
        {
            State = new TradeStateModule();
            State.Trades = new Dictionary<int, Dictionary<int, TradeIteInfo>>();
        }
    }
}
