/*
 * Checks whether the building on this object can be upgraded and whether the player holds enough
 * resources, and reports the result through HUD notifications. Run finds the next-level build
 * definition for the serialized build type, then compares each required resource with the player
 * inventory.
 */
using System;
using SimpleUI;
using UI.PlayerControls;
using ConcreteSharedLogic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Building;
using UnityEngine;

namespace Core.Interactions.Concrete
{
public class UpgradeInteraction : AbstractInteraction
    {
        [SerializeField]
        private BuildType _buildType;

        private BuildItem _buildItem;

        public override bool CanInteract(InteractionType interactionType)
        {
            Debug.Log(interactionType + "_" + InteractionType.Upgrade);
            Debug.Log(InteractionType.Upgrade.HasFlag(interactionType));
            // True only when every bit set in interactionType is also set in Upgrade. For example,
            // Upgrade itself passes, while a value carrying any other bit fails.
            return ((InteractionType.Upgrade & interactionType) == interactionType);
        }

        public override void Run(GameObject interactor)
        {
            // Reset so that an item found by an earlier run is not reused when no match exists
            // now.
            _buildItem = null;
            BuildUnit buildUnit = GetComponent<BuildUnit>();
            var allBuildItems = Definitions.GetAll<BuildItem>();
            // Takes the first definition whose Level is exactly the current level plus one and
            // whose BuildType matches. For a unit at level 2, only a level-3 item of the same type
            // qualifies.
            for (var i=0; i<allBuildItems.Count; i++)
            {
                if (allBuildItems[i].Level != buildUnit.GetLevel() + 1)
                    continue;
                if (allBuildItems[i].BuildType != _buildType)
                    continue;

                _buildItem = allBuildItems[i];
                break;
            }

            if (_buildItem == null)
            {
                HUDView.Notify($"Upgrade is full");
                return;
            }

            var resources = _buildItem.Resources;
            foreach (var kvp in resources)
            {
                // Stops at the first resource whose inventory count is below the required amount.
                if (UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(kvp.Key) < kvp.Value)
                {
                    HUDView.Notify($"Not enought resources :(");
                    return;
                }
            }
            HUDView.Notify($"Enought resources :)");
        }

        public void DestroyThis()
        {
            Destroy(gameObject);
        }
    }
}
