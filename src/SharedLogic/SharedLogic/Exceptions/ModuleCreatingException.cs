using System;

namespace SharedLogic.Exceptions
{
    /// <summary>
    /// Это исключение означает, что код, который выполняет создание SharedModule, имеет разногласия с логикой.
    /// Это значит, что конструктор модуля ISharedModule неверно сконструирован, так как должен уметь
    /// инициализироваться из кода  (new Module(SharedLogicEngine)). То есть, конструктор объявлен неверно. 
    /// </summary>
    public class ModuleCreatIngException : Exception
    {
        /// <summary>
        /// Signals that a module constructor does not fit new Module(SharedLogicEngine). Only the
        /// message carries detail.
        /// </summary>
        public ModuleCreatIngException(string message) :
            base(message)
        {
        }
    }
}
