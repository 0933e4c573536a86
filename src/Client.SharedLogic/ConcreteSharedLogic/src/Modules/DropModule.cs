/*
 * Produces item drops by rolling three levels of dice tables. A root table chosen by drop id
 * yields a definition whose slots name tier tables, each tier roll names a block table, and each
 * block roll yields an item and a count. Tables are built from the definitions whenever state is
 * set, and all of them use the persisted seed. Each table's generator is rebuilt at the current
 * step when the table is fetched, and the step is incremented after every drop, so a drop's dice
 * rolls follow from the seed and step stored in its result. Two further methods read the
 * definitions directly, without rolling, to report the heaviest item or every reachable item of a
 * drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.SharedLogic.src.Core;
using GALMEZA;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class DropModule : ModuleBase<DropState>
    {
        /// <summary>
        /// Plain pair of item id and count, returned by GetAllPossibleDrop.
        /// </summary>
        public class DropObject
        {
            public string Id;
            public int    Count;
        }
        public DropModule(SharedLogicCore sharedLogic) : base(sharedLogic) { }

        /// <summary>
        /// Process-wide unseeded generator shared by every instance and used only for durability
        /// multipliers in GetItems, so those values do not follow the persisted seed and step.
        /// </summary>
        private static Random _random = new Random();
        
        /// <summary>
        /// Step counter kept in state so it persists with the module; every table fetch passes it
        /// to SetRandomStep.
        /// </summary>
        private ulong _step { get => State.Step; set => State.Step = value; }

        /// <summary>
        /// Maps from id to table, filled by the Cache methods in AfterSetState; every lookup method
        /// throws if an id is absent.
        /// </summary>
        private Dictionary<string, RootDiceTable>    _rootCache;
        private Dictionary<string, TierDiceTable>    _tierCache;
        private Dictionary<string, BlockDiceTable>   _blockCache;
        
        /// <summary>
        /// Groups every RootDiceDef by DropId: the first definition of an id creates a table seeded
        /// with State.Seed, and each later one with the same id adds another unit to it. Each call
        /// replaces the cache rather than merging into it.
        /// </summary>
        private void CacheRootTables()
        {
            List<RootDiceDef> defs = Definitions.GetAll<RootDiceDef>();
            _rootCache             = new Dictionary<string, RootDiceTable>();
            foreach (var def in defs)
            {
                RootDiceTable table = null;
                if (_rootCache.ContainsKey(def.DropId))
                    table = _rootCache[def.DropId];
                else
                {
                    table = new RootDiceTable(State.Seed);
                    _rootCache.Add(def.DropId, table);
                }
                table.AddUnit(new RootDiceUnit(def));
            }
        }
        /// <summary>
        /// Same grouping as CacheRootTables, keyed by TierId.
        /// </summary>
        private void CacheTierTables()
        {
            List<TierDiceDef> defs = Definitions.GetAll<TierDiceDef>();
            _tierCache             = new Dictionary<string, TierDiceTable>();
            foreach (var def in defs)
            {
                TierDiceTable table = null;
                if (_tierCache.ContainsKey(def.TierId))
                    table = _tierCache[def.TierId];
                else
                {
                    table = new TierDiceTable(State.Seed);
                    _tierCache.Add(def.TierId, table);
                }
                table.AddUnit(new TierDiceUnit(def));
            }
        }
        /// <summary>
        /// Same grouping keyed by BlockId, so one block id can hold many item units.
        /// </summary>
        private void CacheBlockTables()
        {
            List<BlockDiceDef> defs = Definitions.GetAll<BlockDiceDef>();
            _blockCache             = new Dictionary<string, BlockDiceTable>();
            foreach (var def in defs)
            {
                BlockDiceTable table = null;
                if (_blockCache.ContainsKey(def.BlockId))
                    table = _blockCache[def.BlockId];
                else
                {
                    table = new BlockDiceTable(State.Seed);
                    _blockCache.Add(def.BlockId, table);
                }
                table.AddUnit(new BlockDiceUnit(def));
            }
        }

        /// <summary>
        /// Overwrites the stored step before rolling, so the caller chooses the step; afterwards
        /// the stored step is step + 1.
        /// </summary>
        public DropResult GetDrop(string dropId, ulong step)
        {
            _step = step;
            return GetDrop(dropId);
        }
        /// <summary>
        /// Rolls one root unit, turns its non-empty slots into tier tables, rolls those to pick
        /// block tables, and rolls each block once for an item. Every table is reset to the same
        /// current step when it is fetched.
        /// </summary>
        public DropResult GetDrop(string dropId)
        {
            RootDiceTable rootDT   = GetRootDiceTable(dropId);
            RootDiceUnit  rootUnit = rootDT.Dice();

            string[] tierIds         = GetTierIds(rootUnit.Definition);
            TierDiceTable[] tierTabs = GetTierDiceTables(tierIds);

            BlockDiceTable[] blockTabs     = GetBlockDiceTables(tierTabs);
            List<DropResultItem> dropItems = GetItems(blockTabs);

            // Built before IncreaseStep, so the result records the step that produced it, and the
            // next drop uses the following step.
            DropResult result = new DropResult(_step, State.Seed, dropItems);
			IncreaseStep();
            return result;
        }

        /// <summary>
        /// Deterministic estimate with no rolling. It takes the tier id named most often across the
        /// slots of this drop's root definitions, then that tier's block with the greatest weight,
        /// then that block's item with the greatest weight. Ties keep the first entry met, and
        /// weights of zero or less are never chosen because each maximum starts at 0.
        /// </summary>
        public string GetMostPossibleItemIdInDrop(string dropId)
        {
            IEnumerable<RootDiceDef> itemsInDrop = Definitions.GetAll<RootDiceDef>().Where(c => (c as RootDiceDef).DropId == dropId);
            List<TierDiceDef> tierDiceDefs = Definitions.GetAll<TierDiceDef>();
            List<BlockDiceDef> blockDices = Definitions.GetAll<BlockDiceDef>();

            Dictionary<string, int> tierDictionary = new Dictionary<string, int>();
            foreach (var item in itemsInDrop)
            {
                foreach (var slot in item.Slots)
                {
                    if (!tierDictionary.ContainsKey(slot))
                        tierDictionary[slot] = 1;
                    else
                        tierDictionary[slot]++;
                }
            }

            string tier = string.Empty;
            int maxAppears = 0;

            // Example: slots [a, b] and [a] give a=2 and b=1, so tier a is chosen.
            foreach (var tierPair in tierDictionary)
            {
                if (tierPair.Value > maxAppears)
                {
                    tier = tierPair.Key;
                    maxAppears = tierPair.Value;
                }
            }

            IEnumerable<TierDiceDef> tieredDices = tierDiceDefs.Where(c => c.TierId == tier);
            string block = string.Empty;
            float maxPossible = 0;
            foreach (var cube in tieredDices)
            {
                if (cube.Weight > maxPossible)
                {
                    block = cube.BlockId;
                    maxPossible = cube.Weight;
                }
            }

            IEnumerable<BlockDiceDef> blockIds = blockDices.Where(c => c.BlockId == block);

            string itemId = string.Empty;
            maxPossible = 0;
            foreach (var item in blockIds)
            {
                if (item.Weight > maxPossible)
                {
                    itemId = item.Id;
                    maxPossible = item.Weight;
                }
            }

            // Reached when no entry with positive weight is found at some level, including for an
            // unknown drop id; the exception names itemId rather than the drop id.
            if (String.IsNullOrEmpty(itemId))
                throw new ArgumentOutOfRangeException("itemId");

            return itemId;
        }

        /// <summary>
        /// Lists every block definition reachable from the drop without rolling: distinct tier ids
        /// from all root slots, then distinct block ids from those tiers, then every item entry of
        /// those blocks. Items are not merged, so an id found in two blocks appears twice; an
        /// unknown drop id gives an empty list.
        /// </summary>
        public List<DropObject> GetAllPossibleDrop(string dropId)
        {
            var allitems = Definitions.GetAll<RootDiceDef>();
            var alltiers = Definitions.GetAll<TierDiceDef>();
            var allcubes = Definitions.GetAll<BlockDiceDef>();

            var itemsInDrop = allitems.FindAll(x => x.DropId == dropId);
            var allTiersInDropId = new List<string>();
            for (var i = 0; i < itemsInDrop.Count(); i++)
            {
                foreach (string tier in itemsInDrop[i].Slots)
                    allTiersInDropId.Add(tier);
            }
            allTiersInDropId = allTiersInDropId.Distinct().ToList();

            var allBlockIds = new List<string>();
            for (var i = 0; i < allTiersInDropId.Count; i++)
            {
                var cubesInDrop = alltiers.FindAll(x => x.TierId == allTiersInDropId[i]);

                for (var j = 0; j < cubesInDrop.Count; j++)
                {
                    allBlockIds.Add(cubesInDrop[j].BlockId);
                }
            }

            allBlockIds = allBlockIds.Distinct().ToList();

            var listCubes = new List<DropObject>();
            for (var i = 0; i < allBlockIds.Count; i++)
            {
                var cubeIds = allcubes.Where(x => x.BlockId == allBlockIds[i]);
                foreach (var cubeId in cubeIds)
                {
                    listCubes.Add(new DropObject { Id = cubeId.Id, Count = cubeId.Count});
                }
            }
            return listCubes;
        }

        /// <summary>
        /// Throws when the drop id has no table; before AfterSetState has run, the cache itself is
        /// null and the lookup fails as well.
        /// </summary>
        internal RootDiceTable GetRootDiceTable(string dropId)
        {
            if (!_rootCache.ContainsKey(dropId))
                throw new System.NullReferenceException(string.Format("Root table with id:{0} not found in cache",dropId));
            
            var table = _rootCache[dropId];
            // Rebuilds the shared table's generator from its seed and the current step, rather
            // than letting it continue from earlier rolls.
            table.SetRandomStep(_step);
            return table;
            
        }
        /// <summary>
        /// Skips null or empty slots and keeps the order of the rest.
        /// </summary>
        internal string[] GetTierIds(RootDiceDef def)
        {
            var list = new List<string>();
            foreach (var slot in def.Slots)
            {
                if (!string.IsNullOrEmpty(slot))
                    list.Add(slot);
            }

            return list.ToArray();
        }
        /// <summary>
        /// Returns one table per id in order; a repeated tier id yields the same table instance
        /// twice.
        /// </summary>
        internal TierDiceTable[] GetTierDiceTables(string[] tierIds)
        {
            var tables = new TierDiceTable[tierIds.Length];
            for (int i = 0; i < tierIds.Length; i++)
            {
                var table = GetTierDiceTable(tierIds[i]);
                    tables[i] = table;
            }
            return tables;
        }
        internal TierDiceTable GetTierDiceTable(string tierId)
        {
            if (!_tierCache.ContainsKey(tierId))
                throw new System.NullReferenceException(string.Format("Tier table with id: {0} not found in cache",tierId));
            
            var table = _tierCache[tierId];
            table.SetRandomStep(_step);
            return table;
            
        }
        /// <summary>
        /// Rolls each tier table once and fetches the block table it names. A tier instance that
        /// occurs more than once rerolls until it gives a block it has not yet given in this call.
        /// When the blocks of all its units are already taken, the slot is skipped, so the result
        /// can be shorter than the input.
        /// </summary>
        internal BlockDiceTable[] GetBlockDiceTables(TierDiceTable[] tierDiceTables)
        {
            List<BlockDiceTable> blockTables = new List<BlockDiceTable>();
            var blocks = new Dictionary<TierDiceTable, List<string>>();
            for (int i = 0; i < tierDiceTables.Length; i++)
            {
                if (!blocks.ContainsKey(tierDiceTables[i]))
                    blocks.Add(tierDiceTables[i],new List<string>());

                var unit = tierDiceTables[i].Dice();
                var block = unit.Definition.BlockId;
                bool loop = true;
                // Example: tier t listed twice, with blocks X and Y. The first pass takes X, and
                // the second rerolls every X until it gets Y; a third t would find both taken and
                // be skipped.
                while(blocks[tierDiceTables[i]].Contains(block))
                {
                    // Checked before every reroll; once every unit's block is taken, this slot is
                    // given up.
                    if (tierDiceTables[i].Units.All(c => blocks[tierDiceTables[i]].Contains(c.Definition.BlockId)))
                    {
                        loop = false;
                        break;
                    }

                    unit = tierDiceTables[i].Dice();
                    block = unit.Definition.BlockId;
                }

                if (!loop)
                    continue;
                
                blocks[tierDiceTables[i]].Add(block);
                var blockTable = GetBlockDiceTable(block);
                blockTables.Add(blockTable);
            }
            return blockTables.ToArray();
        }
        internal BlockDiceTable GetBlockDiceTable(string blockId)
        {
            if (!_blockCache.ContainsKey(blockId))
                throw new NullReferenceException(string.Format("Block with id: {0} not found in cache",blockId));
            
            var table = _blockCache[blockId];
            table.SetRandomStep(_step);
            return table;
            
        }

        /// <summary>
        /// Rolls each block table once and maps item id to count; a repeated id keeps the last
        /// count.
        /// </summary>
        internal Dictionary<string, int> GetItemPairs(BlockDiceTable[] tables)
        {
            Dictionary<string, int> pairs = new Dictionary<string, int>();
            for (int i = 0; i < tables.Length; i++)
            {
                var unit = tables[i].Dice();
                pairs[unit.Definition.Id] = unit.Definition.Count;
            }
            return pairs;
        }
        /// <summary>
        /// Rolls each block table once. An item whose GameItem definition implements IDurabityble
        /// is split into Count entries of count 1, each with its own multiplier from NextFloat
        /// between the definition's min and max. Any other item gives a single entry with the full
        /// count and multiplier 1.
        /// </summary>
        internal List<DropResultItem> GetItems(BlockDiceTable[] tables)
        {
            var items = new List<DropResultItem>();
            for (int i = 0; i != tables.Length; i++)
            {
                var unit = tables[i].Dice();
                int count = unit.Definition.Count;

                var pair = global::ConcreteSharedLogic.src.Items.Definitions.Get<GameItem>(unit.Definition.Id);
                bool isDur = pair is IDurabityble;
                if (isDur)
                {
                    // Example: Count 3 on a durable item adds three entries of count 1, and Count
                    // 0 adds none.
                    for(; count > 0; count --)
                        items.Add(new DropResultItem(unit.Definition.Id, 1, _random.NextFloat(unit.Definition.DurabilityMinMult, unit.Definition.DurabilityMaxMult)));
                }
                else
                    items.Add(new DropResultItem(unit.Definition.Id, count, 1));
            }
            return items;
        }

        #region RandomImplementation

        private void IncreaseStep()
        {
            _step ++;
        }
        #endregion

        /// <summary>
        /// Rebuilds all three caches whenever state is set, so the tables use the new state's seed;
        /// GetDrop needs this to have run.
        /// </summary>
        protected override void AfterSetState()
        {
            CacheRootTables();
            CacheTierTables();
            CacheBlockTables();
        }

        protected override void MakeDefaultStateProtected()
        {
            // New state gets a random non-negative seed and starts at step 0.
            State = new DropState
            {
                Seed = new Random().Next(),
                Step = 0,
            };
        }
    }

    /// <summary>
    /// Dice table that owns a SharedRandom built from a seed; SetRandomStep changes only the step
    /// and keeps that seed.
    /// </summary>
    public abstract class AbstractDropTable<T> : AbstractDiceTable<T> where T : IDiceUnit
    {
        private SharedRandom _rnd;
        
        protected AbstractDropTable(int seed)
        {
            _rnd = new SharedRandom(seed);
        }

        public void SetRandomStep(ulong step)
        {
            // Replaces the generator rather than advancing it, reusing the seed read from the
            // current one.
            _rnd = new SharedRandom(_rnd.Seed, step);
        }
    }

    public sealed class RootDiceTable : AbstractDropTable<RootDiceUnit>
    {
        public RootDiceTable(int seed) : base(seed)
        {
        }
    }
    /// <summary>
    /// Wraps a RootDiceDef as a dice unit and takes its weight for the table's rolls; the tier and
    /// block units below do the same for their definitions.
    /// </summary>
    public sealed class RootDiceUnit : IDiceUnit
    {
        public RootDiceUnit(RootDiceDef def)
        {
            Weight = def.Weight;
            Definition = def;
        }
        
        public float Weight { get; }
        public RootDiceDef Definition { get; }
    }

    public sealed class TierDiceTable : AbstractDropTable<TierDiceUnit>
    {
        public TierDiceTable(int seed) : base(seed)
        {
        }
    }
    public sealed class TierDiceUnit : IDiceUnit
    {
        public TierDiceUnit(TierDiceDef def)
        {
            Weight = def.Weight;
            Definition = def;
        }

        public float Weight { get; }
        public TierDiceDef Definition { get; }
    }

    public sealed class BlockDiceTable : AbstractDropTable<BlockDiceUnit>
    {
        public BlockDiceTable(int seed) : base(seed)
        {
        }
    }
    public sealed class BlockDiceUnit : IDiceUnit
    {
        public BlockDiceUnit(BlockDiceDef def)
        {
            Weight = def.Weight;
            Definition = def;
        }

        public float Weight { get; }
        public BlockDiceDef Definition { get; }
    }
}
