/*
 * Passes each interaction to handlers wired up in a serializable UnityEvent, with the interacting
 * GameObject as the argument.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Core.Interactions.Concrete
{
[System.Serializable]
public class UseActionEvent : UnityEvent<GameObject>
{
}

public class UseEventInteraction : AbstractInteraction
{
    [SerializeField]
    private UseActionEvent _useAction;

    public override void Run(GameObject interactor)
    {
        _useAction.Invoke(interactor);
    }
}
}
