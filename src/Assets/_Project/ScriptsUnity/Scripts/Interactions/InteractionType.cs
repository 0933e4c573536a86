namespace Core.Interactions
{
    /// <summary>
    /// Режим взаимодействия: обычный, улучшение построек, удаление.
    /// </summary>
    public enum InteractionType
    {
        Default = 0,
        Upgrade = 1,
        Destroy = 2
    }
}
