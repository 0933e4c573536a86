using ConcreteSharedLogic.src.Items;

/// <summary>
/// Жест над предметом передан в прокрутку (UIGameItemTouchHandler.ScrollUseEvent).
/// </summary>
public delegate void ScrollUsingEvent(IGameItemReciever owner, GameItem item);
