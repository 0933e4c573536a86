namespace Core.Environments
{
    /// <summary>
    /// Объект, который сам убирает себя со сцены.
    /// </summary>
    public interface IDestoryable
    {
        void DestroyThis();
    }
}
