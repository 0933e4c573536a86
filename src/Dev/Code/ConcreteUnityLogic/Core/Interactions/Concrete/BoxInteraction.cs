/*
 * Opens an inventory view when the player uses a piece of furniture, picking a storage or crafting
 * view from FurnitureType. Id must hold a non-negative value, and for boxes SetObjectToSave must
 * supply the island object first. A box whose object has not been interacted with yet goes through
 * a timed long interaction. When it completes, the storage opens, the object is marked as
 * interacted and stored back through the island objects module, a statistic is recorded and
 * EndAction fires. Later uses open the storage at once.
 */
using System;
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.Building;
using Core.Interactions;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Inventory;
using UI.PlayerControls;
using UnityEngine;

namespace Core.Interactions.Concrete
{
    public class BoxInteraction : AbstractInteraction
    {
        public SharedLogic.ConcreteSharedLogic.src.Items.FurnitureType FurnitureType;
        
        /// <summary>
        /// Not serialized, so at runtime every instance starts at -1, and Run refuses to act until
        /// code assigns a real storage id.
        /// </summary>
        [NonSerialized]
        public int Id = -1;
        /// <summary>
        /// Invoked only when the timed first opening of a box completes, not on later instant
        /// openings.
        /// </summary>
        public Action EndAction;
        
        public string _boxNameKey;

        private bool _interact;
        private int _index;
        private int _sphereId;
        private IslandObject _currentObject; 

        /// <summary>
        /// Reads straight from the object passed to SetObjectToSave, so that call must come first.
        /// </summary>
        public bool AlreadyInteracted => _currentObject.AlreadyInteracted;
        /// <summary>
        /// Set at the end of every Run that passes the Id check. This includes a Run that only
        /// started a long interaction, which may still be cancelled.
        /// </summary>
        public bool WasInteracted { get; private set; } = false;
        
        public override void Run(GameObject interactor)
        {
            if (Id < 0)
            {
                Debug.LogError("Try to use non inited box interaction");
                return;
            }

            switch (FurnitureType)
            {
                case FurnitureType.box:
                    
                        if (_currentObject!=null && !_currentObject.AlreadyInteracted)
                        {
                            var longInteractionView = SimpleUI.SimpleUI.Instance.GetOrCreate<LongInteractionUI>();
                            
                            // The duration comes from the IslandChests definition whose Id equals
                            // _boxNameKey; First throws if no definition matches.
                            longInteractionView.StartInteraction(() =>
                            {
                                SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWithOtherStorage(Id, _boxNameKey);
                                SaveCurrentObject();
                                UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Interact, _boxNameKey, 1);
                                EndAction?.Invoke();
                            },
                            ConcreteSharedLogic.src.Items.Definitions.GetAll<IslandChests>()
                                .First(x => x.Id == _boxNameKey).InteractionTime);
                        }
                        else
                            SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWithOtherStorage(Id, _boxNameKey);
                    
                    break;
                case FurnitureType.factory:
                    SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWithFabrique(Id);
                    break;
                case FurnitureType.oven:
                    SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWithFabrique(Id);
                    break;
            }

            WasInteracted = true;
        }
        public override void SetSelected(bool isSelected)
        {
            base.SetSelected(isSelected);
            if (!isSelected)
            {
                // Uses Get rather than GetOrCreate, so deselecting never creates the long
                // interaction view. Deselecting while a timed opening runs calls StopInteraction
                // on it.
                if (SimpleUI.SimpleUI.HasInstance)
                {
                    var longInteractionView = SimpleUI.SimpleUI.Instance.Get<LongInteractionUI>();
                    longInteractionView?.StopInteraction();
                }
            }
        }

        public void SetObjectToSave(int index, int sphere, IslandObject objec)
        {
            _index = index;
            _sphereId = sphere;
            _currentObject = objec;
        }

        void SaveCurrentObject()
        {
            if(_currentObject == null) throw new Exception("Object on box is null, nothing to save");
            // The flag is set before UpdateObjectInfo so the stored copy, keyed by current scene,
            // sphere and index, records the box as opened.
            _currentObject.AlreadyInteracted = true;
            UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>()
                .UpdateObjectInfo(SceneNames.CurrentScene, _sphereId, _index, _currentObject);
        }
    }
}
