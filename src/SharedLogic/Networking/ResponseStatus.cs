namespace Networking
{
    /// <summary>
    /// Итог выполнения команды сервером.
    /// </summary>
    public enum ResponseStatus : byte
    {
        Ok = 0,
        Error = 1
    }
}
