using System;
using SharedLogic.Extensions;

namespace SharedLogic.Exceptions
{
    /// <summary>
    /// Указанный модуль не найден. Хэш объявляется исключительно внутренний логикой и никогда не должен быть определен
    /// вручную. Такого соответствия Хэша и Модуля НЕ СУЩЕСТВУЕТ! Если указанный тип или хэш отсуствуют в таблице на
    /// указанной версии клиента и сервера - это означает, что произошел случай, когда объявление типа произошло частично.
    /// Это является критической ошибкой и говорит о том, что что-то крайне не так с объявленными типами на клиенте или
    /// сервере насчет именно этого модуля.
    /// </summary>
    public class ModuleNotFoundException : Exception
    {
        public Type TypeOfModule;
        public int Hash;

        /// <summary>
        /// Hash comes from the type through ComputeHash, so both fields are filled.
        /// </summary>
        public ModuleNotFoundException(Type t)
        {
            TypeOfModule = t;
            Hash = t.ComputeHash();
        }

        /// <summary>
        /// Only the hash is known here. TypeOfModule stays null, so handlers must check it before
        /// use.
        /// </summary>
        public ModuleNotFoundException(int hash)
        {
            Hash = hash;
        }
    }
}
