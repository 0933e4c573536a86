using Core.Building;
using UnityEngine;

namespace Core.Interactions.Concrete
{
public class RemoveInteraction: AbstractInteraction
{
    private void Start()
    {
        _interactionType = InteractionType.Destroy;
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
