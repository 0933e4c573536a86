namespace Core
{
    /// <summary>
    /// Объект, из которого добывают ресурсы.
    /// </summary>
    public interface IExtractable
    {
        void Extract();
    }
}
