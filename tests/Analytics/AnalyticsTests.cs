/*
 * Checks that adding an item to the mail storage writes an analytics log line carrying the item,
 * count, source and player level, and that an item added from a chest with the extra flag true
 * writes none. Log output is captured through Application.logMessageReceivedThreaded.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using UnityEngine;
using Xunit;

namespace Tests.Analytics
{
    public class AnalyticsTests
    {
        [Fact]
        public void AMailedItem_IsReportedWithThePlayersLevel_UnlessItComesFromAChest()
        {
            using (new World())
            {
                var events = new List<string>();
                // Every log message is collected so the assertions below can search the whole
                // list.
                Application.logMessageReceivedThreaded += (message, stack, type) => events.Add(message);
                var logic = UnitySharedLogic.Instance.SharedLogic;
                // The trailing 2 in the expected analytics line is the level these 100 experience
                // points bring.
                logic.Get<ExperienceModule>().AddExp(100);

                logic.Get<MailStorageModule>().AddItem("food_water", 2, "quest");
                logic.Get<MailStorageModule>().AddItem("food_berries", 1, "chest", true);

                Assert.Contains("Analytics MailObjectAdded (food_water, 2, quest, 2)", events);
                // No line at all may name the chest item.
                Assert.DoesNotContain(events, line => line.Contains("food_berries"));
            }
        }
    }
}
