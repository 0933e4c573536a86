namespace ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// Редкость предмета, по возрастанию.
    /// </summary>
    public enum RarityType
    {
        common = 0,
        uncommon = 1,
        rare = 2,
        mythical = 3
    }
}
