using ConcreteSharedLogic.src.Items;

/// <summary>
/// Начало перетаскивания предмета (UIGameItemTouchHandler.DragStartedEvent).
/// </summary>
public delegate void DragStarted(IGameItemReciever owner, GameItem item);
