/*
 * A plain data row for a crafting recipe. Definitions hashes each ProductId into
 * CraftRecipesHashMap, so ProductIds must be unique.
 */
using System.Collections.Generic;
using ExportLib;
namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("CRAFT")]
    public class CraftRecipe
    {
        public string ProductId;
        public int Count;
        public Dictionary<string, int> Requirements;
        public int CraftTimeInSeconds;
        public int OpenCost;
        public int RequiredLevel;
        public int Limit;
        public bool IsOpened;
    }
}
