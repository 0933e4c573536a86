/*
 * Tests MailStorageModule, the mailbox a ShopWorld starts with 10 wood and 4 grass. It covers
 * adding items and coins, expiry after thirty days except for shop mail, partial removal, lootbox
 * stacking, and moving mail into the inventory from the shop's Mail tab. Times are tested by
 * shifting each entry's StartTime, which counts milliseconds, while lifetimes and time left count
 * seconds.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.YesNoDialog;
using Xunit;

#pragma warning disable CS0618 // PlayerInventoryModule.Count/Remove: the game's own calls

namespace Tests.Shop
{
    public class MailboxTests
    {
        /// <summary>
        /// Seconds in a day. StartTime shifts multiply this by 1000.
        /// </summary>
        private const long Day = 24 * 60 * 60;

        [Fact]
        public void Mailbox_DeliversItemsForThirtyDays_AndCoinsToTheWallet()
        {
            using (new ShopWorld())
            {
                var mail = Shop.Get<MailStorageModule>();
                Assert.Equal(new[] { "res_wood:10", "res_grass:4" }, mail.GetAllItems().Select(m => m.ItemId + ":" + m.Count.Value));
                var updates = 0;
                mail.onMailStorageUpdate += () => updates++;

                // Coins skip the mailbox and go straight to the wallet (30 + 25 = 55). Only the
                // item raises onMailStorageUpdate, once.
                mail.AddItem("food_water", 3, "test");
                mail.AddItem("coins", 25, "test");

                var water = mail.GetAllItems().Single(m => m.ItemId == "food_water");
                Assert.Equal(3, mail.GetItemCountByID("food_water"));
                Assert.Equal(30 * Day, water.lifeTime);
                Assert.False(water.IsFromShop);
                // The small lower margin allows for seconds passing between adding and reading.
                Assert.InRange(mail.GetTimeLeft(water), 30 * Day - 2, 30 * Day);
                Assert.Equal(0, mail.GetItemCountByID("coins"));
                Assert.Equal(55, Shop.Get<MoneyModule>().GetMoneyAmount());
                Assert.Equal(1, updates);
            }
        }

        [Fact]
        public void CheckAllItems_ExpiresOutdatedMail_ButNeverShopMail()
        {
            using (new ShopWorld())
            {
                var mail = Shop.Get<MailStorageModule>();
                // Shop mail with lifetime -1, for which GetTimeLeft reports -1 and which does not
                // expire.
                mail.AddItem("food_water", 2, "shop", false, -1);
                foreach (var item in mail.GetAllItems())
                {
                    // Ages every entry one second past thirty days. Grass is then given two days
                    // back, leaving it two days to live.
                    item.StartTime -= (30 * Day + 1) * 1000;
                }

                var grass = mail.GetAllItems().Single(m => m.ItemId == "res_grass");
                grass.StartTime += 2 * Day * 1000;
                mail.CheckAllItems();

                // Wood expired and is gone, while grass and the shop water remain in order.
                Assert.Equal(new[] { "res_grass", "food_water" }, mail.GetAllItems().Select(m => m.ItemId));
                Assert.Equal(-1, mail.GetTimeLeft(mail.GetAllItems()[1]));
                Assert.InRange(mail.GetTimeLeft(grass), 2 * Day - 3, 2 * Day);
            }
        }

        [Fact]
        public void RemoveItemById_TakesPartOfAMail_OrTheWholeMail_AndGoesOnToTheNext()
        {
            using (new ShopWorld())
            {
                var mail = Shop.Get<MailStorageModule>();
                // Taking 4 of 10 leaves 6, taking the other 6 deletes the entry, and removing wood
                // that is no longer there changes nothing.
                mail.RemoveItem("res_wood", 4);
                Assert.Equal(6, mail.GetItemCountByID("res_wood"));

                mail.RemoveItem("res_wood", 6);
                Assert.DoesNotContain(mail.GetAllItems(), m => m.ItemId == "res_wood");
                mail.RemoveItem("res_wood", 1);
                Assert.Single(mail.GetAllItems());

                mail.AddItem("res_wood", 2, "test");
                mail.AddItem("res_wood", 3, "test");
                // Removing 4 from two mails of 2 and 3 empties the first and takes 2 from the
                // second, leaving 1.
                mail.RemoveItem("res_wood", 4);
                Assert.Equal(1, mail.GetItemCountByID("res_wood"));
            }
        }

        [Fact]
        public void AddLootbox_StacksOntoTheMailedLootbox_NotOntoAPlainMailOfIt()
        {
            using (new ShopWorld())
            {
                var mail = Shop.Get<MailStorageModule>();
                // A plain mail of the chest id is not a lootbox. The two AddLootbox calls stack
                // onto each other (1 + 5 = 6), while the plain mail stays separate.
                mail.AddItem("lootbox_chest_wood", 2, "test");
                mail.AddLootbox("lootbox_chest_wood", 1, "test", true, -1);
                mail.AddLootbox("lootbox_chest_wood", 5, "test", true, -1);

                var box = mail.GetAllItems().Single(m => m.ItemId == "lootbox_chest_wood" && m.IsLootBox);
                Assert.True(box.IsLootBox);
                Assert.True(box.IsFromShop);
                Assert.Equal(6, box.Count.Value);
            }
        }

        [Fact]
        public void TakingAMail_MovesItIntoTheInventory()
        {
            using (new ShopWorld())
            {
                var shop = Shop.OpenShop();
                var tab = Shop.ShowTab(shop, ShopManagerUI.ShopType.Mail);
                // The tab shows one card per mail entry.
                Assert.Equal(2, tab.childCount);

                // Get on the first card moves all 10 wood to the inventory, leaving one card and a
                // count of 1 on the tab's badge.
                Shop.Click(tab.GetChild(0), "Get");
                World.Frames(1);

                Assert.Equal(10, Shop.Get<PlayerInventoryModule>().Count("res_wood"));
                Assert.Equal(0, Shop.Mail("res_wood"));
                Assert.Single(Shop.Cards(tab));
                Assert.Equal("1", Shop.Text(shop, "Tabs/Mail/Notif/Count"));
            }
        }

        [Fact]
        public void TakingAMail_WithoutRoom_MailsTheRestBackWithItsTimeLeft()
        {
            using (new ShopWorld())
            {
                var inventory = Shop.Get<PlayerInventoryModule>();
                // Leaves the inventory nearly full, so only 5 of the 10 mailed wood fit on top of
                // the 15 held.
                inventory.Add("res_stone", 1000);
                inventory.Remove("res_stone", 20);
                inventory.Add("res_wood", 15);
                var mail = Shop.Get<MailStorageModule>();
                // The wood mail is a day old, so the 5 sent back keep 29 days rather than a fresh
                // 30.
                mail.GetAllItems()[0].StartTime -= Day * 1000;

                var shop = Shop.OpenShop();
                Shop.Click(Shop.ShowTab(shop, ShopManagerUI.ShopType.Mail).GetChild(0), "Get");

                Assert.Equal(20, inventory.Count("res_wood"));
                var back = mail.GetAllItems().Single(m => m.ItemId == "res_wood");
                Assert.Equal(5, back.Count.Value);
                Assert.InRange(mail.GetTimeLeft(back), 29 * Day - 2, 29 * Day);
                // A YesNoDialog is shown as well.
                Assert.True(SimpleUI.SimpleUI.Instance.Get<YesNoDialog>().gameObject.activeSelf);
            }
        }

        [Fact]
        public void MailCard_ShowsTheTimeLeft_AndHidesItForShopMail()
        {
            using (new ShopWorld())
            {
                var mail = Shop.Get<MailStorageModule>();
                // Ages the first mail by a day, an hour and 30 seconds. Thirty days minus that
                // leaves 28d 22h 59m 30s, shown without seconds.
                mail.GetAllItems()[0].StartTime -= (Day + 3600 + 30) * 1000;
                mail.AddItem("food_water", 2, "shop", false, -1);

                var tab = Shop.Tab(Shop.OpenShop(), ShopManagerUI.ShopType.Mail);

                Assert.Equal("28d 22h 59m", Shop.Text(tab.GetChild(0), "Timer/Text"));
                // The shop water, added last, is the third card, and shop mail hides its timer.
                Assert.False(Shop.Find(tab.GetChild(2), "Timer").gameObject.activeSelf);
            }
        }
    }
}
