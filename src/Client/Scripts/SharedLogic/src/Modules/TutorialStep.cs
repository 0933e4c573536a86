/*
 * Byte-backed tutorial steps numbered 1 to 24, with Completed at 255, the largest byte value.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public enum TutorialStep : byte
    {
        /// <summary>
        /// No member is 0, so a default-initialized TutorialStep matches no named step.
        /// </summary>
        EyeСontrol = 1,
        MoveControl = 2,
        MoveControlToChest = 3,
        OpenContainer = 4,
        GetItemsFromContainer = 5,
        CloseContainer = 6,
        OpenInvetory = 7,
        ItemsEquiping = 8,
        CloseInventory = 9,
        ResourceCollection = 10,
        OpenCraftForAxe = 11,
        CraftAxe = 12,
        CloseCraftAfterAxe = 13,
        Chop = 14,
        War = 15,
        OpenShop = 16,
        OpenMailItems = 17,
        CloseShop = 18,
        Build = 19,
        OpenCraftForBox = 20,
        CraftBox = 21,
        CloseCraftAfterBox = 22,
        BuildChest = 23,
        AutoHarvest = 24,

        /// <summary>
        /// This leaves the values 25 to 254 unnamed.
        /// </summary>
        Completed = 255
    }
}
