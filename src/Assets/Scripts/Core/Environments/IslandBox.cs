/*
 * Sets up a generated island chest from its saved record. SetState looks up the chest definition,
 * then either creates and fills a new storage from the chest's drop table or reuses the storage
 * already in the record. It then points the BoxInteraction at that storage and writes the storage
 * id back into the record. After that it saves the record through the island objects module and
 * turns on the chest effect only while the box has not been opened.
 */
using Core.Audio;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

namespace Core.Environments
{
    [RequireComponent(typeof(BoxInteraction))]
    public class IslandBox : MonoBehaviour, IslandGeneration.IIslandObject
    {
        [SerializeField]
        private ChestVFX _chestVFX;

        private int _inventoryId;
        private int _index;
        private int _sphereIndex;
        
        public void SetState(int index, int sphere, string id, string dropId, SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject objec)
        {
            _index = index;
            _sphereIndex = sphere;

            var def = ConcreteSharedLogic.src.Items.Definitions.GetIIslandSpawnable(id) as IslandChests;
            
            // An InventoryId below 2 means no storage exists yet, so 0 creates and fills a new
            // one. A saved id such as 5 is reused as is, so loot is rolled only once per chest.
            if (objec.InventoryId < 2)
            {
                var storageModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModule>();
               _inventoryId = storageModule.RegisterStorage(def.Slots);
                var drop = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.DropModule>().GetDrop(def.DropTableID);

                foreach (var dropItem in drop.Items)
                {
                    storageModule.Add(_inventoryId, dropItem.ID, dropItem.Count, durabilityMult: dropItem.DurabilityMult);
                }
            }
            else
            {
                _inventoryId = objec.InventoryId;
            }

            var bI = GetComponent<BoxInteraction>();
            bI.FurnitureType = FurnitureType.box;
            bI.Id = _inventoryId;
            
            // This must happen before SetObjectToSave and UpdateObjectInfo so the saved record
            // carries the id, and the next load takes the reuse branch.
            objec.InventoryId = _inventoryId;

            bI.SetObjectToSave(index, sphere, objec);

            bI._boxNameKey = ConcreteSharedLogic.src.Items.Definitions.GetIIslandSpawnable(id).GetId();

            var islandObjectsModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectsModule>();
            islandObjectsModule.UpdateObjectInfo(SceneNames.CurrentScene, _sphereIndex, _index, objec);

            // Chests without a ChestVFX skip all effect handling.
            if (_chestVFX == null) { return; }

            if (bI.AlreadyInteracted)
            {
                _chestVFX.DisableEffect();
            }
            else
            {
                _chestVFX.InitEffect(def.VFX);

                // The effect is switched off when the interaction ends. The null check covers the
                // VFX object being destroyed before then.
                bI.EndAction = () =>
                {
                    if (_chestVFX != null) { _chestVFX.DisableEffect(); }
                }; 
            }
        }
    }
}
