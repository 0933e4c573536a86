/*
 * Decides what the player gets when an interaction with an island object finishes. It looks up the
 * object's drop, adds each dropped item to the player inventory, records statistics, and shows HUD
 * messages for what was and wasn't added, then raises OnFinishInteractAction with the object id.
 * CanBeDropPickupedToInventory checks in advance whether the drop's most likely item has any room
 * in the inventory.
 */
using System;
using System.Collections.Generic;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SimpleUI;
using SimpleUI.Inventory;
using UI;
using UI.PlayerControls;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class IslandObjectsInteractionResolver : ModuleBase<EmptyState>
    {
        /// <summary>
        /// Defaults to an empty lambda so it can be invoked without a null check.
        /// </summary>
        public Action<string> OnFinishInteractAction = (s) => { };
        /// <summary>
        /// Static, so cached item ids are shared by every instance and kept for the life of the
        /// process; entries are never removed.
        /// </summary>
        private static Dictionary<string, string>  _cachedDrops = new Dictionary<string, string>();

        public IslandObjectsInteractionResolver(SharedLogicCore sharedLogic):base(sharedLogic)
        {

        }

        [SharedLogicCommand]
        internal void OnFinishInteractWith(string id)
        {
            // The id must resolve to an IslandPrefabs definition; any other type makes the cast
            // null, and then reading DropId throws.
            var prefab = global::ConcreteSharedLogic.src.Items.Definitions.GetIIslandSpawnable(id) as IslandPrefabs;
            var fullDrop = SharedLogic.Get<DropModule>().GetDrop(prefab.DropId);

            foreach (var item in fullDrop.Items)
            {
                var itemGame = Definitions.Get<GameItem>(item.ID);
                var addedCount = SharedLogic.Get<global::ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Add(item.ID, item.Count,0,item.DurabilityMult);

                if (addedCount > 0)
                {
                    SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Harvest, item.ID, addedCount);
                }

                // Example: a drop of 5 with 3 accepted leaves 2, so both the added and the
                // not-added messages are shown.
                int left = item.Count - addedCount;
                // Both messages are held back while the inventory view is the last active sibling.
                bool notInventoryActive = !SimpleUI.SimpleUI.Instance.IsLastActiveSibling<InventoryView>();

                if (addedCount > 0)
                {
                    if (notInventoryActive)
                    {
                        HUDView.Notify(
                            string.Format(GameLocalization.Localize("added_key_format"), addedCount,
                                GameLocalization.Localize(itemGame.GetNameKey())), itemGame.LoadIcon());
                    }

                    // Reports the interaction with the player's level and the current scene; items
                    // that did not fit are not reported.
                    AnalManager.OnInteracted(id, itemGame.Id.ToString(), addedCount, SingletonMonoBehaviour<global::ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<global::ConcreteSharedLogic.Modules.ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
                }

                if (left > 0)
                {

                    if (notInventoryActive)
                    {
                        HUDView.Notify(
                            string.Format(GameLocalization.Localize("not_added_key_format"), left,
                                GameLocalization.Localize(itemGame.GetNameKey())), itemGame.LoadIcon());
                    }
                }
            }

            SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Interact, id, 1);

            OnFinishInteractAction(id);
        }

        public bool CanBeDropPickupedToInventory(string id)
        {
            var prefab = global::ConcreteSharedLogic.src.Items.Definitions.GetIIslandSpawnable(id) as IslandPrefabs;

            // Looks up the most likely item once per id, so later calls skip the drop lookup.
            if (!_cachedDrops.ContainsKey(id))
            {
                _cachedDrops.Add(id, SharedLogic.Get<DropModule>().GetMostPossibleItemIdInDrop(prefab.DropId));
            }

            // True when at least one unit of that item fits; the rest of the drop is not checked.
            if (SharedLogic.Get<global::ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().FreeCountFor(_cachedDrops[id]) > 0)
            {
                return true;
            }
            return false;
        }
    }
}
