using System.Collections.Generic;

namespace SharedLogic.Core
{
    /// <summary>
    /// Сохранённые состояния модулей по хешу типа.
    /// </summary>
    public class SaveData
    {
        /// <summary>
        /// Not set here, so it stays null until something assigns a dictionary.
        /// </summary>
        public Dictionary<int, byte[]> _savedSates;
    }
}
