using ConcreteSharedLogic.src.Items;

/// <summary>
/// Отпускание нажатия на предмете (UIGameItemTouchHandler.OneClickPointerUpEvent).
/// </summary>
public delegate void OneClickPointerUp(IGameItemReciever owner, GameItem item);
