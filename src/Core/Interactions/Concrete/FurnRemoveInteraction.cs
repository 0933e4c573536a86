/*
 * Removes a furniture unit when a destroy interaction runs, and fills the delete panel with the
 * selected item's icon and localized name. OnEnable sets the Destroy type, then caches the delete
 * UI from the scene's BuildingShower and the FurnUnit on this object. SetSelected depends on both
 * being cached.
 */
using Core.Building;
using SimpleUI;
using UnityEngine;

namespace Core.Interactions.Concrete
{
public class FurnRemoveInteraction: AbstractInteraction
{
    private DeleteUnitUI _deleteUnitUI;
    private FurnUnit _furnUnit;

    public override void OnEnable()
    {
        _interactionType = InteractionType.Destroy;
        base.OnEnable();
        _deleteUnitUI = FindObjectOfType<BuildingShower>().DeleteUI;
        _furnUnit = GetComponent<FurnUnit>();
    }

    public override void Run(GameObject interactor)
    {
        IRemovable removable = GetComponent<IRemovable>();

        if (removable == null)
            return;

        removable.Remove();
    }

    public override void SetSelected(bool isSelected)
    {
        base.SetSelected(isSelected);
        // The item definition is looked up by the unit's ID on every selection change, including
        // deselection.
        var item = ConcreteSharedLogic.src.Items.Definitions.Get<ConcreteSharedLogic.src.Items.GameItem>(_furnUnit.GetID());
        if (_deleteUnitUI != null && isSelected)
            _deleteUnitUI.Init(item.LoadIcon(), GameLocalization.Localize(item.GetNameKey()));
        else if (_deleteUnitUI != null && !isSelected)
        {
            
            _deleteUnitUI.Init(null, GameLocalization.Localize("delete_object_not_selected_key"));
        }

    }
}
}
