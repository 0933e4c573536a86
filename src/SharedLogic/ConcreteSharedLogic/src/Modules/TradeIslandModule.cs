/*
 * Runs a single trader offer at a time. CreateNew picks a trade config for the player's level,
 * registers it with ItemsTradeModule, and keeps its id and a hashed reward list in State.
 * GetReward pays out by mail once the trade reports completion, then resets the state. Trade and
 * item ids are stored as ComputeHash values and turned back into strings through lookup tables, so
 * AfterSetState must build _tradeHashes before GetTradeId or GetReward run. LastTradeId 0 means no
 * trade is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.Extensions;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class TradeIslandModule : ModuleBase<TradeIslandModuleState>
    {
        /// <summary>
        /// Maps each trade config's hashed id back to its id string; filled in AfterSetState.
        /// </summary>
        private Dictionary<int, string> _tradeHashes;

        public TradeIslandModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        internal void CreateNew()
        {
            // Drops any earlier trade first so only one stays registered.
            SharedLogic.Get<ItemsTradeModule>().UnRegisterTrade(State.LastTradeId);

            var trades = Definitions.GetAll<TradeConfig>();
            var level = SharedLogic.Get<ExperienceModule>().GetLvl();
            TradeConfig currentTrade = null;

            // Each config whose MinLevel..MaxLevel range holds the level replaces the previous
            // match, so the last match in enumeration order wins.
            foreach (var trade in trades)
            {
                if (trade.MaxLevel >= level && trade.MinLevel <= level)
                {
                    currentTrade = trade;
                }
            }

            if (currentTrade == null)
            {
                // When no range fits, for example a level above every MaxLevel, falls back to the
                // first config with the highest MaxLevel.
                currentTrade = trades.First(k => k.MaxLevel == trades.Max(c => c.MaxLevel));
            }

            State.LastTradeIdHashName = currentTrade.TradeId.ComputeHash();
            State.LastTradeId = SharedLogic.Get<ItemsTradeModule>().RegisterTrade(currentTrade.TradeId);

            // Rewards
            var drop = SharedLogic.Get<DropModule>().GetDrop(currentTrade.RewardID);
            var rewards = new Dictionary<int, int>();
            foreach (var item in drop.Items)
            {
                // Rewards are keyed by hashed item id; two drop items with the same id would make
                // Add throw.
                rewards.Add(item.ID.ComputeHash(), item.Count);
            }
            State.Rewards = rewards;


            AnalManager.TradeStarted(currentTrade.TradeId, SharedLogic.Get<ExperienceModule>().GetLvl(),
                SharedLogic.Get<ItemsTradeModule>().GetInfo(State.LastTradeId));
        }

        protected override void AfterSetState()
        {
            var trades = Definitions.GetAll<TradeConfig>();
            _tradeHashes = new Dictionary<int, string>();
            foreach (TradeConfig trade in trades)
            {
                // Add throws if two configs share an id or a hash.
                _tradeHashes.Add(trade.TradeId.ComputeHash(), trade.TradeId);
            }
        }

        public Dictionary<int, TradeIteInfo> GetInfo()
        {
            return SharedLogic.Get<ItemsTradeModule>().GetInfo(State.LastTradeId);
        }

        /// <summary>
        /// Returns a default pair, key and value 0, when no trade is active; otherwise the first
        /// reward, and First throws if Rewards is empty.
        /// </summary>
        public KeyValuePair<int, int> FirstReward()
        {
            if (!IsActive())
            {
                return new KeyValuePair<int, int>();
            }
            else
            {
                return State.Rewards.First();
            }
        }

        public bool IsActive()
        {
            return State.LastTradeId != 0;
        }

        public string GetTradeId()
        {
            if (!IsActive())
            {
                return null;
            }
            else
            {
                return _tradeHashes[State.LastTradeIdHashName];
            }
        }

        internal void AddItemsFromPlayerStorage(int stackIndex)
        {
            Debug.Log("adding");
            if (!IsActive())
            {
                return;
            }


            SharedLogic.Get<ItemsTradeModule>().AddItemsFromPlayerInvetory(State.LastTradeId, stackIndex);
        }

        internal void GetReward()
        {
            if (!IsActive() || !IsCompleted())
            {
                return;
            }

            // Read before the state is reset, so the analytics call at the end still has it.
            var tradeId = _tradeHashes[State.LastTradeIdHashName];

            var mails = new Dictionary<string, int>();
            foreach (KeyValuePair<int, int> reward in State.Rewards)
            {
                try
                {
                    // Hashes missing from ItemsHashMap, and duplicate item ids, land in the catch
                    // and are logged and skipped.
                    mails.Add(Definitions.ItemsHashMap[reward.Key],
                        reward.Value);
                }
                catch (Exception)
                {
                    Debug.LogError("Can not add " + reward.Key);
                }
            }

            foreach (KeyValuePair<string, int> valuePair in mails)
            {
                SharedLogic.Get<MailStorageModule>().AddLootbox(valuePair.Key, valuePair.Value, "LootboxFromTrade", true, -1L);
            }

            // Clearing the id and rewards makes IsActive false, so a second call pays nothing.
            SharedLogic.Get<ItemsTradeModule>().UnRegisterTrade(State.LastTradeId);
            State.LastTradeId = 0;
            State.Rewards = null;
            SharedLogic.Get<RandomIslandsGeneratorModule>().DeactivateTraderIslands();

            AnalManager.TradeEnded(tradeId, SharedLogic.Get<ExperienceModule>().GetLvl(), mails);
        }

        /// <summary>
        /// Passes LastTradeId on unchanged, including 0 when no trade is active.
        /// </summary>
        public bool IsCompleted()
        {
            return SharedLogic.Get<ItemsTradeModule>().IsCompleted(State.LastTradeId);
        }

        /// <summary>
        /// Unlike GetReward, this keeps State.Rewards and leaves the trader islands as they are.
        /// </summary>
        public void ForceDisable()
        {
            if (!IsActive())
            {
                return;
            }
            SharedLogic.Get<ItemsTradeModule>().UnRegisterTrade(State.LastTradeId);
            State.LastTradeId = 0;
        }
    }
}
