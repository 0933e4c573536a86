namespace Core.Interactions
{
    /// <summary>
    /// Объект, с которым можно взаимодействовать.
    /// </summary>
    public interface IInteractiveObject
    {
    }
}
