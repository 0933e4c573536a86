namespace Core.Building
{
    /// <summary>
    /// Постройка или мебель, которую игрок может убрать.
    /// </summary>
    public interface IRemovable
    {
        void Remove();
    }
}
