/*
 * A GameItem subtype with no members of its own, tagged for the Coins page.
 */
using ExportLib;
namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("Coins")]
    public class CoinsDef : global::ConcreteSharedLogic.src.Items.GameItem
    {

    }
}
