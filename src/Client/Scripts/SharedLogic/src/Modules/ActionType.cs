/*
 * Byte-backed catalogue of action kinds, numbered without gaps from None at 0 to
 * EventIslandCounter at 20, so each fits in one byte and zero means None.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public enum ActionType : byte
    {
        None = 0,
        Interact = 1,
        Use = 2,
        Harvest = 3,
        Get = 4,
        Build = 5,
        Travel = 6,
        Kill = 7,
        Craft = 8,
        Equip = 9,
        SpendEnergy = 10,
        OfferShow = 11,
        PlayerEnergy = 12,
        Buildings = 13,
        PlayerLevel = 14,
        OpenRegion = 15,
        SessionCount = 16,
        QuestComplete = 17,
        ItemBought = 18,
        Smelt = 19,
        EventIslandCounter = 20,
    }
}
