/*
 * Byte-backed keys for temporary stats; None is 0, the default.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public enum TemporaryStats : byte
    {
        None = 0,
        LastIsland = 1,
        IsDeadLastTime = 2,
    }
}
