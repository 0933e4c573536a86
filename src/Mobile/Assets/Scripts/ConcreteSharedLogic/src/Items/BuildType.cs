namespace ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// Вид постройки; вместе с уровнем даёт имя иконки "{BuildType}_{Level}_icon".
    /// </summary>
    public enum BuildType
    {
        floor = 0,
        wall = 1,
        roof = 2
    }
}
