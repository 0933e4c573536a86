namespace Networking
{
    /// <summary>
    /// Токен сессии, который сервер выдаёт при регистрации; им подписаны все команды.
    /// </summary>
    public static class TokenManager
    {
        public static string Token { get; set; }

        public static void Reset()
        {
            Token = string.Empty;
        }
    }
}
