namespace GALMEZA
{
    /// <summary>
    /// Исход броска с весом: чем больше вес, тем чаще он выпадает.
    /// </summary>
    public interface IDiceUnit
    {
        float Weight { get; }
    }
}
