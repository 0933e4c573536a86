namespace Core.Noize
{
    /// <summary>
    /// Слышит шум.
    /// </summary>
    public interface INoizable
    {
        void Listen();
    }
}
