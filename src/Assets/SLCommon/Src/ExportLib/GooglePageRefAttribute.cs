using System;

namespace ExportLib
{
    /// <summary>
    /// Страница гугл-таблицы, из которой экспортируются записи этого определения.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GooglePageRefAttribute : Attribute
    {
        public GooglePageRefAttribute(string sheetPageName)
        {
            SheetPageName = sheetPageName;
        }

        public string SheetPageName { get; }
    }
}
