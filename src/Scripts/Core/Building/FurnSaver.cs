/*
 * Stores and restores placed furniture through the shared FurnitureModule. On start, each saved
 * container is rebuilt from a Resources prefab named after its enum ID. Save snapshots every
 * object tagged Furniture and replaces the module's whole list, so a piece without that tag is
 * dropped from the next save.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Building
{
    public class FurnSaver : MonoBehaviour 
    {
        private FurnitureModule _furnModule;

        private void Start() {
            _furnModule = UnitySharedLogic.Instance.SharedLogic.Get<FurnitureModule>();
            Load(_furnModule.GetContainers());
        }

        [ContextMenu("Save")]
        public void Save()
        {
            var list = GameObject.FindGameObjectsWithTag("Furniture");
            var containers = new FurnitureContainer[list.Length];
           
            for (int i = 0; i < containers.Length; i++)
            {
                containers[i] = new FurnitureContainer();
                // World position and Euler angles go into the Local-named fields, and Load writes
                // them back as world values.
                containers[i].LocalPosition = SharedVector3.FromVector(list[i].transform.position);
                containers[i].LocalRotation = SharedVector3.FromVector(list[i].transform.eulerAngles);
                // ID picks the prefab on load; IntID links the piece to its storage or fabrique
                // entry.
                containers[i].ID = (byte)list[i].GetComponentInChildren<FurnUnit>(true).GetIDEnum();
                containers[i].IntID = list[i].GetComponentInChildren<FurnUnit>(true).FurnitureId;
            }
            
            _furnModule.SetContainers(containers);
        }

        public void Load(FurnitureContainer[] containers)
        {
            Debug.Log(containers.Length + " was loaded in furnitures");
            
            for (int i = 0; i < containers.Length; i++)
            {
                GameObject prefab;
                FurnIDEnum id = (FurnIDEnum)containers[i].ID;
                prefab = Resources.Load<GameObject>("Furnitures/" + id);
                GameObject furnObj = Instantiate(prefab);
                furnObj.transform.position = containers[i].LocalPosition.ToVector3();
                furnObj.transform.eulerAngles = containers[i].LocalRotation.ToVector3();
                FurnUnit currFurnUnit = furnObj.GetComponentInChildren<FurnUnit>(true);
                currFurnUnit.SetID(((FurnIDEnum)containers[i].ID).ToString());
                currFurnUnit.SetupFromSave(containers[i].IntID, ((FurnIDEnum)containers[i].ID).ToString());                
                // Disabling the unit stops its placement updates, and its OnDisable shows the
                // normal mesh and enables the collider.
                currFurnUnit.enabled = false;
            }
        }
    }
}
