/*
 * A GameItem subtype with no members of its own, tagged for the BlackMarks page.
 */
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("BlackMarks")]
    public class BlackMarkDef : global::ConcreteSharedLogic.src.Items.GameItem
    {
        
    }
}
