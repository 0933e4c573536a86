// Replacement for LibNoise.Unity (not served by any registry): base class of the noise modules, written from the game's calls.
namespace LibNoise.Unity
{
    public abstract class ModuleBase
    {
        public abstract double GetValue(double x, double y, double z);
    }
}
