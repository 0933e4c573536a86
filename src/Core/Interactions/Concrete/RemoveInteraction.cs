/*
 * Destroy-type interaction that removes the object through the IRemovable component on the same
 * GameObject, and does nothing when there is none.
 */
using Core.Building;
using UnityEngine;

namespace Core.Interactions.Concrete
{
public class RemoveInteraction: AbstractInteraction
{
    public override void OnEnable()
    {
        _interactionType = InteractionType.Destroy;
        base.OnEnable();
    }

    public override void Run(GameObject interactor)
    {
        IRemovable removable = GetComponent<IRemovable>();

        if (removable == null)
            return;

        removable.Remove();
    }


}
}
