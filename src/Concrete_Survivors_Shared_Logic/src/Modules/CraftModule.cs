/*
 * Keeps each player's crafting progress: which recipes are unlocked with skill points, which have
 * been seen, and at most one timed craft in progress. OpenRecipe spends skill points. Craft checks
 * access, inventory room and resources, then records start and end timestamps. CompleteCraft,
 * called after the end time, swaps the ingredients for the product. AfterSetState lines up saved
 * recipe entries with the current recipe definitions. Reset refunds the points and rebuilds the
 * defaults. Recipe entries are matched by the recipe's ProductId, which serves as the recipe id
 * throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.Modules;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using SharedLogic.Extensions;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject(false)]
    public sealed class CraftState
    {
        [Key(0)] 
        public List<RecipeState> RecipeStates;

        [Key(1)] 
        public ActiveCraft ActiveProcess;

        public RecipeState GetState(string recipeId)
        {
            return RecipeStates.Find(r => r.RecipeId == recipeId);
        }
    }

    [MessagePackObject(false)]
    public sealed class RecipeState
    {
        /// <summary>
        /// Only this hash of the id is serialized; RecipeId turns it back through
        /// Definitions.CraftRecipesHashMap.
        /// </summary>
        [Key(0)] 
        public int RecipeHash;
        [Key(1)]
        public bool IsOpened;
        [Key(2)]
        public bool IsWatched;

        private static List<CraftRecipe> _reciepes = Definitions.GetAll<CraftRecipe>();
        private CraftRecipe _reciepe;

        [IgnoreMember]
        public string RecipeId
        {
            get => RecipeHash == 0 ? null : Definitions.CraftRecipesHashMap[RecipeHash];
            // A null id is stored as 0, and the getter maps 0 back to null.
            set => RecipeHash = value?.ComputeHash() ?? 0;
        }
        
        [IgnoreMember]
        public int LvlToOpen
        {
            get
            {
                if (_reciepe == null)
                {
                    // Found once and cached per instance; First throws when no recipe has this
                    // ProductId.
                    _reciepe = _reciepes.First(c => c.ProductId == RecipeId);
                }

                return _reciepe.RequiredLevel;
            }
        }
    }

    [MessagePackObject(false)]
    public sealed class ActiveCraft
    {
        [Key(0)] 
        public string ResultId;

        [Key(1)] 
        public long StartTimestamp;
        
        [Key(2)] 
        public long EndTimestamp;
    }

    public class CraftModule : ModuleBase<CraftState>
    {
        private SkillpointsModule _skillpointsModule;
        private PlayerInventoryModule _inventoryModule;
        private ExperienceModule _experienceModule;
        
        public event Action<string> OnOpenRecipe = s => { };
        public event Action<string> OnWatch = s => { };
        public event Action OnCompleteCraft = () => { };
        public event Action OnReset = () => { };
        
        public CraftModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        /// <summary>
        /// True only when some recipe that is closed by default has been unlocked.
        /// </summary>
        public bool HasSpentSkillPoints => CalcOpenedRecipiesSkillPoints() > 0;
        public bool CanReset =>State.ActiveProcess == null;

        public CraftState GetStateUnsafe() => State;
        
        [SharedLogicCommand]
        internal void OpenRecipe(string recipeId)
        {
            // The recipeId must have an entry in RecipeStates; an already unlocked recipe returns
            // before any points are checked or spent.
            RecipeState state = State.GetState(recipeId);
            if (state.IsOpened)
            {
                return;
            }

            CraftRecipe receipe = GetDefinitionById(recipeId);
            // The check comes before any change, so a throw leaves both the points and the state
            // untouched.
            if (_skillpointsModule.GetPoints() < receipe.OpenCost)
            {
                throw new Exception("Not enough points");
            }

            state.IsOpened = true;
            _skillpointsModule.Consume((uint) receipe.OpenCost);
            OnOpenRecipe(recipeId);
        }

        [SharedLogicCommand]
        internal void Craft(string recipeId)
        {
            // Every failed guard returns without a message, and only one craft can run at a time.
            // Ingredients are not taken here; CompleteCraft takes them.
            if (State.ActiveProcess != null)
            {
                return;
            }
            
            if (!IsRecipeOpened(recipeId))
            {
                return;
            }

            CraftRecipe receipe = GetDefinitionById(recipeId);
            if (!CanPlaceInInventory(receipe))
            {
                return;
            }

            if (!ResourcesAvailable(receipe))
            {
                return;
            }

            ActiveCraft process = new ActiveCraft()
            {
                ResultId = receipe.ProductId,
                StartTimestamp = SharedTime.GetTimestamp(),
                EndTimestamp = SharedTime.GetTimestamp() + receipe.CraftTimeInSeconds * 1000,
            };

            State.ActiveProcess = process;
        }

        internal bool CanPlaceInInventory(CraftRecipe craftRecipe)
        {
            int freeSlotsForRequirements = 0;
            foreach (var pair in craftRecipe.Requirements)
            {
                // Only items with stack size 1 are counted, since each removed ingredient frees a
                // whole slot.
                if (Definitions.Get<GameItem>(pair.Key).StackSize == 1)
                {
                    freeSlotsForRequirements += pair.Value;
                }
            }
            
            // Example: requirements of 2 of an unstackable item plus 5 of a stackable one, and a
            // product stack size of 20, give 2 × 20 = 40 spare units before the current free room
            // for the product is added.
            freeSlotsForRequirements *= Definitions.Get<GameItem>(craftRecipe.ProductId).StackSize;

            return freeSlotsForRequirements + SharedLogic.Get<PlayerInventoryModule>().FreeCountFor(craftRecipe.ProductId) >= craftRecipe.Count;
        }

        public bool ResourcesAvailable(CraftRecipe recipe)
        {
            // A recipe with no requirements always counts as available.
            foreach (var requirement in recipe.Requirements)
            {
                if (_inventoryModule.Count(requirement.Key) < requirement.Value)
                {
                    return false;
                }
            }

            return true;
        }

        [SharedLogicCommand]
        internal void CompleteCraft()
        {
            ActiveCraft activeCraft = State.ActiveProcess;
            if (activeCraft == null)
            {
                return;
            }
            // Calling before EndTimestamp does nothing, so a caller can safely retry later.
            if (SharedTime.GetTimestamp() < activeCraft.EndTimestamp)
            {
                return;
            }
            // The process is cleared before the inventory changes, and the recipe is found again
            // by ResultId, which holds the ProductId.
            State.ActiveProcess = null;
            CraftRecipe receipe = GetDefinitionById(activeCraft.ResultId);
            foreach (var requirements in receipe.Requirements)
            {
                _inventoryModule.Remove(requirements.Key, requirements.Value);
            }

            _inventoryModule.Add(receipe.ProductId, receipe.Count);
            OnCompleteCraft();
            SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Craft, receipe.ProductId, receipe.Count);
        }
        
        [SharedLogicCommand]
        internal void Reset()
        {
            if (CanReset)
            {
                // The refund must come first, because MakeDefaultStateProtected resets the
                // IsOpened flags it reads.
                SpentSkillPointsBack();
                MakeDefaultStateProtected();
                OnReset();
            }
        }

        internal void SpentSkillPointsBack()
        {
            // The int total is cast to uint before being given back.
            var backPoints = (uint)CalcOpenedRecipiesSkillPoints();
            _skillpointsModule.AddPoints(backPoints);
        }

        [SharedLogicCommand]
        internal void MarkAsWatched(string id)
        {
            RecipeState recipe = State.RecipeStates.Find(r => r.RecipeId == id);
            if (recipe == null)
            {
                throw new NullReferenceException("Not found recipe with id:" + id);
            }

            // Below the required level nothing changes and no event fires.
            if (_experienceModule.GetLvl() >= recipe.LvlToOpen)
            {
                recipe.IsWatched = true;
                OnWatch(id);
            }
        }

        public bool IsRecipeOpened(string id)
        {
            foreach (var recipeState in State.RecipeStates)
            {
                // The first matching entry decides; an id with no entry counts as not opened.
                if (recipeState.RecipeId == id)
                    return recipeState.IsOpened;
            }

            return false;
        }

        private CraftRecipe GetDefinitionById(string recipeId)
        {
            // Returns null when no definition matches.
            return Definitions.GetAll<CraftRecipe>().Find(r => r.ProductId == recipeId);
        }

        public CraftState GetState()
        {
            return State;
        }

        protected override void AfterSetState()
        {
            base.AfterSetState();
            // Module references are taken here, so commands depend on a state having been set
            // first.
            _skillpointsModule = SharedLogic.Get<SkillpointsModule>();
            _inventoryModule = SharedLogic.Get<PlayerInventoryModule>();
            _experienceModule = SharedLogic.Get<ExperienceModule>();
            List<CraftRecipe> recipes = Definitions.GetAll<CraftRecipe>();
            List<RecipeState> states = new List<RecipeState>();

            foreach (var recipe in recipes)
            {
                RecipeState recipeState = new RecipeState
                {
                    IsOpened = recipe.IsOpened,
                    RecipeId = recipe.ProductId,
                };

                RecipeState match = State.RecipeStates.FirstOrDefault(c => c.RecipeId == recipe.ProductId);
                if (match != null)
                {
                    recipeState.IsOpened = match.IsOpened;
                    recipeState.IsWatched = match.IsWatched;
                }

                states.Add(recipeState);
            }

            State.RecipeStates = states;
        }

        public int CalcOpenedRecipiesSkillPoints()
        {
            int TotalOpenedPointsCost = 0;

            foreach (RecipeState recipeState in State.RecipeStates)
            {
                if (recipeState.IsOpened)
                {
                    CraftRecipe recipe = GetDefinitionById(recipeState.RecipeId);
                    // Recipes open by default cost nothing to unlock, so they are left out.
                    // Example: an unlocked recipe costing 3 plus a default-open one costing 2 give
                    // 3.
                    if (recipe != null && !recipe.IsOpened)
                    {
                        TotalOpenedPointsCost += recipe.OpenCost;
                    }
                }
            }

            return TotalOpenedPointsCost;
        }

        protected override void MakeDefaultStateProtected()
        {
            List<CraftRecipe> recipes = Definitions.GetAll<CraftRecipe>();
            List<RecipeState> states = new List<RecipeState>();
            foreach (var recipe in recipes)
            {
                RecipeState recipeState = new RecipeState
                {
                    IsOpened = recipe.IsOpened,
                    RecipeId = recipe.ProductId,
                };

                states.Add(recipeState);
            }

            // The new state has no ActiveProcess, and every IsWatched flag is false.
            State = new CraftState()
            {
                RecipeStates = states
            };
        }
    }
}
