/*
 * Byte-backed furniture categories numbered 0 to 3, one byte each when stored.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    public enum FurnitureType : byte
    {
        box = 0,
        oven = 1,
        factory = 2,
        decor = 3,
    }
}
