/*
 * Component holding an Inspector-assigned array of EquipmentSlot references, with a public Setup
 * method whose body is empty.
 */
using ConcreteSharedLogic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    public class PlayerSlotsView : MonoBehaviour
    {
        [SerializeField] private EquipmentSlot[] _slots;

        public void Setup()
        {

        }
    }
}
