namespace Networking
{
    /// <summary>
    /// Параметры протокола обмена с сервером.
    /// </summary>
    public static class Connector
    {
        /// <summary>
        /// Версия протокола, которую клиент указывает в каждой команде.
        /// </summary>
        public const short DesiredMSG = 1;
    }
}
