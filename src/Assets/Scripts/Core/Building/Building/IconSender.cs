/*
 * Declares a component with no members, so attaching it adds no behavior.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UI.PlayerControls;
using UnityEngine;

namespace Core.Building
{
    public class IconSender : MonoBehaviour
    {
    }
}
