/*
 * Declares an empty inventory close button component with no members.
 */
using SimpleUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SimpleUI.Inventory
{
    public class CloseButtonInventory : MonoBehaviour
    {
    }
}
