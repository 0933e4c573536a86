using System;

namespace SharedLogic.Core
{
    /// <summary>
    /// Метод модуля, который является командой шаредлоджика и получает код команды.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SharedLogicCommandAttribute : Attribute
    {
    }
}
