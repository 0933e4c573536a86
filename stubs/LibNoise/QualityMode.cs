// Replacement for LibNoise.Unity (not served by any registry): interpolation quality of the gradient noise.
namespace LibNoise.Unity
{
    public enum QualityMode
    {
        Low,
        Medium,
        High
    }
}
