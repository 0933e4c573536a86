/*
 * A localizable build definition with a type, a level and resource amounts. LoadIcon builds the
 * icon name from them, so level 3 gives the BuildType name followed by _3_icon.
 */
using System.Collections.Generic;
using SimpleUI;
using UnityEngine;
using ExportLib;
using System.ComponentModel;

namespace ConcreteSharedLogic.src.Items
{
    [GooglePageRef("BUILDITEMS")]
    public class BuildItem : Localizable
    {
        public BuildType BuildType;
        public int Level;
        public Dictionary<string, int> Resources;

        public Sprite LoadIcon()
        {
            return GameItem.LoadIcon(BuildType.ToString() + "_" + IntToStringCacher.GetString(Level) + "_icon");
        }
    }
}
