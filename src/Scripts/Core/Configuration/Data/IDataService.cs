namespace Core
{
    /// <summary>
    /// Источник данных конфигурации.
    /// </summary>
    public interface IDataService<T>
    {
        T GetData();
    }
}
