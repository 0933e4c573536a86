using System;

namespace ExportLib
{
    /// <summary>
    /// Если ячейка таблицы пуста, поле получает новый пустой объект, а не null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class NewIfEmptyAttribute : Attribute
    {
    }
}
