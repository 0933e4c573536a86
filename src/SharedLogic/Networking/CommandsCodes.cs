namespace Networking
{
    /// <summary>
    /// Код команды клиента серверу.
    /// </summary>
    public enum CommandsCodes : byte
    {
        DateTimeSync = 0,
        Registration = 1,
        LoadData = 2,
        SaveData = 3
    }
}
