/*
 * Chest row from the ISLANDCHESTS page, with its drop table, prefab, timing, effect tier and
 * slots, exposed to IIslandSpawnable via GetId and GetPrefabName.
 */
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("ISLANDCHESTS")]
    public class IslandChests : IIslandSpawnable
    {
        public string Id;
        public string DropTableID;
        public string PrefabName;

        public float InteractionTime;
        public VisualEffects VFX;

        public int Slots;
        public string GetId()=> Id;

        public string GetPrefabName()=> PrefabName;


        public enum VisualEffects
        { Norarity, Uncommon, Rare, Mythical }
    }
}
