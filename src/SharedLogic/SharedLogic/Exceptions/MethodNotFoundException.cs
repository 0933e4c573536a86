using System;

namespace SharedLogic.Exceptions
{
    /// <summary>
    /// Исключение, отображающее то, что метода, к которому было произведено обращение у указанного модуля не существует.
    /// Это очень важное исключение, это означает, что клиент и сервер имеют разные версии модулей общей логики. Следует
    /// сразу же отследить и обновить.
    /// </summary>
    public class MethodNotFoundException : Exception
    {
        /// <summary>
        /// Raised when a called method is absent from the given module. The message is the only
        /// detail carried.
        /// </summary>
        public MethodNotFoundException(string message) :
            base(message)
        {
        }
    }
}
