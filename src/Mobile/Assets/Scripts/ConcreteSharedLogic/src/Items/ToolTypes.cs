namespace ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// Вид инструмента: какой инструмент нужен, чтобы добывать с объекта.
    /// </summary>
    public enum ToolTypes
    {
        axe = 0,
        pickaxe = 1
    }
}
