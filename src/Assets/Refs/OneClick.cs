using ConcreteSharedLogic.src.Items;

/// <summary>
/// Нажатие на предмет (UIGameItemTouchHandler.OneClickEvent).
/// </summary>
public delegate void OneClick(IGameItemReciever owner, GameItem item);
