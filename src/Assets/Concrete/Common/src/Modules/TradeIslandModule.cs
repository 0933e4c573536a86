/*
 * MessagePack-serialized state record with two integers about the last trade and an
 * integer-to-integer rewards map; keys 0 to 2 fix each field's serialized position.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.Extensions;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject(false)]
    public class TradeIslandModuleState
    {
        [Key(0)]
        public int LastTradeIdHashName;
        [Key(1)]
        public int LastTradeId;
        [Key(2)]
        public Dictionary<int, int> Rewards;
    }
}
