using ConcreteSharedLogic.src.Items;

/// <summary>
/// Предмет брошен на другой слот (UIGameItemTouchHandler.DragEndHitted).
/// </summary>
public delegate void DragEndHitted(GameItem item, IGameItemReciever sender, IGameItemReciever reciever);
