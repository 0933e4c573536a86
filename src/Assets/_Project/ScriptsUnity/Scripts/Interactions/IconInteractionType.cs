namespace Core.Interactions
{
    /// <summary>
    /// Иконка кнопки взаимодействия (задаётся в инспекторе).
    /// </summary>
    public enum IconInteractionType
    {
    }
}
