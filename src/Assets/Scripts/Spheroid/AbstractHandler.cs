/*
 * Declares what every chain handler supplies: a CanHandle test and an Execute step for a T.
 */
using System;

namespace PG.Patterns.Chain
{
    /// <summary>
    /// Звено цепочки обработчиков.
    /// </summary>
    [Serializable]
    public abstract class AbstractHandler<T>
    {
        protected abstract void Execute(T obj);

        protected abstract bool CanHandle(T obj);
    }
}
