/*
 * Picks up an island object through the interacting character's CharacterAttacker and tears the
 * object down afterwards. Run hands the pickup to the attacker and subscribes Pickup to its
 * OnPickUp event, so extraction waits until that event fires. DestroyThis disables the listed
 * colliders and destroys the listed objects, or the whole GameObject when none are listed.
 */
using System;
using Core.Character;
using Core.Environments;
using UnityEngine;

namespace Core.Interactions.Concrete
{
public class PickupInteraction: AbstractInteraction, IDestoryable
{
    private CharacterAttacker _attacker;

    [SerializeField]
    private GameObject[] _objectsToDestroy;

    [SerializeField]
    private Collider[] _collidersToDeactivate = new Collider[0];
    
    /// <summary>
    /// Static hook raised after every extraction; the empty delegate default lets it be invoked
    /// with no subscribers.
    /// </summary>
    public static Action OnTutorPickup = delegate { };
    
    public override void Run(GameObject interactor)
    {
        _attacker = interactor.GetComponent<CharacterAttacker>();
        // Clearing listeners first leaves only this object's Pickup subscribed, even if another
        // pickup was started earlier.
        _attacker.OnPickUp.RemoveAllListeners();
        _attacker.PickUpInteraction();
        _attacker.OnPickUp.AddListener(Pickup);
    }
    
    private void Pickup()
    {
        GetComponent<InteractableIslandObject>().Extract();
        OnTutorPickup();
    }

    public void DestroyThis()
    {
        foreach (var collider in _collidersToDeactivate)
        {
            collider.enabled = false;
        }
        foreach (var go in _objectsToDestroy)
        {
            Destroy(go);
            Destroy(this);
        }

        if (_objectsToDestroy.Length == 0)
        {
            Destroy(gameObject);
        }
    }
}
}
