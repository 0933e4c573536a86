/*
 * Upgrades a building directly when the player interacts with it. Run finds the BuildItem one
 * level above the unit's current level for the serialized BuildType and stops with a notification
 * if none exists or any resource is short. Otherwise it deducts every cost, records a statistic
 * and an analytics upgrade event, builds the unit and refreshes the upgrade panel. A coroutine
 * saves the build list two frames later. SetSelected drives the panel using the same next-level
 * lookup.
 */
using Core.Building;
using Core.Interactions;
using UI.PlayerControls;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using Object = UnityEngine.Object;

namespace Core.Interactions.Concrete
{
    public class BuildUpgradeInteraction : AbstractInteraction
    {
        [SerializeField]
        private BuildType _buildType;
        
        private BuildItem _buildItem;
        private UpgradeUnitUI _upgradeUnitUI;

        public BuildUpgradeInteraction()
        {
        }

        public override void OnEnable()
        {
            _interactionType = InteractionType.Upgrade;
            base.OnEnable();
            _upgradeUnitUI = FindObjectOfType<BuildingShower>().UpgradeUI;
        }

        public override void Run(GameObject interactor)
        {
            _buildItem = null;
            
            var buildUnit = GetComponent<BuildUnit>();
            var builds = Definitions.GetAll<BuildItem>();

            // Picks the first entry whose Level equals the current level plus one and whose type
            // matches. For a level 0 unit, that is the first Level 1 entry of this type.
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

            var resources =  _buildItem.Resources;

            // Every resource is verified before the second loop removes any, so a failed check
            // deducts nothing.
            foreach (var item in resources)
            {
                if( UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(item.Key) >= item.Value)
                    continue;

                HUDView.Notify(GameLocalization.Localize("buildingUI_NotEnought"), null);
                return;
            }

            foreach (var item in resources)
            {
                 UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Remove(item.Key, item.Value);
            }

            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Build, _buildItem.Id, 1);
            // Reports the item id together with the player's experience level and the current
            // scene.
            AnalManager.OnUpgrade(_buildItem.Id,  UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);

            buildUnit.Build();
            
            SetSelected(true);

            // Runs in a coroutine so the save happens after Build and the panel refresh, not
            // inside this call.
            StartCoroutine(SaveBuildAfterFrame());
        }

        /// <summary>
        /// Waits two frames, then saves the builds. If this component is destroyed or deactivated
        /// before then, Unity stops the coroutine and the save is skipped.
        /// </summary>
        IEnumerator SaveBuildAfterFrame()
        {
            yield return null;
            yield return null;
            BuildManager.SaveBuilds();
        }

        public override void SetSelected(bool isSelected)
        {
            base.SetSelected(isSelected);

            BuildItem build = null;
            
            var builds = Definitions.GetAll<BuildItem>();
            var buildUnit = GetComponent<BuildUnit>();

            for (int i = 0; i < builds.Count; i++)
            {
                if (builds[i].Level != buildUnit.GetLevel() + 1)
                    continue;

                if (builds[i].BuildType != _buildType)
                    continue;

                build = builds[i];
                break;
            }

            // Selecting shows the next upgrade, or null when the building is at its top level;
            // deselecting always clears the panel.
            if (_upgradeUnitUI != null && isSelected)
            {
                _upgradeUnitUI.Init(build);
            }
            else if (_upgradeUnitUI != null && !isSelected)
            {
                _upgradeUnitUI.Init(null);
            }
        }
    }
}
