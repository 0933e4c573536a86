using ConcreteSharedLogic.src.Items;

/// <summary>
/// Слот интерфейса, который принимает перетаскиваемый предмет (ячейка инвентаря, слот экипировки, слот фабрики, слот обмена).
/// </summary>
public interface IGameItemReciever
{
    GameItem Item { get; }

    bool CanRecieve(IGameItemReciever sender);

    void RecieveGameItem(IGameItemReciever sender);

    void HideForDrag(bool hide);

    void SetSelected(bool value);
}
