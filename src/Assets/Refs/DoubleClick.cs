using ConcreteSharedLogic.src.Items;

/// <summary>
/// Двойное нажатие на предмет (UIGameItemTouchHandler.DoubleClickEvent).
/// </summary>
public delegate void DoubleClick(IGameItemReciever owner, GameItem item);
