/*
 * Byte-backed equipment slots numbered 0 to 6, with helm as the default.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public enum EquipType : byte
    {
        helm = 0,
        shirt = 1,
        pants = 2,
        boots = 3,
        weapon = 4,
        fastslot = 5,
        bag = 6
    }
}
