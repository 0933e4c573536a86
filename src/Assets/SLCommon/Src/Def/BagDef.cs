/*
 * Extends GameItem with an integer Capacity and has no behaviour of its own.
 */
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("Bags")]
    public class BagDef : global::ConcreteSharedLogic.src.Items.GameItem
    {
        public int Capacity;

    }
}
