/// <summary>
/// Константы сборки. Это бесплатная версия игры: Pro — отдельное платное приложение.
/// </summary>
public static class Constants
{
    public const bool IsProVersion = false;
}
