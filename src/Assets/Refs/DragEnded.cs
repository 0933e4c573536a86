/// <summary>
/// Конец перетаскивания предмета (UIGameItemTouchHandler.DragEndedEvent).
/// </summary>
public delegate void DragEnded(IGameItemReciever owner);
