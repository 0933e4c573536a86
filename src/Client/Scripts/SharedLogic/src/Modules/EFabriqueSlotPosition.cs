namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// Индекс стека в хранилище фабрики.
    /// </summary>
    public enum EFabriqueSlotPosition
    {
        inputSlot = 0,
        fuelSlot = 1,
        outputSlot = 2
    }
}
