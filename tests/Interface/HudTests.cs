/*
 * Checks the HUD's views against the shared game-logic modules. Each test changes state through a
 * module fetched from UnitySharedLogic (inventory, equipment, experience or player stats),
 * advances frames, then reads the views' private fields through Fields to compare texts, fill
 * amounts, colours and visibility. ShowHud switches to English first so localized texts can be
 * compared with literal strings. Equip is the common path for putting an item on the player and
 * returns its durability, which tests spend with ProceedInteract.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft.CraftNotifications;
using SimpleUI.Inventory;
using TMPro;
using UI;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Interface
{
    public class HudTests
    {
        /// <summary>
        /// Returns the module of type T held by the running shared logic; the constraint limits T
        /// to ISharedModule classes.
        /// </summary>
        private static T Module<T>() where T : class, global::SharedLogic.Core.ISharedModule
        {
            return UnitySharedLogic.Instance.SharedLogic.Get<T>();
        }

        /// <summary>
        /// The language is set before showing, so texts such as "New level!" and " is broken " come
        /// out in English.
        /// </summary>
        private static HUDView ShowHud()
        {
            GameLocalization.ChangeLanguage(GameLocalization.LanguageType.en);
            SimpleUI.SimpleUI.Instance.Show<HUDView>();
            return SimpleUI.SimpleUI.Instance.Get<HUDView>();
        }

        private static NotificationView Notification(HUDView hud, NotifType type)
        {
            // includeInactive is true so hidden notification views are found too. Single throws
            // unless exactly one view has the given type.
            return hud.GetComponentsInChildren<NotificationView>(true).Single(v => v.NotifType == type);
        }

        /// <summary>
        /// Adds one item to the player inventory, finds its slot as the first element with that id,
        /// and equips it as a weapon or as armour in the given slot. It returns the definition's
        /// Durability when the item is a ToolsGameItem, and 0 otherwise.
        /// </summary>
        private static int Equip(string id, EquipType slot)
        {
            Module<PlayerInventoryModule>().Add(id, 1);
            var index = Module<PlayerInventoryModule>().GetAllElements().FindIndex(s => s.ItemId == id);
            if (slot == EquipType.weapon)
            {
                Module<EquipmentModule>().EquipWeapon(PlayerInventoryModule.PlayerInventoryId, index);
            }
            else
            {
                Module<EquipmentModule>().EquipArmor(PlayerInventoryModule.PlayerInventoryId, index, slot);
            }

            return Definitions.Get<GameItem>(id) is ToolsGameItem tool ? tool.Durability : 0;
        }

        // The HUD's inventory button opens the inventory with the player's doll.
        [Fact]
        public void HudInventoryButton_OpensTheInventoryWithThePlayerDoll()
        {
            using (new World())
            {
                var hud = ShowHud();
                World.Frames(1);

                // Invoking onClick directly skips the pointer event system.
                Fields.Get<Button>(hud, "_inventoryButton").onClick.Invoke();

                var inventory = SimpleUI.SimpleUI.Instance.Get<InventoryView>();
                Assert.True(inventory.gameObject.activeInHierarchy);
                Assert.Equal(InventoryViewContext.PlayerDoll, inventory.CurrentContext);
                Assert.True(Fields.Get<PlayerSlotsView>(inventory, "_playerSlotsView").gameObject.activeSelf);
            }
        }

        // A notice posted through HUDView.Notify slides in, stays and fades out.
        [Fact]
        public void Notify_ShowsTheTextOnTheSmallNotice_ThenFadesItOut()
        {
            using (new World())
            {
                var small = Notification(ShowHud(), NotifType.Small);
                var group = Fields.Get<CanvasGroup>(small, "_canvasGroup");

                // Notify is static: the text reaches the small view, and the icon stays off for a
                // plain text notice.
                HUDView.Notify("A chest nearby");
                Assert.Equal("A chest nearby", Fields.Get<TextMeshProUGUI>(small, "_text").text);
                Assert.False(Fields.Get<Image>(small, "_icon").enabled);
                // After 15 frames the notice is fully shown. After 75 more (90 in all) it has
                // faded to alpha 0 and ShowsAny is false.
                World.Frames(15);
                Assert.Equal(1f, group.alpha);
                Assert.True(small.ShowsAny);

                World.Frames(75);
                Assert.Equal(0f, group.alpha);
                Assert.False(small.ShowsAny);
            }
        }

        [Fact]
        public void LevelUpAndABrokenWeapon_PostTheirNoticesOnTheBigAndTheSmallView()
        {
            using (new World())
            {
                var hud = ShowHud();
                World.Frames(1);

                // 100000 experience is enough for a level-up, which posts "New level!" on the big
                // view.
                Module<ExperienceModule>().AddExp(100000);
                Assert.Equal("New level!", Fields.Get<TextMeshProUGUI>(Notification(hud, NotifType.Big), "_text").text);

                var durability = Equip("weapon_spear_wood", EquipType.weapon);
                // Spending the whole returned durability in one interaction breaks the spear. The
                // small view then shows its localized name plus " is broken " (with a trailing
                // space), and its icon is on.
                Module<EquipmentModule>().ProceedInteract(durability);
                var small = Notification(hud, NotifType.Small);
                var name = GameLocalization.Localize(Definitions.Get<GameItem>("weapon_spear_wood").GetNameKey());
                Assert.Equal(name + " is broken ", Fields.Get<TextMeshProUGUI>(small, "_text").text);
                Assert.True(Fields.Get<Image>(small, "_icon").enabled);
            }
        }

        // Health, thirst and hunger on the HUD.
        [Fact]
        public void HealthIndicator_FillsToTheHealth_AndFloatsTheDamage()
        {
            using (new World())
            {
                var indicator = ShowHud().GetComponentInChildren<HealthIndicator>();
                var health = Fields.Get<Image>(indicator, "_healthImage");
                World.Frames(1);
                Assert.Equal(1f, health.fillAmount);

                // Starting from full, 30 damage gives the label "70" and fills of 0.7, so the fill
                // is health over a maximum of 100. The 60 frames let the damage image catch up
                // too.
                Module<PlayerStatsModule>().ProceedDamage(30);
                World.Frames(60);

                Assert.Equal("70", Fields.Get<TextMeshProUGUI>(indicator, "_healthLabel").text);
                Assert.Equal(0.7f, Fields.Get<Image>(indicator, "_healImage").fillAmount, 3);
                Assert.Equal(0.7f, health.fillAmount, 2);
                Assert.Equal(0.7f, Fields.Get<Image>(indicator, "_damageImage").fillAmount, 2);
                // Exactly one text is expected under the health image: the floating damage number.
                var floating = health.GetComponentsInChildren<TextMeshProUGUI>(true).Single();
                Assert.EndsWith("-30", floating.text);
            }
        }

        [Fact]
        public void ThirstAndHunger_ShowTheNumbers_RedWhenTheyDrop_AndTheWarningsAtTwentyAndBlinkAtZero()
        {
            using (new World())
            {
                var hud = ShowHud();
                World.Frames(1);
                // The thirst and hunger numbers live in the inventory's ThirstAndHungerView, so
                // the inventory is opened first. The warnings sit in the HUD's checker.
                Fields.Get<Button>(hud, "_inventoryButton").onClick.Invoke();
                var view = SimpleUI.SimpleUI.Instance.Get<InventoryView>().GetComponentInChildren<ThirstAndHungerView>();
                var thirst = Fields.Get<TextMeshProUGUI>(view, "_thirst");
                var hunger = Fields.Get<TextMeshProUGUI>(view, "_hunger");
                var checker = hud.GetComponentInChildren<DehydratedAndHungerChecker>();
                var dehydrated = Fields.Get<Image>(checker, "_dehydrated");
                var starved = Fields.Get<Image>(checker, "_starved");
                World.Frames(1);
                Assert.Equal("100", thirst.text);
                Assert.False(dehydrated.gameObject.activeSelf);

                // Thirst 100 - 85 = 15 is below twenty, so the text turns red and the dehydrated
                // warning shows at full alpha. Hunger 100 - 100 = 0 shows the starved warning with
                // alpha under 1, as it blinks.
                Module<PlayerStatsModule>().AddThirst(-85);
                Module<PlayerStatsModule>().AddHunger(-100);
                World.Frames(1);

                Assert.Equal("15", thirst.text);
                Assert.Equal(RaftColors.Red, thirst.color);
                Assert.Equal("0", hunger.text);
                Assert.True(dehydrated.gameObject.activeSelf);
                Assert.Equal(1f, dehydrated.color.a);
                Assert.True(starved.gameObject.activeSelf);
                Assert.True(starved.color.a < 1f);
            }
        }

        // The weapon with its durability ring, and worn-out gear coloured.
        [Fact]
        public void MainWeaponView_ShowsTheDurabilityRingOfAWeapon_AndNoRingForBareHands()
        {
            using (new World())
            {
                var weapon = ShowHud().GetComponentInChildren<MainWeaponView>();
                var ring = Fields.Get<Image>(weapon, "_imageCircle");
                World.Frames(1);
                // With bare hands, no durability ring is shown.
                Assert.False(ring.enabled);

                var durability = Equip("weapon_spear_wood", EquipType.weapon);
                // Spending a quarter of the durability leaves 1 - 0.25 = 0.75 of the ring.
                // durability / 4 is integer division, so the fill is only near 0.75 when the
                // durability isn't a multiple of four, which the two-decimal tolerance covers.
                Module<EquipmentModule>().ProceedInteract(durability / 4);
                World.Frames(1);
                Assert.True(ring.enabled);
                Assert.Equal(0.75f, ring.fillAmount, 2);
                Assert.NotNull(Fields.Get<Image>(weapon, "_weaponImage").sprite);
            }
        }

        /// <summary>
        /// Helm durability 50 maps to white (index 0), 20 to orange (1) and 10 to red (2). The
        /// container is expected to show only for a non-white colour.
        /// </summary>
        [Theory]
        [InlineData(50, 0)]
        [InlineData(20, 1)]
        [InlineData(10, 2)]
        public void BodyStatusShower_ColoursWornGear_AndShowsOnlyWhenSomethingIsWorn(int helmDurability, int colour)
        {
            using (new World())
            {
                var colours = new[] { Color.white, new Color(255 / 256f, 169 / 256f, 24 / 256f), new Color(225 / 256f, 50 / 256f, 26 / 256f) };
                var status = ShowHud().GetComponentInChildren<BodyStatusShower>();
                Equip("armor_helm_leather", EquipType.helm);
                var helm = Module<EquipmentModule>().GetInfo().GetEquip(EquipType.helm);
                ((SharedLogic.ConcreteSharedLogic.Items.IGameItemStackInternal)helm).Durability = helmDurability;
                World.Frames(1);

                Assert.Equal(colours[colour], Fields.Get<Image>(status, "_head").color);
                // No weapon is equipped here, so the weapon image stays white in every case.
                Assert.Equal(Color.white, Fields.Get<Image>(status, "_weapon").color);
                Assert.Equal(colour != 0, Fields.Get<GameObject>(status, "_imagesContainer").activeSelf);
            }
        }
    }
}
