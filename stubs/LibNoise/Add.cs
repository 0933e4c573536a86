// Replacement for LibNoise.Unity.Operator.Add (not served by any registry): sum of two noise modules.
using System;

namespace LibNoise.Unity.Operator
{
    public class Add : ModuleBase
    {
        private readonly ModuleBase _lhs;
        private readonly ModuleBase _rhs;

        public Add(ModuleBase lhs, ModuleBase rhs)
        {
            _lhs = lhs ?? throw new ArgumentNullException(nameof(lhs));
            _rhs = rhs ?? throw new ArgumentNullException(nameof(rhs));
        }

        public override double GetValue(double x, double y, double z)
        {
            return _lhs.GetValue(x, y, z) + _rhs.GetValue(x, y, z);
        }
    }
}
