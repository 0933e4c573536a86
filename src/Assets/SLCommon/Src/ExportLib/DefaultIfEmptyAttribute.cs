using System;

namespace ExportLib
{
    /// <summary>
    /// Значение поля, если ячейка таблицы пуста.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultIfEmptyAttribute : Attribute
    {
        public DefaultIfEmptyAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
