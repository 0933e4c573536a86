/*
 * Row type for the ISLAND page describing an island's resources, requirements, scene and type,
 * with copy and illustration loading.
 */
using ExportLib;
using System.Collections.Generic;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("ISLAND")]
    public class Island : global::ConcreteSharedLogic.src.Items.Localizable
    {
        public string[] Resources;
        public Dictionary<string, int> Requirements;
        public int Difficult;
        public string SceneName;
        public string Region;
        public bool Enabled;
        public string IslandImage;
        public StartTripUI.IslandType IslandType;

        /// <summary>
        /// Shallow copy, so the arrays and dictionary are shared with the original.
        /// </summary>
        public Island Copy()=> this.MemberwiseClone() as Island;


        public Sprite LoadIslandSprite()=> LoadIslandSprite(IslandImage);

        public static Sprite LoadIslandSprite(string spriteName)
        {
            // Fully qualified because the Resources field hides Unity's Resources class here. It
            // loads ILLUSTRATIONS/name with no caching.
            return UnityEngine.Resources.Load<Sprite>(string.Format("ILLUSTRATIONS/{0}", spriteName));
        }
    }
}
