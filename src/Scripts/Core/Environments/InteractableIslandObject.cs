/*
 * Runs a harvestable island object such as a choppable resource. SetState loads the chop count, XP
 * reward and durability cost from the definition, and destroys the object right away if its saved
 * record is dead. Each Extract call uses up one chop and grants XP. When the count reaches zero,
 * it stops the chop interaction, saves the object as dead, tells the interaction resolver, and
 * removes the object. Start resolves the shared modules and components that Extract and
 * CanDropBePickuped use later.
 */
using System;
using Core.Audio;
using Core.Interactions.Concrete;
using MiniMap;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Random = UnityEngine.Random;

namespace Core.Environments
{
    public class InteractableIslandObject : MonoBehaviour, IslandGeneration.IIslandObject, IExtractable
    {
        [SerializeField]
        private int _chopCount = 4;

        [SerializeField]
        private int _durabilityCost = 1;

        private MiniMapReceiver _miniMapReceiver;

        private int _index;
        private int _sphereIndex;

        [SerializeField]
        private IDestoryable _destoryer;

        private IslandObjectsInteractionResolver _islandObjectsInteractionResolver;
        private ConcreteSharedLogic.Modules.ExperienceModule _experienceModule;
        private IslandObjectSoundController _soundController;

        [SerializeField]
        private int _expCount;

        [SerializeField]
        private string _id;

        private void Start()
        {
            _islandObjectsInteractionResolver = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsInteractionResolver>();
            _miniMapReceiver = GetComponent<MiniMapReceiver>();
            _experienceModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>();

            // An IDestoryable set in the inspector takes priority. Otherwise the one on this
            // GameObject is used, if any.
            if (_destoryer == null)
            {
                _destoryer = GetComponent<IDestoryable>();
            }

            _soundController = GetComponent<IslandObjectSoundController>();

        }

        #region Extractable

        public int GetRemainingChopCount()
        {
            return _chopCount;
        }

        /// <summary>
        /// The definition is cast to IslandPrefabs, and its values replace the serialized defaults.
        /// </summary>
        public void SetState(int index, int sphere, string id, string dropId, IslandObject objec)
        {
            var def = ConcreteSharedLogic.src.Items.Definitions.GetIIslandSpawnable(id) as IslandPrefabs;

            _chopCount = def.ChopCount;
            _expCount = def.ExpForChop;
            _id = id;
            _index = index;
            _sphereIndex = sphere;
            
            _durabilityCost = def.DurabilityCost;
            // A record saved as dead by RegisterDeath makes the object remove itself when the
            // island is rebuilt.
            if (!objec.IsAlive)
            {
                Destroy(gameObject);
            }
        }

        public int GetDurabilityCost()
        {
            return _durabilityCost;
        }

        private void RegisterDeath()
        {
            var islandObjectsModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>();
            // Saves a new record with only Id and IsAlive = false, replacing the object's stored
            // entry at this sphere and index.
            islandObjectsModule.UpdateObjectInfo(SceneNames.CurrentScene, _sphereIndex, _index, new IslandObject() { Id = _index, IsAlive = false });
        }
        
        private void OnDisable()
        {
            // The same flag is set on both disable and destroy, so either way of removing the
            // object raises it.
            foamCamera.NeedUpdate = true;
        }

        private void OnDestroy()
        {
            foamCamera.NeedUpdate = true;
        }
        
        #endregion

        public void Extract()
        {
            if(_soundController)
            {
                _soundController.PlaySingle(SoundType.Extract);
            }

            // The count is decremented first. With a count of 4, calls one to four each grant
            // _expCount XP, and the fourth call reaches 0 and finishes the object.
            _chopCount--;

            if (_chopCount >= 0)
            {
                _experienceModule.AddXPByReason(_expCount);
            }

            if (_chopCount <= 0)
            {
                // Stop and OnFinish run only if a ChopInteraction is present on this object.
                var chopInteraction = GetComponent<ChopInteraction>();
                if (chopInteraction != null)
                {
                    chopInteraction.Stop();
                    chopInteraction.OnFinish();
                }

                // The death is saved before the object is destroyed, so the record is already dead
                // if the scene is saved afterwards.
                RegisterDeath();

                SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsInteractionResolver>().OnFinishInteractWith(_id);

                // The minimap marker is turned off only on the IDestoryable path, because the
                // object may stay alive while that destroy plays out. Otherwise the GameObject is
                // destroyed directly.
                if (_destoryer != null)
                {
                    _destoryer.DestroyThis();
                    if (_miniMapReceiver != null)
                    {
                        _miniMapReceiver.enabled = false;
                    }
                }
                else
                {
                    GameObject.Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// The resolver decides, by this object's id, whether its drops can go into the inventory.
        /// This relies on Start having run.
        /// </summary>
        public bool CanDropBePickuped()
        {
            return _islandObjectsInteractionResolver.CanBeDropPickupedToInventory(_id);
        }
    }
}
