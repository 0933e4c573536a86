namespace ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// Предмет с прочностью: её начальное значение берётся из определения.
    /// </summary>
    public interface IDurabityble
    {
        int GetDurability();
    }
}
