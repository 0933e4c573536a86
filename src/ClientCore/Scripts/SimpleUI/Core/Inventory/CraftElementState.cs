/*
 * Byte-backed craft element states; Unavailable is 0, the default value.
 */
namespace SimpleUI.Craft
{
    public enum CraftElementState : byte
    {
        Unavailable,
        Opened,
        CanOpen,
        CantOpen,
        Empty,
    }
}
