/*
 * Keeps properties in a dictionary keyed by string. GetProperty returns a stored value directly
 * when it already has the requested type. Otherwise it converts the value with invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GALMEZA
{
    /// <summary>
    /// Набор свойств по строковым ключам. GetProperty приводит значение к запрошенному типу
    /// (свойства из инспектора хранятся строками).
    /// </summary>
    public class PropertyContainer : IPropertyContainer
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public IEnumerable<KeyValuePair<string, object>> Properties => _properties;

        public bool ContainsProperty(string key)
        {
            return _properties.ContainsKey(key);
        }

        public T GetProperty<T>(string key)
        {
            // A missing key throws KeyNotFoundException; call ContainsProperty first.
            var value = _properties[key];
            if (value is T typed)
            {
                return typed;
            }

            // For example, the string "1.5" read as float gives 1.5, always with a dot separator.
            // A value that cannot be converted throws.
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public void RemoveProperty(string key)
        {
            // Removing an absent key does nothing.
            _properties.Remove(key);
        }

        public void SetProperty(string key, object value)
        {
            // Setting an existing key replaces its value without an error.
            _properties[key] = value;
        }
    }
}
