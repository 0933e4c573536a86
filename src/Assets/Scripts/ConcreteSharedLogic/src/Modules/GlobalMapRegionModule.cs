/*
 * Tracks which map regions are active as a list of name and flag pairs. The default state is built
 * from the Island definitions, with one entry per distinct region name, and only the name matching
 * Areas.FirstRegion starts active. Public methods check the list before calling the private
 * command methods, and ActivateDeactivateRegion raises onRegionUpdate after a change.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.src.Items;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject(false)]
    public class Region
    {
      
        [Key(0)]
        public string RegionName;

        [Key(1)]
        public bool IsActive;
    }

    [MessagePackObject(false)]
    public class GlobalMapRegionModuleObj
    {
        [Key(0)]
        public List<Region> AllRegions;
    }

    public class GlobalMapRegionModule : ModuleBase<GlobalMapRegionModuleObj>
    {
        /// <summary>
        /// Optional listener; OnRegionUpdate checks it for null before invoking it.
        /// </summary>
        public Action onRegionUpdate;

            public enum Areas
            {
                Default      = 0,
                FirstRegion  = 1,
                SecondRegion = 2
            }

        public GlobalMapRegionModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {


        }

        [SharedLogicCommand]
        private void AddRegion(string name, bool isActive)
        {
            State.AllRegions.Add(new Region() { RegionName = name, IsActive = isActive});
        }

        [SharedLogicCommand]
        private void ChangeRegionState(string name, bool state)
        {
            // First throws when no region has this name, which is why ActivateDeactivateRegion
            // checks that the name exists before calling.
            Region field = State.AllRegions.First(x => x.RegionName == name);
            field.IsActive = state;
        }


        public void SetRegion(string name, bool isActive)
        {
            // Keeps region names unique: an existing name keeps its current flag, and
            // onRegionUpdate is not raised.
            if (State.AllRegions.Exists(x => x.RegionName == name))
            {
                return;
            }

            AddRegion(name, isActive);
        }

        public bool IsRegionActive(string name)
        {
            // An unknown name makes First throw rather than return false.
            Region field = State.AllRegions.First(x => x.RegionName == name);
            return field.IsActive;
        }

        public void ActivateDeactivateRegion(string name, bool regionState)
        {
            if (!State.AllRegions.Exists(x => x.RegionName == name))
            {
                return;
            }

            ChangeRegionState(name, regionState);
            OnRegionUpdate();
        }

        public void OnRegionUpdate()
        {
            if (onRegionUpdate == null)
            {
                return;
            }
            
            onRegionUpdate();
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new GlobalMapRegionModuleObj()
            {
                AllRegions = new List<Region>()
            };

            foreach (Island island in ConcreteSharedLogic.src.Items.Definitions.GetAll<Island>())
            {
                // Several islands can share a region name, and only the first of them creates an
                // entry.
                if (State.AllRegions.Exists(x => x.RegionName == island.Region))
                {
                    continue;
                }

                // Compares against the enum member's name, so only a region named "FirstRegion"
                // starts active. Example: regions "FirstRegion" and "SecondRegion" get true and
                // false.
                bool state = Areas.FirstRegion.ToString() == island.Region;
                State.AllRegions.Add(new Region() { RegionName = island.Region,IsActive = state });
            }
        }
    }
}
