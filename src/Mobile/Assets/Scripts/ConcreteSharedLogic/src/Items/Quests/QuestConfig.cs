/*
 * Row type for the QUESTS page, holding start availability, an icon name, and item, experience and
 * money rewards.
 */
using ExportLib;
using System.Collections.Generic;

namespace ConcreteSharedLogic.src.Items
{
    [GooglePageRef("QUESTS")]
    public class QuestConfig : Localizable
    {
        public bool FromStart;
        public string QuestIconName;
        [NewIfEmpty] public Dictionary<string, int> QuestRewardItem;
        public int QuestRewardExp;
        public int QuestRewardMoney;
        public bool AutoReward;
    }
}
