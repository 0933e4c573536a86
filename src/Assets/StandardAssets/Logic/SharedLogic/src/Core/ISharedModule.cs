namespace SharedLogic.Core
{
    /// <summary>
    /// Модуль шаредлоджика: такие типы ядро находит и создаёт по запросу.
    /// </summary>
    public interface ISharedModule
    {
    }
}
