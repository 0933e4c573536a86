/*
 * Item from the RESOURCES page that adds a base fuel time to GameItem.
 */
using ExportLib;
using ConcreteSharedLogic.src.Items;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("RESOURCES")]
    public class ResourceGameItem : GameItem
    {
        public int BaseFuelTime;
    }
}
