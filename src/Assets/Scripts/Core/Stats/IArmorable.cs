namespace Core.Stats
{
    /// <summary>
    /// Броня: урон после её учёта.
    /// </summary>
    public interface IArmorable
    {
        float GetDamage(float value);
    }
}
