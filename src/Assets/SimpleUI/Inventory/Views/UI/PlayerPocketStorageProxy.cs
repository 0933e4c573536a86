/*
 * Declares PlayerPocketStorageProxy, a class with no fields or methods.
 */
using ConcreteSharedLogic;
using ConcreteSharedLogic.src.Items;
using UnityEngine;

namespace SimpleUI.Inventory
{
    public class PlayerPocketStorageProxy
    {

    }
}
