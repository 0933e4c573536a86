namespace ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// Предмет, который игрок может использовать.
    /// </summary>
    public interface IUsable
    {
    }
}
