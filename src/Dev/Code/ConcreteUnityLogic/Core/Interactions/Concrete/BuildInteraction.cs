/*
 * Lets the player upgrade or remove a building through a shared upgrade panel. Selecting the
 * building looks up the BuildItem one level above the unit's current level for the serialized
 * BuildType and passes it to the panel; deselecting passes null. Upgrade repeats that lookup,
 * checks every required resource against the player inventory, deducts the costs, builds the unit
 * and reselects it to refresh the panel for the following level. Run does nothing, so an upgrade
 * happens only through a direct call to Upgrade.
 */
using Core.Building;
using Core.Interactions;
using UI.PlayerControls;
using UnityEngine;
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Inventory;
using Object = UnityEngine.Object;

namespace Core.Interactions.Concrete
{
    public class BuildInteraction : AbstractInteraction
    {
        private UpgradeUnitUI _upgradeUnitUI;
        
        [SerializeField]
        private BuildType _buildType;
        
        private BuildItem _buildItem;
        
        public BuildInteraction()
        {
        }

        public override void OnEnable()
        {
            // Assigned before base.OnEnable so the value is already in place when the base method
            // runs.
            _interactionType = InteractionType.Upgrade;
            base.OnEnable();
            // Takes the panel from the first BuildingShower in the scene, so OnEnable needs one to
            // exist.
            _upgradeUnitUI = FindObjectOfType<BuildingShower>().UpgradeUI;
        }
        
        public override void Run(GameObject interactor)
        {
        }
        
        public override void SetSelected(bool isSelected)
        {
            base.SetSelected(isSelected);

            BuildItem build = null;
            
            var builds = Definitions.GetAll<BuildItem>();
            var buildUnit = GetComponent<BuildUnit>();

            // Takes the first definition that matches both level and type. For example, a unit at
            // level 2 picks the first Level 3 BuildItem of this type. build stays null when no
            // such entry exists, as at the top level.
            for (int i = 0; i < builds.Count; i++)
            {
                if (builds[i].Level != buildUnit.GetLevel() + 1)
                    continue;

                if (builds[i].BuildType != _buildType)
                    continue;

                build = builds[i];
                break;
            }

            if (_upgradeUnitUI != null && isSelected)
            {
                _upgradeUnitUI.Init(build);
            }
            else if (_upgradeUnitUI != null && !isSelected)
            {
                _upgradeUnitUI.Init(null);
            }
        }

        public void Upgrade()
        {
            _buildItem = null;
 
            
            var buildUnit = GetComponent<BuildUnit>();
            var builds = Definitions.GetAll<BuildItem>();

            for (var i = 0; i < builds.Count; i++)
            {
                if (builds[i].Level != buildUnit.GetLevel() + 1)
                    continue;
                
                if (builds[i].BuildType != _buildType)
                    continue;


                _buildItem = builds[i];
                break;
            }

            if (_buildItem == null)
            {
                HUDView.Notify(GameLocalization.Localize("buildingUI_upgradeFull"), null);
                return;
            }

            var resources = _buildItem.Resources;

            // Every cost is checked before any is removed, so a shortfall in one resource leaves
            // the inventory untouched.
            foreach (var item in resources)
            {
                if ( UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(item.Key) >= item.Value)
                    continue;

                HUDView.Notify(GameLocalization.Localize("buildingUI_NotEnought"), null);
                return;
            }

            foreach (var item in resources)
            {
                UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Remove(item.Key, item.Value);
            }
            
            buildUnit.Build();
            // Reselecting runs the lookup again at the new level, so the panel shows the next
            // upgrade, or null when there is none.
            SetSelected(true);
        }

        public void DestroyThis()
        {
            Destroy(gameObject);
        }

        public void Remove()
        {
            // The true argument includes inactive children, so any furniture under the building,
            // visible or not, blocks removal.
            FurnUnit furn = GetComponentInChildren<FurnUnit>(true);

            if (furn != null)
            {
                HUDView.Notify(GameLocalization.Localize(GameLocalization.Localize("buildingUI_CantRemoveBuild")), null);
                return;
            }

            var removable = GetComponent<IRemovable>();
            // A building without an IRemovable component is silently left in place.
            if(removable == null)
                return;
            
            removable.Remove();
        }
    }
}
