/// <summary>
/// Предмет брошен мимо слотов (UIGameItemTouchHandler.DragEndedNotHittedEvent).
/// </summary>
public delegate void DragEndedNotHitted(IGameItemReciever owner);
