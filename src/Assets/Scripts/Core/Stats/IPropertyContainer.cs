/*
 * Declares a bag of properties keyed by strings, which callers can enumerate, test, read as a
 * requested type, remove and overwrite.
 */
using System.Collections.Generic;

namespace GALMEZA
{
    /// <summary>
    /// Набор свойств по строковым ключам.
    /// </summary>
    public interface IPropertyContainer
    {
        IEnumerable<KeyValuePair<string, object>> Properties { get; }

        bool ContainsProperty(string key);

        T GetProperty<T>(string key);

        void RemoveProperty(string key);

        void SetProperty(string key, object value);
    }
}
