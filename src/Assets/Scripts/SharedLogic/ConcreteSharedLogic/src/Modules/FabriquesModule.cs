/*
 * Runs crafting stations, each stored under an int id with its own storage of input, output and
 * fuel slots, and turns input into output as time passes. UpdateState walks the stations and, by
 * furniture type, advances either a factory, which crafts between fixed start and end timestamps,
 * or an oven, which tracks remaining craft milliseconds and burns fuel in timed windows. Both
 * handlers catch up on the elapsed time by calling themselves until nothing more finishes. Storage
 * changes trigger UpdateState through subscriptions made in RegisterNew and AfterSetState, and
 * OnChange fires after each pass and after a removal. SpeedUpCurReciepe spends money to finish the
 * current recipe.
 */
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{

    public class FabriquesModule: ModuleBase<FabriquesState>
    {
        /// <summary>
        /// Set in AfterSetState; RegisterNew, UnRegisterFabrique and UpdateState rely on it being
        /// set first.
        /// </summary>
        public StoragesModule _storagesModule;

        /// <summary>
        /// Starts as an empty lambda, so it can be invoked without a null check.
        /// </summary>
        public System.Action OnChange = ()=>{ };
        /// <summary>
        /// Loaded from definitions in AfterSetState; GetReciepFromItemsAndFabrique reads it, so it
        /// must be set before UpdateState runs.
        /// </summary>
        private List<FabriqueReciepes> _reciepes;
        public FabriquesModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {

        }

        public ConcreteFabriqueState GetConcreteFabriqueinfo(int id)
        {
            // The indexer throws for an unknown id; call Exist first to check.
            return State.Fabriques[id];
        }

        public bool IsFabriqueEmpty(int id)
        {
            return SharedLogic.Get<StoragesModule>().IsEmpty(State.Fabriques[id].InventoryId);
        }

        [SharedLogicCommand]
        internal int RegisterNew(string fabriqueId)
        {
            // SingleOrDefault returns null when nothing matches, so an unknown furniture id throws
            // here; it also throws when two definitions share the id.
            if(Definitions.GetAll<FurnituresItems>().SingleOrDefault(c => c.Id == fabriqueId) == null)
            {
                throw new ArgumentException("fabriqueId");
            }

            // Picks the lowest free id, so ids freed by UnRegisterFabrique are reused. Example:
            // existing keys 0, 1 and 3 give the new id 2.
            for (int i = 0; i < int.MaxValue; i++)
            {
                if(!State.Fabriques.ContainsKey(i))
                {
                    int storageId = _storagesModule.RegisterStorage(3);

                    State.Fabriques.Add(i, new ConcreteFabriqueState() {
                        InventoryId = storageId,
                        FactoryId = fabriqueId
                    });

                    // From now on, any change to this storage reruns UpdateState for all stations.
                    _storagesModule.SubscribeToChange(UpdateState, storageId);

                    return i;

                }
            }

            // Reached only when every id from 0 up to int.MaxValue minus one is taken.
            throw new OverflowException();

        }

        public void UnRegisterFabrique(int id)
        {
            if (!State.Fabriques.ContainsKey(id))
            {
                throw new ArgumentOutOfRangeException("id");
            }

            // The storage is released before the entry is removed, because the entry holds the
            // storage id.
            _storagesModule.UnRegisterStorage(State.Fabriques[id].InventoryId);

            State.Fabriques.Remove(id);

            OnChange();
        }

        [SharedLogicCommand]
        internal void UpdateState()
        {
            foreach (int id in State.Fabriques.Keys)
            {
                var concreteFabriqueState = State.Fabriques[id];
                var storageItems = _storagesModule.GetAllElements(concreteFabriqueState.InventoryId);
                // Read once per station; the handler and the LastCheckedTime stamp below share
                // this value.
                var currTimeStamp = SharedTime.GetTimestamp();
                switch (concreteFabriqueState.FurnitureItem.Type)
                {
                    case FurnitureType.factory:
                        ProceedFactory(storageItems, concreteFabriqueState, currTimeStamp);
                        break;
                    case FurnitureType.oven:
                        ProceedOven(storageItems, concreteFabriqueState, currTimeStamp);
                        break;
                    default:
                        // Any furniture type other than factory or oven throws here, which stops
                        // the pass before OnChange.
                        throw new NotFiniteNumberException();
                }

                // Ovens measure elapsed time from this stamp on the next pass, so it must be set
                // after the handler runs.
                concreteFabriqueState.LastCheckedTime = currTimeStamp;
            }
            OnChange();
        }

        private void ProceedFactory(List<GameItemsStack> storageItems, ConcreteFabriqueState concreteFabriqueState, long currTimeStamp)
        {
            var reciep = GetReciepFromItemsAndFabrique(storageItems, concreteFabriqueState);

            // With no recipe (empty input, too little input, a full output or no recipe for this
            // station), the in-progress recipe is cleared and nothing runs.
            if (reciep == null)
            {
                concreteFabriqueState.CurrentReciepeInProgress = null;
                return;
            }
            //we load new reciep
            if (concreteFabriqueState.CurrentReciepeInProgress != reciep.RecipeId)
            {
                //so we are able to load new reciep 
                if (storageItems[(int)EFabriqueSlotPosition.outputSlot].IsEmpty() || reciep.ProductId == storageItems[(int)EFabriqueSlotPosition.outputSlot].ItemId)
                {
                    // A new recipe starts only when the output is empty or already holds its
                    // product; the output slot is tagged with the product as soon as crafting
                    // starts.
                    concreteFabriqueState.StartTimeStamp = SharedTime.GetTimestamp();
                    // Craft time is in seconds and timestamps are in milliseconds: a 10-second
                    // recipe started at 50000 ends at 60000.
                    concreteFabriqueState.EndTimeStamp = concreteFabriqueState.StartTimeStamp + reciep.CraftTimeInSeconds * 1000;
                    concreteFabriqueState.CurrentReciepeInProgress = reciep.RecipeId;

                    ((IGameItemStackInternal)storageItems[(int)EFabriqueSlotPosition.outputSlot]).ItemId = reciep.ProductId;
                    
                }
                else
                {
                    // The output holds a different product, so nothing runs until it is emptied.
                    concreteFabriqueState.CurrentReciepeInProgress = null;
                }
            }
            else
            {
                // A cycle is counted only once its end time has passed; before that, the running
                // cycle keeps waiting.
                var needToRecalc = concreteFabriqueState.EndTimeStamp <= currTimeStamp;
                if (needToRecalc)
                {
                    ((IGameItemStackInternal)storageItems[(int)EFabriqueSlotPosition.inputSlot]).RemoveCount((byte)reciep.Requirements.Values.First());
                    // After the first requirement's amount is taken from the input, an input slot
                    // left with no items is removed from the storage.
                    if(storageItems[(int)EFabriqueSlotPosition.inputSlot].Count == 0)
                    {
                        _storagesModule.RemoveAt(concreteFabriqueState.InventoryId, (int)EFabriqueSlotPosition.inputSlot, false);
                    }
                                        
                    ((IGameItemStackInternal)storageItems[(int)EFabriqueSlotPosition.outputSlot]).ItemId = reciep.ProductId;
                    ((IGameItemStackInternal)storageItems[(int)EFabriqueSlotPosition.outputSlot]).Add((byte)reciep.Count, 0);
                    // Records the product and its count as a Smelt statistic, for factories as
                    // well.
                    SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Smelt, reciep.ProductId, reciep.Count);

                    // The next cycle starts at the previous end, not at the current time, so time
                    // spent away still counts. Example: 10-second cycles with an end at 1000 and
                    // now 25000 produce at 1000, 11000 and 21000, and then the cycle ending at
                    // 31000 waits.
                    concreteFabriqueState.StartTimeStamp = concreteFabriqueState.EndTimeStamp;
                    concreteFabriqueState.EndTimeStamp = concreteFabriqueState.StartTimeStamp + reciep.CraftTimeInSeconds * 1000;

                    // The recursive call re-checks the recipe, so it stops once the input runs
                    // short or the output fills.
                    ProceedFactory(storageItems, concreteFabriqueState, currTimeStamp);
                }
            }
        }

        /// <summary>
        /// Burns one fuel unit to open a new fuel window, or marks the oven stopped when the fuel
        /// slot holds no item with a positive BaseFuelTime. The window length is BurningSpeed times
        /// BaseFuelTime in milliseconds: speed 1.5 and base 10 give 15000 ms.
        /// </summary>
        private void RecalcOvenFuel(List<GameItemsStack> storageItems, ConcreteFabriqueState concreteFabriqueState, long currTimeStamp, long timeToFirelast, ref bool needMoreRecalc)
        {         
            if (!storageItems[(int)EFabriqueSlotPosition.fuelSlot].IsEmpty() && storageItems[(int)EFabriqueSlotPosition.fuelSlot].Item is ResourceGameItem &&
                ((storageItems[(int)EFabriqueSlotPosition.fuelSlot].Item as ResourceGameItem)).BaseFuelTime > 0)
            {
                var fuelMaterial = storageItems[(int)EFabriqueSlotPosition.fuelSlot].Item as ResourceGameItem;

                ((IGameItemStackInternal)storageItems[(int)EFabriqueSlotPosition.fuelSlot]).RemoveOne();
                
                concreteFabriqueState.CurrentFuel = storageItems[(int)EFabriqueSlotPosition.fuelSlot].ItemId;
                // If fuel was still left at the last check (timeToFirelast is not negative), the
                // new window follows straight on from the old end so no time is lost; otherwise it
                // starts now.
                concreteFabriqueState.StartFuelTime = timeToFirelast < 0 ? currTimeStamp : concreteFabriqueState.EndFuelTime;
                concreteFabriqueState.EndFuelTime = concreteFabriqueState.StartFuelTime +
                                                    (int) ((concreteFabriqueState.FurnitureItem.BurningSpeed) *fuelMaterial.BaseFuelTime * 1000);

                // After the last unit is taken, the empty fuel slot is removed from the storage.
                if (storageItems[(int) EFabriqueSlotPosition.fuelSlot].Count == 0)
                {
                    _storagesModule.RemoveAt(concreteFabriqueState.InventoryId, (int) EFabriqueSlotPosition.fuelSlot, true);
                }
                
                // Tells the caller to run ProceedOven again with the new fuel window.
                needMoreRecalc = true;
                concreteFabriqueState.IsProgressStoped = false;
            }
            else
            {
                concreteFabriqueState.IsProgressStoped = true;
            }
        }

        /// <summary>
        /// Advances an oven. MsToEnd holds the craft time still left, LastCheckedTime is the moment
        /// progress was last counted, and StartFuelTime to EndFuelTime is the current burning
        /// window; craft time is only taken off while fuel burns.
        /// </summary>
        private void ProceedOven(List<GameItemsStack> storageItems, ConcreteFabriqueState concreteFabriqueState, long currTimeStamp)
        {
            var reciep = GetReciepFromItemsAndFabrique(storageItems, concreteFabriqueState);

            // With no matching recipe, the in-progress recipe is cleared and the stopped flag is
            // reset; fuel that is already burning keeps its window.
            if (reciep == null)
            {
                concreteFabriqueState.CurrentReciepeInProgress = null;
                concreteFabriqueState.IsProgressStoped = false;
                return;
            }

            //we load new reciep
            if (concreteFabriqueState.CurrentReciepeInProgress != reciep.RecipeId)
            {
                //so we are able to load new reciep 
                if ((storageItems[(int)EFabriqueSlotPosition.outputSlot].IsEmpty() || reciep.ProductId == storageItems[(int)EFabriqueSlotPosition.outputSlot].ItemId) && (currTimeStamp < concreteFabriqueState.EndFuelTime || 
                     (!storageItems[(int)EFabriqueSlotPosition.fuelSlot].IsEmpty() && storageItems[(int)EFabriqueSlotPosition.fuelSlot].Item is ResourceGameItem && ((ResourceGameItem)storageItems[(int)EFabriqueSlotPosition.fuelSlot].Item).BaseFuelTime > 0)))
                {
                    // A new recipe loads only when the output is free for its product and fuel is
                    // either still burning or available in the slot.
                    concreteFabriqueState.StartTimeStamp = currTimeStamp;

                    // The fuel window is over, so one unit is burned now; the condition above
                    // guarantees the slot holds usable fuel in this case.
                    if (concreteFabriqueState.EndFuelTime <= currTimeStamp)
                    {
                        ResourceGameItem fuelMaterial = storageItems[(int) EFabriqueSlotPosition.fuelSlot].Item as ResourceGameItem;
                        concreteFabriqueState.CurrentFuel = storageItems[(int) EFabriqueSlotPosition.fuelSlot].ItemId;
                        ((IGameItemStackInternal) storageItems[(int) EFabriqueSlotPosition.fuelSlot]).RemoveOne();
                        concreteFabriqueState.StartFuelTime = currTimeStamp;
                        concreteFabriqueState.EndFuelTime =concreteFabriqueState.StartFuelTime + (int)((concreteFabriqueState.FurnitureItem.BurningSpeed) * fuelMaterial.BaseFuelTime * 1000);
                    }
                    
                    // A newly loaded recipe counts down its full craft time in milliseconds.
                    concreteFabriqueState.MsToEnd = reciep.CraftTimeInSeconds * 1000;
                    concreteFabriqueState.CurrentReciepeInProgress = reciep.RecipeId;
                    concreteFabriqueState.IsProgressStoped = false;

                    ((IGameItemStackInternal)storageItems[(int)EFabriqueSlotPosition.outputSlot]).ItemId = reciep.ProductId;

                    // Counting starts now, so time before the recipe loaded is not charged to it.
                    concreteFabriqueState.LastCheckedTime = currTimeStamp;

                    // The fuel slot is removed only when its count is zero, which the burn above
                    // can cause.
                    if (storageItems[(int) EFabriqueSlotPosition.fuelSlot].Count == 0)
                    {
                        _storagesModule.RemoveAt(concreteFabriqueState.InventoryId, (int) EFabriqueSlotPosition.fuelSlot, false);
                    }

                }
                else
                {
                    // The output is blocked by another product, so the oven waits without a
                    // recipe.
                    concreteFabriqueState.CurrentReciepeInProgress = null;
                    concreteFabriqueState.IsProgressStoped = false;
                }
            }
            else
            {
                // The first requirement's amount is consumed once per finished item.
                var msReq = reciep.Requirements.Values.First();
                

                // timeDiff is the time since progress was last counted; timeToFirelast is the fuel
                // that was left at that moment, and it is negative if the fuel had already run
                // out.
                long timeDiff = currTimeStamp - concreteFabriqueState.LastCheckedTime;
                long msToEnd = concreteFabriqueState.MsToEnd;
                long timeToFirelast = concreteFabriqueState.EndFuelTime - concreteFabriqueState.LastCheckedTime;

                // These flags show whether the craft or the fuel would end within the elapsed
                // time.
                bool firstInQueueHasBiggerLegth = msToEnd < timeDiff; 

                bool currDeltaBiggerFuelTimeLast = timeToFirelast < timeDiff;

                bool needMoreRecalc = false;

                // A stopped oven counts no progress. It only tries to refuel, and if that works it
                // restarts counting from now and runs again.
                if (concreteFabriqueState.IsProgressStoped)
                {
                    RecalcOvenFuel(storageItems, concreteFabriqueState, currTimeStamp, timeToFirelast, ref needMoreRecalc);
           
                    if (needMoreRecalc)
                    {
                        concreteFabriqueState.LastCheckedTime = currTimeStamp;
                        ProceedOven(storageItems, concreteFabriqueState, currTimeStamp);
                    }

                    return;
                }

                // Neither the craft nor the fuel ends within the elapsed time, so the elapsed time
                // is simply subtracted; UpdateState then stamps LastCheckedTime with now.
                if (!firstInQueueHasBiggerLegth && !currDeltaBiggerFuelTimeLast && msToEnd > 0)
                {
                    concreteFabriqueState.MsToEnd -= timeDiff;
                    return;
                }

                bool msToEndComplete = false;
                // The fuel ends first, or at the same moment as the craft. Example:
                // LastCheckedTime 0, now 10000, MsToEnd 8000 and fuel ending at 6000 give
                // LastCheckedTime 6000 and MsToEnd 2000, and then a refuel is tried.
                bool firstRecalcIsFuel = msToEnd >= timeToFirelast;

                if (firstRecalcIsFuel)
                {
                    //first recalctime is fuel && time of last time till now > 0
                    concreteFabriqueState.LastCheckedTime += timeToFirelast;

                    // A negative value means the fuel was already gone at the last check, so no
                    // craft time is taken off.
                    if (timeToFirelast > 0)
                    {
                        concreteFabriqueState.MsToEnd -= timeToFirelast;
                    }
                    
                    // The craft also finished within the burned fuel, so the output step below
                    // runs too.
                    if(concreteFabriqueState.MsToEnd <= 0)
                    {
                        msToEndComplete = true;
                        needMoreRecalc = true;
                    }

                    RecalcOvenFuel(storageItems, concreteFabriqueState, currTimeStamp, timeToFirelast, ref needMoreRecalc);

                }

                //msg is done , recalc curr time
                if (!firstRecalcIsFuel || msToEndComplete)
                {
                    // The craft ends first, so subtracting its exact remaining time brings MsToEnd
                    // to zero. Example: LastCheckedTime 0, now 10000, MsToEnd 4000 and fuel ending
                    // at 6000 finish the item at 4000.
                    if (!msToEndComplete)
                    {
                        concreteFabriqueState.MsToEnd -= msToEnd;
                    }

                    ((IGameItemStackInternal)storageItems[(int)EFabriqueSlotPosition.inputSlot]).RemoveCount((byte)msReq);

                    ((IGameItemStackInternal)storageItems[(int)EFabriqueSlotPosition.outputSlot]).ItemId = reciep.ProductId;
                    ((IGameItemStackInternal)storageItems[(int)EFabriqueSlotPosition.outputSlot]).Add((byte)reciep.Count, 0);
                    SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Smelt, reciep.ProductId, reciep.Count);

                    // The next item starts where the previous one ended: the remaining time past
                    // LastCheckedTime, or LastCheckedTime itself when the craft ended during the
                    // fuel step.
                    concreteFabriqueState.StartTimeStamp = !msToEndComplete
                        ? concreteFabriqueState.LastCheckedTime + msToEnd
                        : concreteFabriqueState.LastCheckedTime;

                    concreteFabriqueState.EndTimeStamp = concreteFabriqueState.StartTimeStamp + reciep.CraftTimeInSeconds * 1000;
                    // Adds the next item's full craft time to the remaining time, which is zero or
                    // less at this point.
                    concreteFabriqueState.MsToEnd += reciep.CraftTimeInSeconds * 1000;
                    
                    // With enough input for another item, LastCheckedTime moves to this item's end
                    // and the oven runs again for the rest of the elapsed time.
                    if (storageItems[((int)EFabriqueSlotPosition.inputSlot)].Count >= msReq)
                    {
                        if (!msToEndComplete)
                        {
                            concreteFabriqueState.LastCheckedTime += msToEnd;
                        }
                        needMoreRecalc = true;
                    }

                    // An input slot left with no items is removed from the storage.
                    if (storageItems[(int)EFabriqueSlotPosition.inputSlot].Count == 0)
                    {
                        _storagesModule.RemoveAt(concreteFabriqueState.InventoryId, (int)EFabriqueSlotPosition.inputSlot, true);
                    }

                }

                // Runs again after a refuel or another finished item, each time starting from the
                // updated LastCheckedTime.
                if (needMoreRecalc)
                {
                    ProceedOven(storageItems, concreteFabriqueState, currTimeStamp);
                }
            }
            
        }

        [SharedLogicCommand]
        internal int SpeedUpCurReciepe(int fabriqueId)
        {
            // Catches up first so the price matches the time actually left.
            UpdateState();
            var money = SharedLogic.Get<MoneyModule>();
            var price = GetSpeedUpPrice(State.Fabriques[fabriqueId]);
            // Nothing changes unless SpendMoney succeeds; otherwise -1 is returned.
            if (money.SpendMoney(price))
            {
                var will = State.Fabriques[fabriqueId];
                switch (will.FurnitureItem.Type)
                {
                    case FurnitureType.factory:
                        // Setting the end just before now makes the next UpdateState finish the
                        // current cycle.
                        will.EndTimeStamp = SharedTime.GetTimestamp() - 1;
                        break;
                    case FurnitureType.oven:
                        // Pulls the fuel window back by the remaining craft time, but not earlier
                        // than now minus one, and sets MsToEnd to zero so the following
                        // UpdateState completes the item. Example: fuel end 20000, MsToEnd 5000
                        // and now 12000 give 15000; with MsToEnd 10000 the result would be 10000,
                        // which is clamped to 11999.
                        long endFuelTime = will.EndFuelTime - will.MsToEnd;
                        if (endFuelTime <= SharedTime.GetTimestamp() - 1)
                        {
                            endFuelTime = SharedTime.GetTimestamp() - 1;
                        }
                        will.MsToEnd = 0;
                        will.EndFuelTime = endFuelTime;
                        will.IsProgressStoped = false;
                        break;
                    default:
                        break;
                }
                UpdateState();
                // Returns the amount charged, cast to int.
                return (int)price;
            }
            return -1;
        }

        public uint GetSpeedUpPrice(int id)
        {
            return GetSpeedUpPrice(State.Fabriques[id]);
        }

        /// <summary>
        /// Rounds the remaining time up to whole minutes, with a minimum of one. Example: 90500 ms
        /// is 90 s, which is 1 minute with a remainder, so the price is 2; 60000 ms gives 1; 0 ms
        /// still gives 1. Leftover milliseconds are dropped first, so 60500 ms also gives 1.
        /// </summary>
        private uint GetSpeedUpPrice(ConcreteFabriqueState concreteFabriqueState)
        {
            var msec = GetMsToEnd(concreteFabriqueState);
            long secs = msec / 1000;
            long mins = (secs / 60);
            if (secs % 60 != 0 || mins == 0)
            {
                mins++;
            }
            return (uint)mins;
        }

        public long GetMsToEnd(ConcreteFabriqueState concreteFabriqueState)
        {
            long currTimeStampConst = SharedTime.GetTimestamp();
            switch (concreteFabriqueState.FurnitureItem.Type)
            {
                case FurnitureType.factory:
                    // Factories take the remainder from EndTimeStamp, clamped at zero once it has
                    // passed.
                    long ms = concreteFabriqueState.EndTimeStamp - currTimeStampConst;
                    if (ms < 0)
                    {
                        ms = 0;
                    }
                    return ms;
                case FurnitureType.oven:
                    // Ovens return the stored MsToEnd, which is only as current as the last
                    // UpdateState.
                    return GetMsToEndOven(concreteFabriqueState, currTimeStampConst);
            }

            // Any other furniture type throws.
            throw new ArgumentException("FurnitureType");
        }

        public long GetMsToEndOven(ConcreteFabriqueState concreteFabriqueState, long currTimeStamp)
        {
            // currTimeStamp is not used; the result is MsToEnd as last computed.
            return concreteFabriqueState.MsToEnd;

        }

        public bool Exist(int id)
        {
            return State.Fabriques.ContainsKey(id);
        }

        /// <summary>
        /// Returns the first recipe, in definition order, that belongs to this station's FactoryId
        /// and is met by the input slot alone; returns null when the input is empty or no recipe
        /// fits.
        /// </summary>
        public FabriqueReciepes GetReciepFromItemsAndFabrique(List<GameItemsStack> items, ConcreteFabriqueState state)
        {
            if (items[(int)EFabriqueSlotPosition.inputSlot].IsEmpty())
            {
                return null;

            }

            for (int i = 0; i < _reciepes.Count; i++)
            {
                var reciep = _reciepes[i];
                if (reciep.FactoryID != state.FactoryId)
                {
                    continue;
                }

                bool foundSuitableReciep = true;

                // Every requirement must match the single input slot's item and count, so a recipe
                // listing two different items never matches; a recipe with no requirements matches
                // any non-empty input.
                foreach (var requirement in reciep.Requirements)
                {
                    bool foundRequirement = false;
                    if (items[(int) EFabriqueSlotPosition.inputSlot].ItemId == requirement.Key &&
                        items[(int) EFabriqueSlotPosition.inputSlot].Count >= requirement.Value
                    )
                    {
                        // The output must be empty or have room for the whole product count: a
                        // stack size of 64 holding 60 leaves room for 4, too few for a count of 5.
                        if (items[(int)EFabriqueSlotPosition.outputSlot].IsEmpty() || reciep.Count <= items[(int)EFabriqueSlotPosition.outputSlot].Item.StackSize - items[(int)EFabriqueSlotPosition.outputSlot].Count)
                        {
                            foundRequirement = true;
                        }
                    }
                    if (!foundRequirement)
                    {
                        foundSuitableReciep = false;
                    }
                }

                if (foundSuitableReciep)
                {
                    return reciep;
                }
            }

            return null;
        }

        protected override void AfterSetState()
        {
            // The storages module is cached before the subscriptions, and the recipes are loaded
            // before UpdateState, which reads both.
            _storagesModule = SharedLogic.Get<StoragesModule>();
            foreach (var fabrique in State.Fabriques)
            {
                // Subscribes every loaded station so that storage changes rerun UpdateState.
                _storagesModule.SubscribeToChange(UpdateState, fabrique.Value.InventoryId);
            }

            _reciepes = Definitions.GetAll<FabriqueReciepes>();

            // Brings every station up to the current time right after the state is set.
            UpdateState();
        }

        protected override void MakeDefaultStateProtected()
        {
            // A fresh state has no stations.
            State = new FabriquesState
            {
                Fabriques = new Dictionary<int, ConcreteFabriqueState>()
            };
        }
    }
}
